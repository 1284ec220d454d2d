/*
 * Loads a directory subtree through the TreeNode_GetTreeNodeWithChilds procedure, starting at a
 * root id and passing a level value, and returns the rows as IDirectoryInfo objects. Each row
 * becomes a private SqlDirectory snapshot. Execute filters these by node type and attachment flag
 * into a list that is fully built before the reader closes, so callers can enumerate it later and
 * more than once.
 */
using System;
using System.Collections.Generic;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;
using Csla.Data;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class TreeNodeSeletionList_GetList : SqlCommand
    {
        private readonly SqlParameter _treeNode;
        private readonly SqlParameter _level;

        public TreeNodeSeletionList_GetList(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "TreeNode_GetTreeNodeWithChilds";
            CommandType = CommandType.StoredProcedure;

            this._treeNode = Parameters.Add("TreeNodeId", SqlType.UniqueIdentifier);
            this._level = Parameters.Add("Level", SqlType.Int);
        }

        /// <summary>
        /// A row is kept when it is a directory, when onlyAttachements is false, or when the row is
        /// flagged as an attachment. For example, with onlyAttachements true, a file node whose
        /// IsAttachement is false is dropped, while its directory row is still returned. With
        /// onlyAttachements false, every row is kept. When the procedure returns no rows, the
        /// result is an empty list.
        /// </summary>
        public IEnumerable<IDirectoryInfo> Execute(Guid rootDirectoryId, int level, bool onlyAttachements)
        {
            var list = new List<IDirectoryInfo>();
            this._treeNode.Value = rootDirectoryId;
            this._level.Value = level;

            using (SafeDataReader dr = this.ExecuteSafeReader())
            {
                while (dr.Read())
                {
                    var sqlDirectory = new SqlDirectory(dr);
                    if (sqlDirectory.NodeType == TreeNodeType.Directory || !onlyAttachements || sqlDirectory.IsAttachement)
                    {
                        list.Add(sqlDirectory);
                    }
                }
            }

            return list;
        }

        private class SqlDirectory : IDirectoryInfo
        {

            /// <summary>
            /// Reads ordinals 0 to 10, where column 9 holds the level value reported by the
            /// procedure.
            /// </summary>
            public SqlDirectory(SafeDataReader safeDataReader)
            {
                this.TreeNodeId = safeDataReader.GetGuid(0);
                this.Name = safeDataReader.GetString(1);
                this.Description = safeDataReader.GetString(2);
                this.CreatedAt = safeDataReader.GetDateTime(3);
                this.CreatorId = safeDataReader.GetInt64(4);
                this.FileType = (FileType)safeDataReader.GetInt32(5);
                this.IsSystemFolder = safeDataReader.GetBoolean(6);
                this.NodeType = (TreeNodeType) safeDataReader.GetInt32(7);
                this.ParentTreeNodeId = safeDataReader.GetGuid(8);
                this.Level = safeDataReader.GetInt32(9);
                this.IsAttachement = safeDataReader.GetBoolean(10);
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

            protected int Level { get; set; }

            /// <summary>
            /// Every row reports that uploads are allowed, and no value in the row affects this.
            /// </summary>
            public bool CanUploadFiles
            {
                get { return true; }
            }
        }

    }
}
