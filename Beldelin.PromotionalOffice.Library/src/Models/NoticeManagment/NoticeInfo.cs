/*
 * Loads and saves the notice and warning texts of one record, where PrimaryReferenceType picks the
 * table and Id picks the row. GetNotice sends a Criteria through DataPortal.Fetch to
 * DataPortal_Fetch, which keeps the key, opens a connection and runs a per-type select. That
 * select returns the record's own pair followed by its customer's pair. UpdateNotice calls Save,
 * which reaches DataPortal_Update and writes only Notice and Warning back to the same table, keyed
 * by Id. Both paths depend on Id and PrimaryReferenceType being set, which a fetch does before it
 * queries.
 */
using System;
using System.Text;
using Csla;
using System.Resources;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.NoticeManagment{
    [Serializable]
    public class NoticeInfo : DisposableBusinessBase<NoticeInfo>
    {
        /// <summary>
        /// Key of the row in whichever table PrimaryReferenceType selects, so the same number means
        /// a customer, supplier, tender or other id depending on the type.
        /// </summary>
        internal static readonly PropertyInfo<Int64> IdProperty =
            RegisterProperty<Int64>(p => p.Id);
        public Int64 Id
        {
            get { return GetProperty(IdProperty); }
            set { SetProperty(IdProperty, value); }
        }

        internal static readonly PropertyInfo<string> NoticeProperty =
         RegisterProperty<string>(p => p.Notice);
        public string Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }

        internal static readonly PropertyInfo<string> WarningProperty =
            RegisterProperty<string>(p => p.Warning);
        public string Warning
        {
            get { return GetProperty(WarningProperty); }
            set { SetProperty(WarningProperty, value); }
        }

        /// <summary>
        /// For Customer and Supplier this holds the same text as Notice; for the other types it is
        /// the notice of the customer joined to the record. None of the update statements write it
        /// back.
        /// </summary>
        internal static readonly PropertyInfo<string> CustomerNoticeProperty =
           RegisterProperty<string>(p => p.CustomerNotice);
        public string CustomerNotice
        {
            get { return GetProperty(CustomerNoticeProperty); }
            set { SetProperty(CustomerNoticeProperty, value); }
        }

        internal static readonly PropertyInfo<string> CustomerWarningProperty =
            RegisterProperty<string>(p => p.CustomerWarning);
        public string CustomerWarning
        {
            get { return GetProperty(CustomerWarningProperty); }
            set { SetProperty(CustomerWarningProperty, value); }
        }

        internal static readonly PropertyInfo<PrimaryReferenceType> PrimaryReferenceTypeProperty =
            RegisterProperty<PrimaryReferenceType>(p => p.PrimaryReferenceType);
        public PrimaryReferenceType PrimaryReferenceType
        {
            get { return GetProperty(PrimaryReferenceTypeProperty); }
            set { SetProperty(PrimaryReferenceTypeProperty, value); }
        }

        /// <summary>
        /// Re-exposed only to carry Bindable and Browsable, so data-binding and property-grid
        /// consumers list it; the value is the base CSLA result.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Browsable(true)]
        public override bool IsSavable
        {
            get { return base.IsSavable; }
        }

        protected void DataPortal_Fetch(Criteria criteria)
        {
            // Set before querying so the object keeps its key and type for a later update, since
            // FetchObject loads only the four texts.
            this.Id = criteria.Id;
            this.PrimaryReferenceType = criteria.PrimaryReferenceType;

            using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
            {
                ExecuteFetch(cn, criteria);
            }
        }

        /// <summary>
        /// Unwraps the manager's open connection and passes it to the overload that builds the
        /// query.
        /// </summary>
        private void ExecuteFetch(ConnectionManager<SqlConnection> cn, Criteria criteria)
        {
            ExecuteFetch(cn.Connection, criteria);
        }

        private void ExecuteFetch(SqlConnection cn, Criteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.Text;
                string cmdText = string.Empty;

                // Any type not listed below leaves cmdText empty.
                switch (criteria.PrimaryReferenceType)
                {
                    case PrimaryReferenceType.Customer:
                        // For Customer and Supplier the record's own notice and warning are also
                        // its customer-level texts, so the same columns fill both pairs;
                        // FetchObject always reads four columns by position, whatever the type.
                        cmdText = "SELECT [Customer].[Notice], [Customer].[Warning], [Customer].[Notice], [Customer].[Warning] FROM [Customer] WHERE [Customer].[CustomerId] = @id";
                        break;
                    case PrimaryReferenceType.Supplier:
                        cmdText = "SELECT [Supplier].[Notice], [Supplier].[Warning], [Supplier].[Notice], [Supplier].[Warning] FROM [Supplier] WHERE [Supplier].[SupplierId] = @id";
                        break;
                    // Tender, Indent, Invoice, AdvancedInvoice and Gutschrift join their customer
                    // by CustomerId; because the join is inner, a record whose customer row is
                    // missing yields no row at all.
                    case PrimaryReferenceType.Tender:
                        cmdText = "SELECT [Tender].[Notice], [Tender].[Warning], [Customer].[Notice], [Customer].[Warning] FROM [Tender] INNER JOIN [Customer] ON [Tender].[CustomerId] = [Customer].[CustomerId] WHERE TenderId = @id";
                        break;
                    case PrimaryReferenceType.Indent:
                        cmdText = "SELECT [Indent].[Notice], [Indent].[Warning], [Customer].[Notice], [Customer].[Warning] FROM [Indent] INNER JOIN [Customer] ON [Indent].[CustomerId] = [Customer].[CustomerId] WHERE IndentId = @id";
                        break;
                    case PrimaryReferenceType.Invoice:
                        cmdText = "SELECT [Invoice].[Notice], [Invoice].[Warning], [Customer].[Notice], [Customer].[Warning] FROM [Invoice] INNER JOIN [Customer] ON [Invoice].[CustomerId] = [Customer].[CustomerId] WHERE InvoiceId = @id";
                        break;
                    case PrimaryReferenceType.AdvancedInvoice:
                        cmdText = "SELECT [AdvancedInvoice].[Notice], [AdvancedInvoice].[Warning], [Customer].[Notice], [Customer].[Warning] FROM [AdvancedInvoice] INNER JOIN [Customer] ON [AdvancedInvoice].[CustomerId] = [Customer].[CustomerId] WHERE [AdvancedInvoice].[AdvancedInvoiceId] = @id";
                        break;
                    case PrimaryReferenceType.Gutschrift:
                        cmdText = "SELECT [Gutschrift].[Notice], [Gutschrift].[Warning], [Customer].[Notice], [Customer].[Warning] FROM [Gutschrift] INNER JOIN [Customer] ON [Gutschrift].[CustomerId] = [Customer].[CustomerId] WHERE [Gutschrift].[GutschriftId] = @id";
                        break;
                }
                cm.CommandText = cmdText;
                // The same Id fills the @id placeholder whichever statement was chosen.
                cm.Parameters.AddWithValue("@id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    FetchObject(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Only the first row is read; SafeDataReader returns an empty string for a NULL
            // column, so absent texts load as empty strings.
            dr.Read();
            // LoadProperty sets values without running rules or marking the object dirty, so a
            // freshly fetched object is clean until a setter changes it.
            LoadProperty(NoticeProperty, dr.GetString(0));
            LoadProperty(WarningProperty, dr.GetString(1));
            LoadProperty(CustomerNoticeProperty, dr.GetString(2));
            LoadProperty(CustomerWarningProperty, dr.GetString(3));
        }

        /// <summary>
        /// Reached through Save on an object that is not new, such as one GetNotice returned; the
        /// connection manager is disposed after the single update.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
            {
                ExecuteUpdate(cn);
            }
        }

        private void ExecuteUpdate(ConnectionManager<SqlConnection> cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.Text;
                string cmdText = string.Empty;

                // Uses the same type-to-table mapping as the fetch, but each statement touches
                // only the record's own table, so customer texts are left alone; an unlisted type
                // leaves cmdText empty.
                switch (PrimaryReferenceType)
                {
                    case PrimaryReferenceType.Customer:
                        cmdText = "UPDATE [Customer] SET [Notice] = @notice,[Warning] = @warning WHERE [CustomerId] = @id";
                        break;
                    case PrimaryReferenceType.Supplier:
                        cmdText = "UPDATE [Supplier] SET [Notice] = @notice,[Warning] = @warning WHERE [SupplierId] = @id";
                        break;
                    case PrimaryReferenceType.Tender:
                        cmdText = "UPDATE [Tender] SET [Notice] = @notice,[Warning] = @warning WHERE [TenderId] = @id";
                        break;
                    case PrimaryReferenceType.Indent:
                        cmdText = "UPDATE [Indent] SET [Notice] = @notice,[Warning] = @warning WHERE [IndentId] = @id";
                        break;
                    case PrimaryReferenceType.Invoice:
                        cmdText = "UPDATE [Invoice] SET [Notice] = @notice,[Warning] = @warning WHERE [InvoiceId] = @id";
                        break;
                    case PrimaryReferenceType.AdvancedInvoice:
                        cmdText = "UPDATE [AdvancedInvoice] SET [Notice] = @notice,[Warning] = @warning WHERE [AdvancedInvoiceId] = @id";
                        break;
                    case PrimaryReferenceType.Gutschrift:
                        cmdText = "UPDATE [Gutschrift] SET [Notice] = @notice,[Warning] = @warning WHERE [GutschriftId] = @id";
                        break;
                }

                cm.CommandText = cmdText;

                AddUpdateParameters(cm);

                // The affected row count is ignored, so an Id matching no row completes without
                // updating anything.
                cm.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// ReadProperty reads the current field values, skipping the authorization checks the
        /// public getters apply.
        /// </summary>
        private void AddUpdateParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue("notice", ReadProperty(NoticeProperty));
            cm.Parameters.AddWithValue("warning", ReadProperty(WarningProperty));
            cm.Parameters.AddWithValue("CustomerNotice", ReadProperty(CustomerNoticeProperty));
            cm.Parameters.AddWithValue("CustomerWarning", ReadProperty(CustomerWarningProperty));
            cm.Parameters.AddWithValue("id", ReadProperty(IdProperty));
        }

        /// <summary>
        /// Supplies Id to CSLA as the object's identity value.
        /// </summary>
        protected override object GetIdValue()
        {
            return this.Id;
        }

        public NoticeInfo() { }

        /// <summary>
        /// Any exception raised during the fetch is swallowed and yields null, so callers must
        /// check the result.
        /// </summary>
        public static NoticeInfo GetNotice(Int64 id, PrimaryReferenceType primaryReferenceType)
        {
            try
            {
                return DataPortal.Fetch<NoticeInfo>(new Criteria(id, primaryReferenceType));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Exceptions wrapped by the data portal are unwrapped so the caller sees the one thrown
        /// inside DataPortal_Update; other exceptions pass through unchanged.
        /// </summary>
        public static void UpdateNotice(NoticeInfo notice)
        {
            try
            {
                notice.Save();
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Marked serializable so it can cross the data portal; both fields are readonly and fixed
        /// at construction.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            public readonly long Id;
            public readonly PrimaryReferenceType PrimaryReferenceType;

            public Criteria(long id, PrimaryReferenceType primaryReferenceType)
            {
                Id = id;
                PrimaryReferenceType = primaryReferenceType;
            }
        }
    }
}
