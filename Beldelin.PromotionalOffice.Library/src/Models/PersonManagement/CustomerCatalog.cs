using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using CsEnums = Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;
using SQL = Beldelin.PromotionalOffice.Library.Helpers.SQLParams;
using Interfaces = Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// Assignment of a company to a catalog
    /// </summary>
    [Serializable]
    public class CustomerCatalog : DisposableBusinessBase<CustomerCatalog>
    {

        #region " Properties "

        private byte[] _timestamp;

        private static readonly PropertyInfo<long> LinkCatalogIdProperty = RegisterProperty<long>(p => p.LinkCatalogId);

        /// <summary>
        /// Unique ID Of Catalog Link
        /// </summary>
        public long LinkCatalogId
        {
            get { return GetProperty(LinkCatalogIdProperty); }
            private set { SetProperty(LinkCatalogIdProperty, value); }
        }

        private static readonly PropertyInfo<long> SourceIdProperty = RegisterProperty<long>(p => p.SourceId);
        /// <summary>
        /// Id Of Company Which Should Be Assigned To Catalog
        /// </summary>
        public long SourceId
        {
            get { return GetProperty(SourceIdProperty); }
            set { SetProperty(SourceIdProperty, value); }
        }

        private static readonly PropertyInfo<long> TargetIdProperty = RegisterProperty<long>(p => p.TargetId);
        /// <summary>
        /// Id Of Company (Customer)
        /// </summary>
        public long TargetId
        {
            get { return GetProperty(TargetIdProperty); }
            set { SetProperty(TargetIdProperty, value); }
        }

        private static readonly PropertyInfo<int> PrimaryReferenceTypeIdProperty = RegisterProperty<int>(p => p.PrimaryReferenceTypeId);
        /// <summary>
        /// Type of Customer Catalog
        /// </summary>
        public int PrimaryReferenceTypeId
        {
            get { return GetProperty(PrimaryReferenceTypeIdProperty); }
            set { SetProperty(PrimaryReferenceTypeIdProperty, value); }
        }

        private static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);
        /// <summary>
        /// Note/Comment On The Catalog User
        /// </summary>
        public string Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }

        private static readonly PropertyInfo<long> CatalogIdProperty = RegisterProperty<long>(p => p.CatalogId);
        /// <summary>
        /// ID allows the comparison to the catalog list and the clear addition of "CatalogName" 
        /// </summary>
        public long CatalogId
        {
            get { return GetProperty(CatalogIdProperty); }
            set { SetProperty(CatalogIdProperty, value); }
        }

        private static readonly PropertyInfo<string> CatalogNameProperty = RegisterProperty<string>(p => p.CatalogName);
        /// <summary>
        /// The actual catalog name which is "automatically" added as soon as CatalogId is selected 
        /// </summary>
        public string CatalogName
        {
            get { return GetProperty(CatalogNameProperty); }
            set { SetProperty(CatalogNameProperty, value); }
        }

        /// <summary>
        /// Gets the short version of a catalog info
        /// </summary>
        public string ShortShowString
        {
            get { return this.CatalogName; }
        }

        #endregion

        #region " Validation Rules "

        /// <summary>
        /// Add commonly used rules for all models
        /// </summary>
        void AddCommonRules()
        {

            this.BusinessRules.AddRule(new Required(NoticeProperty));
            // Priority 0 means this check runs in the same pass as the name lookup.
            this.BusinessRules.AddRule(new MinValue<long>(CatalogIdProperty, 0) { Priority = 0 });
            // This rule fills CatalogName whenever CatalogId changes outside fetching.
            this.BusinessRules.AddRule(new CatalogIdChangedRule(CatalogIdProperty) { Priority = 0 });

        }

        /// <summary>
        /// Add all rules for the Object
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
        }

        #endregion

        #region " Common "

        /// <summary>
        /// Create and return a new catalog assignment
        /// </summary>
        internal static CustomerCatalog NewCustomerCatalog()
        {
            return DataPortal.CreateChild<CustomerCatalog>();
        }

        /// <summary>
        /// Retrieves a CustomerCatalog from the given data reader
        /// </summary>
        /// <param name="dr">The data reader containing the data to create the object</param>
        /// <returns></returns>
        public static CustomerCatalog GetCustomerCatalog(SafeDataReader dr)
        {
            return Csla.DataPortal.FetchChild<CustomerCatalog>(new object[] { dr });
        }

        /// <summary>
        /// Constructor to prevent instance creation
        /// </summary>
        private CustomerCatalog() { }

        #endregion // End - Regions Common

        #region " Fetch "

        /// <summary>
        /// Load the catalog assignment
        /// </summary>
        /// <param name="dr">Contains The Information</param>
        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        /// <summary>
        /// Read the catalog assignment from the data reader
        /// </summary>
        /// <param name="dr">Contains the Information</param>
        private void FetchObject(SafeDataReader dr)
        {
            // Property rules are bypassed while loading, so the catalog name is taken from the
            // CatalogShow column rather than looked up by the CatalogId rule.
            using (BypassPropertyChecks)
            {
                LinkCatalogId = dr.GetInt64(TableEnums.LinkCatalogColumns.LinkCatalogId.ToString());
                SourceId = dr.GetInt64(TableEnums.LinkCatalogColumns.SourceId.ToString());
                TargetId = dr.GetInt64(TableEnums.LinkCatalogColumns.TargetId.ToString());
                PrimaryReferenceTypeId = dr.GetInt32(TableEnums.LinkCatalogColumns.PrimaryReferenceTypeId.ToString());
                Notice = dr.GetString(TableEnums.LinkCatalogColumns.Notice.ToString());
                // The row version is kept only in this field and is sent back on update and delete
                // so the database can detect a concurrent change.
                _timestamp = (byte[])dr[TableEnums.LinkCatalogColumns.TIMESTAMP.ToString()];
                // CatalogId is read from the SourceId column, so a fetched assignment's catalog is
                // the link's source.
                CatalogId = dr.GetInt64(TableEnums.LinkCatalogColumns.SourceId.ToString());
                CatalogName = dr.GetString("CatalogShow");
            }
        }

        #endregion // End - Regions Fetch

        #region " Insert "

        /// <summary>
        /// Insert the CustomerCatalog into the DB
        /// </summary>
        /// <param name="cn">The db connection</param>
        /// <param name="parent">The parent interface</param>
        protected void Child_Insert(SqlConnection cn, Interfaces.IPerson parent)
        {
            this.ExecuteInsert(cn, parent);
        }

        /// <summary>
        /// Insert the CustomerCatalog into the DB
        /// </summary>
        /// <param name="cn">The db connection</param>
        /// <param name="parent">The parent interface</param>
        private void ExecuteInsert(SqlConnection cn, Interfaces.IPerson parent)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLLinkCatalog.CreateNew.PrepareSqlCommand(cm);

                this.AddInsertParameters(cm, parent);

                cm.ExecuteNonQuery();

                // The output parameters must be registered by AddInsertParameters under these same
                // names, or this lookup fails.
                var newTimestamp = cm.Parameters[SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_InsertParameter.NewTimestamp)].Value;

                // A DBNull timestamp leaves both the timestamp and the LinkCatalogId unchanged, so
                // the object keeps its values from before the insert.
                if (!(newTimestamp is DBNull))
                {
                    _timestamp = (byte[])newTimestamp;
                    // The new id is read only after ExecuteNonQuery, because output parameters are
                    // filled only once the command has run.
                    LinkCatalogId = (Int64)cm.Parameters[SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_InsertParameter.NewLinkCatalogId)].Value;
                }
            }
        }

        /// <summary>
        /// Add all parameters for inserting a catalog assignment
        /// </summary>
        /// <param name="cm">The sql command</param>
        /// <param name="parent">ID/Type for parent</param>
        private void AddInsertParameters(SqlCommand cm, Interfaces.IPerson parent)
        {
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_InsertParameter.OwnerId), parent.OwnerId);
            // This parameter name is written out literally instead of being built with
            // SQL.CreateParamString like the others.
            cm.Parameters.Add("@OwnerReferenceTypeId", SqlType.Int).Value = parent.PrimaryReferenceType;
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_InsertParameter.CatalogId), this.CatalogId);
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_InsertParameter.Notice), this.Notice);

            // Inserting Timestamp
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_InsertParameter.NewTimestamp), _timestamp);
            // The current timestamp is passed only to declare the parameter; as an output it
            // receives the row version the database assigns.
            cm.Parameters[SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_InsertParameter.NewTimestamp)].Direction = ParameterDirection.Output;
            // The Timestamp type has to be set so the returned row version comes back as a byte
            // array for the cast in ExecuteInsert.
            cm.Parameters[SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_InsertParameter.NewTimestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_InsertParameter.NewLinkCatalogId), this.LinkCatalogId);
            cm.Parameters[SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_InsertParameter.NewLinkCatalogId)].Direction = ParameterDirection.Output;
        }

        #endregion // End - Regions Insert

        #region " Update "

        /// <summary>
        /// Update the CustomerCatalog
        /// </summary>
        /// <param name="cn">The db connection</param>
        /// <param name="parent">The parent interface</param>
        protected void Child_Update(SqlConnection cn, Interfaces.IPerson parent)
        {
            // The parent is not used, because an update changes only the catalog and notice of an
            // existing link identified by LinkCatalogId.
            this.ExecuteUpdate(cn);
        }

        /// <summary>
        /// Update the CustomerCatalog
        /// </summary>
        /// <param name="cn">The db connection</param>
        private void ExecuteUpdate(SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLLinkCatalog.Update.PrepareSqlCommand(cm);

                this.AddUpdateParameters(cm);

                cm.ExecuteNonQuery();

                // Unlike insert, this has no DBNull check, so a null output value makes the cast
                // throw.
                _timestamp = (byte[])cm.Parameters[SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.NewTimestamp)].Value;
                LinkCatalogId = (Int64)cm.Parameters[SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.NewLinkCatalogId)].Value;
            }
        }

        /// <summary>
        /// Add all parameters for updating a catalog assignment
        /// </summary>
        /// <param name="cm">The sql command</param>
        private void AddUpdateParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.LinkCatalogId), this.LinkCatalogId);
            // The old timestamp is the concurrency check, so it must be the value from the last
            // fetch, insert or update.
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.Timestamp), _timestamp);
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.CatalogId), this.CatalogId);
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.Notice), this.Notice);

            // Updating Timestamp
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.NewTimestamp), _timestamp);
            cm.Parameters[SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.NewTimestamp)].Direction = ParameterDirection.Output;
            cm.Parameters[SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.NewTimestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
            cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.NewLinkCatalogId), this.LinkCatalogId);
            cm.Parameters[SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_UpdateParameter.NewLinkCatalogId)].Direction = ParameterDirection.Output;
        }

        #endregion // End - Regions Update

        #region " Delete "

        /// <summary>
        /// Deletes the CustomerCatalog object from the database.
        /// </summary>
        /// <param name="cn">The db connection</param>
        internal void DeleteSelf(SqlConnection cn)
        {
            // ignore value unless it's changed/mark for deletion
            if (!this.IsDirty) return;

            // A new object has no database row, so there is nothing to delete.
            if (this.IsNew) return;

            // A delete that matches no row because of the timestamp may affect zero rows without
            // any error here.
            this.ExecuteDelete(cn);
            //mark new to be inserted next time
            this.MarkNew();
        }

        /// <summary>
        /// Deletes the CustomerCatalog object from the database.
        /// </summary>
        /// <param name="cn">The db connection</param>
        private void ExecuteDelete(SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLLinkCatalog.Delete.PrepareSqlCommand(cm);
                cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_DeleteParameter.LinkCatalogId), LinkCatalogId);
                cm.Parameters.AddWithValue(SQL.CreateParamString(TableEnums.CSLA_LinkCatalog_DeleteParameter.TimeStamp), _timestamp);
                cm.ExecuteNonQuery();
            }
        }

        #endregion // End - Regions Delete

        /// <summary>
        /// Makes a copy of this catalog
        /// </summary>
        /// <returns>A copy of this instance</returns>
        public CustomerCatalog CreateCopy()
        {
            // Only catalog, type and notice are copied; ids, timestamp and name are left for the
            // new object, so saving the copy inserts a separate link.
            var copy = CustomerCatalog.NewCustomerCatalog();

            // The type is set before CatalogId, so the CatalogId rule that runs on that assignment
            // looks up the name in the copy's own type.
            copy.PrimaryReferenceTypeId = PrimaryReferenceTypeId;
            copy.CatalogId = CatalogId;
            copy.Notice = Notice;

            return copy;
        }

        /// <summary>
        /// Fills CatalogName from the catalog list of the target's reference type whenever
        /// CatalogId changes.
        /// </summary>
        private class CatalogIdChangedRule : BusinessRule
        {
            /// <summary>
            /// Constructor - set priority and input properties
            /// </summary>
            /// <param name="primaryProperty"></param>
            public CatalogIdChangedRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            /// <summary>
            /// Execute the rule - set the catalogname if the catalog has been found in the catalog list
            /// </summary>
            /// <param name="context"></param>
            protected override void Execute(RuleContext context)
            {
                CustomerCatalog target = context.Target as CustomerCatalog;

                if (target == null) return;

                // The list is chosen by the target's PrimaryReferenceTypeId, so that type must be
                // set before CatalogId for the lookup to use the right list.
                var catalogList = CatalogList.GetList((CsEnums.PrimaryReferenceType)target.PrimaryReferenceTypeId);

                if (catalogList != null)
                {
                    var catalog = catalogList.GetByCatalogId(target.CatalogId);

                    // If the id is not found the old CatalogName stays, so the name can fall out
                    // of step with CatalogId.
                    if (catalog != null)
                    {
                        target.CatalogName = catalog.Show;
                    }
                };
            }
        }
    }
}
