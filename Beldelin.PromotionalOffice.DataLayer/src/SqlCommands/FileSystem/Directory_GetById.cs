/*
 * Loads one directory by id through the Directory_GetById procedure and maps the first row, if
 * any, into the nested Directory type. Execute sets the single parameter on each call, so one
 * instance can serve many lookups on its connection. Directory copies every column into readonly
 * fields at construction, and its properties only return those fields. It stays a snapshot of the
 * row as read.
 */
using System;
using System.Data;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Filesystem;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class Directory_GetById : SqlCommand
    {
        private readonly SqlParameter directoryIdParameter;

        public Directory_GetById(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "Directory_GetById";
            CommandType = CommandType.StoredProcedure;

            directoryIdParameter = Parameters.Add("DirectoryId", SqlType.UniqueIdentifier);
        }

        public IDirectory Execute(Guid directoryId)
        {
            // Guid.Empty returns null without calling the database, the same result as an id that
            // has no row.
            if (directoryId == Guid.Empty)
                return null;

            directoryIdParameter.Value = directoryId;

            using (SafeDataReader safeDataReader = this.ExecuteSafeReader())
            {
                Directory directory = null;

                // Only the first row is mapped. An unknown id gives no row and so null, and any
                // further rows are ignored.
                if (safeDataReader.Read())
                {
                    directory = new Directory(safeDataReader);
                }

                // Returning inside the using block still disposes the reader before the caller
                // gets the directory.
                return directory;
            }
        }

        public class Directory : IDirectory
        {

            private readonly Guid treeNodeId;
            private readonly Guid parentNodeId;
            private readonly string nodeName;
            private readonly string nodeDescription;
            private readonly Int64 creatorId;
            private readonly Csla.SmartDate createdAt;
            private readonly Csla.SmartDate lastChangedAt;
            private readonly byte[] timestamp;
            private readonly bool isSystemFolder;
            private readonly TreeNodeType nodeType;
            private readonly bool isAttachement;

            /// <summary>
            /// Reads columns 0 to 10 by position, in the same layout as DirectoryResult's directory
            /// row, so both depend on the procedures keeping that order.
            /// </summary>
            public Directory(SafeDataReader safeDataReader)
            {
                treeNodeId = safeDataReader.GetGuid(0);
                parentNodeId = safeDataReader.GetGuid(1);
                nodeName = safeDataReader.GetString(2);
                nodeDescription = safeDataReader.GetString(3);
                createdAt = safeDataReader.GetSmartDate(4);
                lastChangedAt = safeDataReader.GetSmartDate(5);
                creatorId = safeDataReader.GetInt64(6);
                timestamp = new byte[8];
                // The buffer is allocated first because GetBytes copies into it. At most 8 bytes
                // are copied, and missing bytes stay zero.
                safeDataReader.GetBytes(7, 0, timestamp, 0, 8);
                isSystemFolder = safeDataReader.GetBoolean(8);
                nodeType = (TreeNodeType)safeDataReader.GetInt32(9);
                isAttachement = safeDataReader.GetBoolean(10);
            }

            public Guid TreeNodeId
            {
                get { return treeNodeId; }
            }

            public Guid ParentTreeNodeId
            {
                get { return parentNodeId; }
            }

            public string Name
            {
                get { return nodeName; }
            }

            public string Description
            {
                get { return nodeDescription; }
            }

            public Int64 CreatorId
            {
                get { return creatorId; }
            }

            /// <summary>
            /// <see cref="ITreeNodeInfo"/>
            /// </summary>
            DateTime ITreeNodeInfo.CreatedAt
            {
                // This is an explicit interface member. ITreeNodeInfo callers get a DateTime
                // converted from the SmartDate below, while direct callers get the SmartDate
                // itself.
                get { return (DateTime)CreatedAt; }
            }

            public Csla.SmartDate CreatedAt
            {
                get { return createdAt; }
            }

            public Csla.SmartDate LastChangedAt
            {
                get { return lastChangedAt; }
            }

            public byte[] Timestamp
            {
                // Returns the stored array itself, so a caller that changes its bytes also changes
                // this directory's timestamp.
                get { return timestamp; }
            }

            public bool IsSystemFolder
            {
                get { return isSystemFolder; }
            }

            public TreeNodeType NodeType
            {
                get { return nodeType; }
            }

            public bool IsAttachement
            {
                get { return isAttachement; }
            }

            public bool CanUploadFiles
            {
                // Always true; nothing in the row decides it.
                get { return true; }
            }
        }
    }
}
