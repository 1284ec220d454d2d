/*
 * Tree node loaded from one row of TreeNode_GetById and exposed through ISqlTreeNode and
 * ITreeNode. The constructor copies ordinals 0 to 10 from the current reader row, so the reader
 * must already be positioned and the column order must match. ITreeNode's DateTime dates come from
 * explicit implementations that convert the public SmartDate properties. Name, Description and
 * IsSystemFolder can still be set after loading.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class SqlTreeNode : ISqlTreeNode, ITreeNode
    {
        private string name;

        public SqlTreeNode(SafeDataReader safeDataReader)
        {
            this.TreeNodeId = safeDataReader.GetGuid(0);
            this.ParentTreeNodeId = safeDataReader.GetGuid(1);
            this.NodeType = (TreeNodeType)safeDataReader.GetInt32(2);
            this.Name = safeDataReader.GetString(3);
            this.Description = safeDataReader.GetString(4);
            this.CreatedAt = safeDataReader.GetSmartDate(5);
            this.LastChangedAt = safeDataReader.GetSmartDate(6);
            this.PartialUpload = safeDataReader.GetBoolean(7);
            this.CreatorId = safeDataReader.GetInt64(8);
            // TreeNode_GetById returns no IsSystemFolder column, so this stays false, the column's
            // default.
            this.IsSystemFolder = false;

            // Column 9 is read as 8 bytes of binary data into a fresh buffer. GetBytes copies at
            // most the 8 bytes that the buffer holds, starting at offset 0.
            this.Timestamp = new byte[8];
            safeDataReader.GetBytes(9, 0, this.Timestamp, 0, 8);

            this.IsAttachement = safeDataReader.GetBoolean(10);
        }

        #region Implementation of ITreeNodeInfo

        public bool IsSystemFolder
        {
            get; set;
        }

        public ITreeNodeInfo Info { get { return null; } }

        #endregion

        #region Implementation of IChildTreeNodeInfo

        public Guid TreeNodeId
        {
            get; private set;
        }

        public Guid ParentTreeNodeId
        {
            get; 
            private set; }

        public TreeNodeType NodeType
        {
            get; 
            private set;
        }

        #endregion

        #region Implementation of ITreeNode

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get; set;
        }

        /// <summary>
        /// ITreeNode callers get plain DateTime values cast from the SmartDate properties, while
        /// direct callers of this class keep the SmartDate form.
        /// </summary>
        DateTime ITreeNode.CreatedAt
        {
            get { return (System.DateTime) CreatedAt; }
        }

        DateTime ITreeNode.LastChangedAt
        {
            get { return (System.DateTime)LastChangedAt; }
        }

        public SmartDate CreatedAt
        {
            get; private set;
        }

        public SmartDate LastChangedAt
        {
            get; private set;
        }

        public bool PartialUpload
        {
            get; private set;
        }

        public long CreatorId
        {
            get; private set;
        }

        public byte[] Timestamp
        {
            get; 
            private set;
        }

        public bool IsAttachement
        {
            get; private set;
        }

        #endregion
    }
}
