/*
 * Builds a directory plus its children from a reader over two result sets. The current row of the
 * first set becomes the directory, and each row of the second set becomes a child. The caller must
 * already have positioned the reader on the directory row, because the constructor reads columns
 * without calling Read first. Both parts are fixed once constructed and exposed through
 * IDirectoryResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla.Data;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class DirectoryResult : IDirectoryResult
    {
        private IDirectory directory;
        private List<IChild> childs = new List<IChild>();

        public DirectoryResult(SafeDataReader dataReader)
        {
            directory = new SqlDirectory(dataReader);

            // Moves past the rest of the first result set to the second, whose rows are all read
            // as children.
            dataReader.NextResult();

            while (dataReader.Read())
            {
                childs.Add(new SqlNodeChild(dataReader));
            }
        }

        public IDirectory Directory
        {
            get { return directory; }
        }

        public IEnumerable<IChild> Childs
        {
            // Returns the internal list itself, typed as IEnumerable.
            get { return childs; }
        }

        private class SqlDirectory : IDirectory
        {
            /// <summary>
            /// The column layout differs from DirectoryList_GetList's rows. Here column 1 is the
            /// parent id, columns 4 and 5 are SmartDate values, and column 7 is an 8-byte
            /// timestamp.
            /// </summary>
            public SqlDirectory(SafeDataReader dataReader)
            {
                TreeNodeId = dataReader.GetGuid(0);
                ParentTreeNodeId = dataReader.GetGuid(1);
                Name = dataReader.GetString(2);
                Description = dataReader.GetString(3);
                CreatedAt = dataReader.GetSmartDate(4);
                LastChangedAt = dataReader.GetSmartDate(5);
                CreatorId = dataReader.GetInt64(6);
                Timestamp = new Byte[8];
                // Copies at most 8 bytes of column 7 into the new buffer; if the value is shorter,
                // the remaining bytes stay zero.
                dataReader.GetBytes(7, 0, Timestamp, 0, 8);
                IsSystemFolder = dataReader.GetBoolean(8);
                NodeType = (TreeNodeType)dataReader.GetInt32(9);
                IsAttachement = dataReader.GetBoolean(10);
            }

            public Guid TreeNodeId { get; private set; }

            public Guid ParentTreeNodeId { get; private set; }

            public String Name { get; private set; }

            public String Description { get; private set; }

            public Int64 CreatorId { get; private set; }

            public Csla.SmartDate CreatedAt { get; private set; }

            /// <summary>
            /// <see cref="ITreeNodeInfo"/>
            /// </summary>
            DateTime ITreeNodeInfo.CreatedAt
            {
                // Meets ITreeNodeInfo's DateTime CreatedAt by explicitly converting the SmartDate.
                get { return (DateTime)CreatedAt; }
            }

            public Csla.SmartDate LastChangedAt { get; private set; }

            public Byte[] Timestamp { get; private set; }

            public Boolean IsSystemFolder { get; private set; }

            public Beldelin.PromotionalOffice.Module.Filesystem.TreeNodeType NodeType { get; private set; }

            public Boolean IsAttachement { get; private set; }

            public bool CanUploadFiles
            {
                get { return true; }
            }
        }
    }
}
