/*
 * Fetches one tree node by id through TreeNode_GetById and wraps the first row in a SqlTreeNode.
 */
using System;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;
using Csla.Data;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class TreeNode_GetById : SqlCommand
    {
        private SqlParameter treeNodeId;

        public TreeNode_GetById(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "TreeNode_GetById";
            CommandType = CommandType.StoredProcedure;

            this.treeNodeId = Parameters.Add("TreeNodeId", SqlType.UniqueIdentifier);
            // Defaults to Guid.Empty, so callers set TreeNodeId before calling Execute to look up
            // a real node.
            treeNodeId.Value = Guid.Empty;
        }

        /// <summary>
        /// Uses whatever id TreeNodeId currently holds. When no row comes back,
        /// DataNotFoundException is thrown; otherwise any extra rows are ignored.
        /// </summary>
        public ISqlTreeNode Execute()
        {
            using (SafeDataReader dr = this.ExecuteSafeReader())
            {
                if (!dr.Read())
                {
                    throw new DataNotFoundException("TreeNode not found.");
                }

                return new SqlTreeNode(dr);
            }
        }

        public Guid TreeNodeId
        {
            get
            {
                return (Guid)treeNodeId.Value;
            }
            set
            {
                treeNodeId.Value = value;
            }
        }
    }
}
