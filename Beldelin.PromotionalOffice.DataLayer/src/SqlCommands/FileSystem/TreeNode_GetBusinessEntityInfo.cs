/*
 * Looks up the business entity that owns a tree node by running TreeNode_GetBusinessEntityInfo and
 * turning the first row into a BusinessEntity. Besides the node's own columns, the row has one
 * nullable id column per entity type. The constructor works out which of these is filled to set
 * BusinessEntityType and BusinessEntityId. All values are copied during construction, so the
 * result outlives the reader that Execute disposes.
 */
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Csla.Data;
using System;
using System.Data;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class TreeNode_GetBusinessEntityInfo : SqlCommand
    {
        private SqlParameter treeNodeId;

        public TreeNode_GetBusinessEntityInfo(SqlConnection connection)
        {
            Connection = connection;
            CommandText = "TreeNode_GetBusinessEntityInfo";
            CommandType = CommandType.StoredProcedure;

            treeNodeId = Parameters.Add("TreeNodeId", SqlType.UniqueIdentifier);
        }

        /// <summary>
        /// Reads only the first row. When the node id returns no row, DataNotFoundException is
        /// thrown.
        /// </summary>
        public ISqlBusinessEntity Execute(Guid treenodeId)
        {
            treeNodeId.Value = treenodeId;
            using (SafeDataReader dr = this.ExecuteSafeReader())
            {
                if (!dr.Read())
                {
                    throw new DataNotFoundException("Business Entity not found in file system");
                }

                return new BusinessEntity(dr);
            }
        }

        public class BusinessEntity : ISqlBusinessEntity
        {
            /// <summary>
            /// Held only so that the constructor's GetValueRead calls can reach the current row. It
            /// must not be used after construction, because Execute disposes the reader once the
            /// object is built.
            /// </summary>
            private readonly SafeDataReader _reader;

            public BusinessEntity(SafeDataReader reader)
            {
                _reader = reader;
                // The node columns are read by fixed ordinals, skipping 6, 7 and 9, and column 21
                // holds the attachment flag, so the procedure must keep this layout.
                this.TreeNodeId = reader.GetGuid(0);
                this.ParentTreeNodeId = reader.GetGuid(1);
                this.NodeType = (TreeNodeType)reader.GetInt32(2);
                this.Name = reader.GetString(3);
                this.Description = reader.GetString(4);
                this.CreatedAt = reader.GetDateTime(5);
                this.CreatorId = reader.GetInt64(8);
                this.FileType = (FileType)reader.GetInt32(10);
                this.IsSystemFolder = reader.GetBoolean(11);
                this.IsAttachement = reader.GetBoolean(21);

                // Columns 12 to 20 map in order to Article, Customer, Voucher, Certificate,
                // Person, Brand, Supplier, Task and Invoice. Exactly one of them must be non-null.
                // If none is, InvalidOperationException is raised below; if a second one is,
                // GetValueRead raises it. For example, column 12 null and column 14 holding 42
                // gives Voucher with id 42.
                Boolean valueRead = false;
                if (!reader.IsDBNull(12))
                {
                    this.BusinessEntityId = reader.GetInt64(12);
                    this.BusinessEntityType = Common.PrimaryReferenceType.Article;
                    valueRead = true;
                }

                GetValueRead(ref valueRead, 13, Common.PrimaryReferenceType.Customer);
                GetValueRead(ref valueRead, 14, Common.PrimaryReferenceType.Voucher);
                GetValueRead(ref valueRead, 15, Common.PrimaryReferenceType.Certificate);
                GetValueRead(ref valueRead, 16, Common.PrimaryReferenceType.Person);
                GetValueRead(ref valueRead, 17, Common.PrimaryReferenceType.Brand);
                GetValueRead(ref valueRead, 18, Common.PrimaryReferenceType.Supplier);
                GetValueRead(ref valueRead, 19, Common.PrimaryReferenceType.Task);
                GetValueRead(ref valueRead, 20, Common.PrimaryReferenceType.Invoice);
                
                if (!valueRead)
                {
                    throw new InvalidOperationException("Cannot read BusinessEntityValue.");
                }
            }

            /// <summary>
            /// Sets the entity from columnId when that column is not null, using valueRead to track
            /// whether an earlier column already matched. A null column leaves everything
            /// unchanged.
            /// </summary>
            private void GetValueRead(ref Boolean valueRead, Int32 columnId, Common.PrimaryReferenceType primaryReferenceType)
            {
                if (!_reader.IsDBNull(columnId))
                {
                    if (valueRead)
                    {
                        throw new InvalidOperationException("Value is already set.");
                    }

                    this.BusinessEntityId = _reader.GetInt64(columnId);
                    this.BusinessEntityType = primaryReferenceType;
                    valueRead = true;
                }
            }

            #region Implementation of ITreeNodeInfo

            public Guid TreeNodeId { get; private set; }
            public String Name { get; private set; }
            public String Description { get; private set; }
            public DateTime CreatedAt { get; private set; }
            public Int64 CreatorId { get; private set; }
            public FileType FileType { get; private set; }
            public Boolean IsSystemFolder { get; private set; }
            public TreeNodeType NodeType { get; private set; }
            public Boolean IsAttachement { get; private set; }

            #endregion

            #region Implementation of IChildTreeNodeInfo

            public Guid ParentTreeNodeId { get; private set; }

            #endregion

            public Common.PrimaryReferenceType BusinessEntityType { get; private set; }

            public Int64 BusinessEntityId { get; private set; }

            /// <summary>
            /// Always true, and no row value affects it.
            /// </summary>
            public Boolean CanUploadFiles
            {
                get { return true; }
            }
        }
    }
}
