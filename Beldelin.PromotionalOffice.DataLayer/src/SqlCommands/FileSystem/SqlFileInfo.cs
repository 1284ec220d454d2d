/*
 * Read-only snapshot of one file row, copied from a SafeDataReader by fixed column ordinals when
 * it is constructed and then exposed through the IFileInfo family of interfaces. Every value is
 * copied in the constructor, so the object stays usable after the reader is closed. The caller
 * must position the reader on a row before passing it in.
 */
using Beldelin.PromotionalOffice.Module.Filesystem;
using System;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Csla.Data;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class SqlFileInfo : IFileInfo
    {
        private Guid treeNodeId;

        private string name;

        private string description;

        private DateTime createdAt;

        private long creatorId;

        private bool isSystemFolder;

        private TreeNodeType nodeType;

        private Guid parentTreeNodeId;

        private FileType fileType;

        private string extension;

        private long fileSize;

        private bool isAttachement;


        /// <summary>
        /// Reads ordinals 0 to 4, 6, 8, 9, 11, 12 and 14 and skips the other columns, so the result
        /// set must keep this layout. Column 4 comes back as a SmartDate and is cast to DateTime.
        /// Columns 8 and 9 are cast to the FileType and TreeNodeType enums with no range check, so
        /// an unknown number becomes an undefined enum value.
        /// </summary>
        public SqlFileInfo(SafeDataReader reader)
        {
            this.treeNodeId = reader.GetGuid(0);
            this.parentTreeNodeId = reader.GetGuid(1);
            this.name = reader.GetString(2);
            this.description = reader.GetString(3);
            this.createdAt = (DateTime)reader.GetSmartDate(4);
            this.creatorId = reader.GetInt64(6);
            this.fileType = (FileType)reader.GetInt32(8);
            this.nodeType = (TreeNodeType)reader.GetInt32(9);
            this.fileSize = reader.GetInt64(11);
            this.extension = reader.GetString(12);
            this.isAttachement = reader.GetBoolean(14);
        }

        #region Implementation of ITreeNodeInfo

        public Guid TreeNodeId
        {
            get { return this.treeNodeId; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Description
        {
            get { return this.description; }
        }

        public DateTime CreatedAt
        {
            get { return this.createdAt; }
        }

        public long CreatorId
        {
            get { return this.creatorId; }
        }

        public bool IsSystemFolder
        {
            get { return this.isSystemFolder; }
        }

        public TreeNodeType NodeType
        {
            get { return this.nodeType; }
        }

        public bool IsAttachement
        {
            get { return this.isAttachement; }
        }

        #endregion

        #region Implementation of IChildTreeNodeInfo

        public Guid ParentTreeNodeId
        {
            get { return this.parentTreeNodeId; }
        }

        #endregion

        #region Implementation of IFileInfo

        public FileType FileType
        {
            get { return this.fileType; }
        }

        public string Extension
        {
            get { return this.extension; }
        }

        public long FileSize
        {
            get { return this.fileSize; }
        }

        /// <summary>
        /// A row snapshot cannot create links, so every call throws NotSupportedException whatever
        /// directory is passed.
        /// </summary>
        public ILinkNode CreateLink(IDirectoryInfo directoryInfo)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
