/*
 * Runs TreeNode_GetTreeNodeWithChilds for a root node and a level value and turns each returned
 * row into a read-only SqlDirectory. Only rows whose node type is neither File nor LinkedNode are
 * kept. The command keeps its two parameters and overwrites their values on each Execute call, so
 * one instance can run repeatedly on the same connection. The result is a fully built list, so the
 * reader is closed before the caller enumerates it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class DirectoryList_GetList : SqlCommand
    {
        private readonly SqlParameter _treeNode;
        private readonly SqlParameter _level;

        public DirectoryList_GetList(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "TreeNode_GetTreeNodeWithChilds";
            CommandType = CommandType.StoredProcedure;
            _treeNode = Parameters.Add("TreeNodeId", SqlType.UniqueIdentifier);
            _level = Parameters.Add("Level", SqlType.Int);
        }

        public IEnumerable<IDirectoryInfo> Execute(Guid rootDirectoryId, int level)
        {
            List<IDirectoryInfo> directoryInfos = new List<IDirectoryInfo>();
            _treeNode.Value = rootDirectoryId;
            _level.Value = level;
            // The using block disposes the reader even if a row fails to convert.
            using (SafeDataReader safeDataReader = this.ExecuteSafeReader())
            {
                while (safeDataReader.Read())
                {
                    var sqlDirectory = new SqlDirectory(safeDataReader);
                    // For example, if the procedure returns a folder row and a file row, only the
                    // folder is added. Every other node type passes this filter.
                    if (sqlDirectory.NodeType != TreeNodeType.File && sqlDirectory.NodeType != TreeNodeType.LinkedNode)
                        directoryInfos.Add(sqlDirectory);
                }
            }
            return directoryInfos;
        }

        /// <summary>
        /// Builds itself from one row by fixed column position, from 0 for the id to 10 for the
        /// attachment flag. The procedure's column order must stay in step with these reads.
        /// </summary>
        private class SqlDirectory : IDirectoryInfo
        {
            public SqlDirectory(SafeDataReader safeDataReader)
            {
                TreeNodeId = safeDataReader.GetGuid(0);
                Name = safeDataReader.GetString(1);
                Description = safeDataReader.GetString(2);
                CreatedAt = safeDataReader.GetDateTime(3);
                CreatorId = safeDataReader.GetInt64(4);
                // Integer columns are cast straight to the enums. A value with no defined member
                // is kept as its raw number, not rejected.
                FileType = (FileType)safeDataReader.GetInt32(5);
                IsSystemFolder = safeDataReader.GetBoolean(6);
                NodeType = (TreeNodeType)safeDataReader.GetInt32(7);
                ParentTreeNodeId = safeDataReader.GetGuid(8);
                Level = safeDataReader.GetInt32(9);
                IsAttachement = safeDataReader.GetBoolean(10);
            }


            /// <summary>
            /// Filled from column 9 but protected, so callers of Execute cannot see it through
            /// IDirectoryInfo.
            /// </summary>
            protected int Level { get; set; }

            #region Implementation of ITreeNodeInfo

            public Guid TreeNodeId { get; private set; }

            #endregion
            #region Implementation of IChildTreeNodeInfo

            public Guid ParentTreeNodeId { get; private set; }

            #endregion

            #region IDirectoryInfo

            public string Name { get; private set; }

            public string Description { get; private set; }

            public DateTime CreatedAt { get; private set; }

            public Int64 CreatorId { get; private set; }

            public FileType FileType { get; private set; }

            public bool IsSystemFolder { get; private set; }

            public TreeNodeType NodeType { get; private set; }

            public bool IsAttachement { get; private set; }

            public bool CanUploadFiles
            {
                // Every directory from this list reports that uploads are allowed; the row has no
                // column for it.
                get { return true; }
            }

            #endregion


        }
    }
}
