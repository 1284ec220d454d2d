/*
 * Runs the TreeNodeInfo_GetInfo stored procedure for one node id and returns the first row as an
 * IChildTreeNodeInfo snapshot. The command is bound to its connection and parameter once in the
 * constructor, so one instance can run Execute many times with different ids. The reader is
 * disposed when Execute returns. This leaves the result intact, because the private snapshot class
 * copies every column while the row is current.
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
    public class TreeNodeInfo_GetInfo : SqlCommand
    {
        private readonly SqlParameter treeNodeIdParameter;

        public TreeNodeInfo_GetInfo(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "TreeNodeInfo_GetInfo";
            CommandType = CommandType.StoredProcedure;

            this.treeNodeIdParameter = Parameters.Add("TreeNodeId", SqlType.UniqueIdentifier);
        }

        /// <summary>
        /// Only the first row is read and any further rows are ignored. An unknown id returns no
        /// row, which raises DataNotFoundException with the id in its message.
        /// </summary>
        public IChildTreeNodeInfo Execute(Guid treeNodeId)
        {
            this.treeNodeIdParameter.Value = treeNodeId;
            using (SafeDataReader safeDataReader = this.ExecuteSafeReader())
            {
                if (!safeDataReader.Read())
                {
                    throw new DataNotFoundException(string.Format("TreeNode not found. (Id= {0})", treeNodeId));
                }

                return new SqlTreeNodeInfo(safeDataReader);
            }
        }

        /// <summary>
        /// Copies ordinals 0 to 9 in this procedure's own column order. That order differs from
        /// SqlTreeNode's layout, so a reader from one cannot feed the other.
        /// </summary>
        private class SqlTreeNodeInfo : IChildTreeNodeInfo
        {
            public SqlTreeNodeInfo(SafeDataReader safeDataReader)
            {
                this.TreeNodeId = safeDataReader.GetGuid(0);
                this.Name = safeDataReader.GetString(1);
                this.Description = safeDataReader.GetString(2);
                this.CreatedAt = safeDataReader.GetDateTime(3);
                this.CreatorId = safeDataReader.GetInt64(4);
                this.FileType = (FileType)safeDataReader.GetInt32(5);
                this.IsSystemFolder = safeDataReader.GetBoolean(6);
                this.NodeType = (TreeNodeType)safeDataReader.GetInt32(7);
                this.ParentTreeNodeId = safeDataReader.GetGuid(8);
                this.IsAttachement = safeDataReader.GetBoolean(9);
            }

            #region Implementation of ITreeNodeInfo

            public Guid TreeNodeId { get; private set; }

            public string Name { get; private set; }

            public string Description { get; private set; }

            public DateTime CreatedAt { get; private set; }

            public long CreatorId { get; private set; }

            public FileType FileType { get; private set; }

            public bool IsSystemFolder { get; private set; }

            public TreeNodeType NodeType { get; private set; }

            public bool IsAttachement { get; private set; }

            #endregion

            #region Implementation of IChildTreeNodeInfo

            public Guid ParentTreeNodeId { get; private set; }

            #endregion
        }
    }
}
