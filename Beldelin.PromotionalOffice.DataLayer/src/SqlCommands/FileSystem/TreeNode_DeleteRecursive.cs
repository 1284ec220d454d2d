/*
 * Runs the DeleteTreeNodeWithChilds stored procedure with the id of the tree node to remove.
 */
using System;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;
using System.Data.Common;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class TreeNode_DeleteRecursive : SqlCommand
    {
        private SqlParameter treeNodeId;

        public TreeNode_DeleteRecursive(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "DeleteTreeNodeWithChilds";
            CommandType = CommandType.StoredProcedure;

            treeNodeId = Parameters.Add("TreeNodeId", SqlType.UniqueIdentifier);
        }

        /// <summary>
        /// Returns nothing, so how many rows the procedure removed is not reported back.
        /// </summary>
        public void Execute(Guid treenodeId)
        {
            treeNodeId.Value = treenodeId;
            ExecuteNonQuery();
        }
    }
}
