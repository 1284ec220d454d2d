/*
 * Represents one tender as a read-only row of TenderListView, with its number parts, customer,
 * prices, status, dates and several user and address values. There are two ways to fill it.
 * GetByTenderId goes through the data portal to DataPortal_Fetch, which selects the single row for
 * an id. GetObject fills it from a reader that is already on a row, as the search result list
 * does. Both paths end in FetchObject, which reads every field by column name. Some properties are
 * computed on each read: the full tender number, the translated status name, and the margin
 * values.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Tender
{
    using System;
    using System.Data;
    using Common;
    using Common.Security;
    using Csla;
    using Csla.Data;
    using DataLayer;
    using Devart.Data.SqlServer;
    using Library.Helpers;
    using Models;
    using Models.Criterias;
    using Models.Views;
    using Module.Report;
    using Beldelin.PromotionalOffice.Library.Translation;

    [Serializable]
    [ReportType(ReportType.ListEntry)]
    [ReportType(ReportType.ListEntryExport)]
    public class TenderSearchResultItem : DisposableReadOnlyBase<TenderSearchResultItem>
    {
        /// <summary>
        /// FetchObject overwrites every one of these fields, so the initial values only matter
        /// before a fetch; one exception is that dateInsert's EmptyIsMin flag is passed into its
        /// own reload.
        /// </summary>
        private string tenderNumberPrefix = string.Empty;
        private long tenderId;
        private long tenderNumber = 0;
        private string tenderNumberSuffix = string.Empty;
        private SmartDate dateInsert = new SmartDate( DateTime.Today );
        private string customerName = string.Empty;
        private decimal buyingPrice = 0;
        private decimal sellingPrice = 0;
        private long projectId = 0;
        private string actualStatusName = string.Empty;
        private string userEventName = string.Empty;
        private long customerId = 0;
        private PODate wishDeliveryDate = new PODate( DateTime.Today );
        private SmartDate updateTime = new SmartDate( DateTime.Today );
        private bool isDeleted;
        private PODate sollEndDatum = new PODate();
        private decimal expectedIndentValue = 0;
        private string customerText = string.Empty;
        private long creatorId = -1;
        private long agentId = -1;
        private long actualStatusId = 0;
        private long? administrativUserId = null;
        private int tenderCategoriesId = 0;
        private long? _rejectionReasonId;
        private string _rejectionReasonNotice;
        private int? _indentProbability;
        private string _postAdressMail;
        private string _postAdressPhone;
        private PODate _validUpTo;
        private string _jobReference;

        /// <summary>
        /// Private; instances come from GetObject or from the data portal through GetByTenderId.
        /// </summary>
        private TenderSearchResultItem() { }

        public long TenderId => tenderId;

        public long TenderNumber => tenderNumber;

        /// <summary>
        /// Joins the prefix, number and suffix with no separator; for example, prefix "A", number
        /// 123 and suffix "-1" give "A123-1".
        /// </summary>
        public string TenderNumberFull => $"{tenderNumberPrefix}{tenderNumber}{tenderNumberSuffix}";

        /// <summary>
        /// The raw status name is stored and passed to TranslatorClass on every read.
        /// </summary>
        public string ActualStatusName => TranslatorClass.GetLanguageString( actualStatusName );

        public string UserEventName => userEventName;

        public string CustomerName => customerName;

        public decimal BuyingPrice => buyingPrice;

        public decimal SellingPrice => sellingPrice;

        public decimal Margin => Calculation.GetMargin( SellingPrice, buyingPrice );

        public long ProjectId => projectId;

        public DateTime WishDeliveryDate => wishDeliveryDate.Date;

        public DateTime DateInsert => dateInsert.Date;

        public string DateInsertString => dateInsert.Text;

        public long CustomerId => customerId;

        public DateTime UpdateTime => updateTime.Date;

        public bool IsDeleted => isDeleted;

        public PODate SollEndDatum => sollEndDatum;

        public decimal ExpectedIndentValue => expectedIndentValue;

        public string CustomerText => customerText;

        public long CreatorId => creatorId;

        public long AgentId => agentId;

        public decimal MarginPercent => Calculation.GetMarginPercent( SellingPrice, BuyingPrice );

        /// <summary>
        /// A plain difference, unlike Margin and MarginPercent which go through Calculation:
        /// selling 150 and buying 100 give 50, and the result is negative when the buying price is
        /// higher.
        /// </summary>
        public decimal MarginEuro => SellingPrice - buyingPrice;

        public long ActualStatusId => actualStatusId;

        public long? AdministrativUserId => administrativUserId;

        public int TenderCategoriesId => tenderCategoriesId;

        public int? IndentProbability => _indentProbability;

        public string RejectionReasonNotice => _rejectionReasonNotice;

        public long? RejectionReasonId => _rejectionReasonId;

        public string PostAdressMail => _postAdressMail;

        public string PostAdressPhone => _postAdressPhone;

        /// <summary>
        /// Relies on a conversion from PODate to DateTime? that is defined on PODate.
        /// </summary>
        public DateTime? ValidUpTo => _validUpTo;

        public string JobReference => _jobReference;

        /// <summary>
        /// Set only in FetchObject.
        /// </summary>
        public long NoticeLength { get; private set; }
        public long WarningLength { get; private set; }
        public long FirstCreatorUserId { get; private set; }
        public int PostAddressCountryId { get; private set; }

        /// <summary>
        /// Unlike the other values, this has a public setter, so callers can change it after
        /// loading.
        /// </summary>
        public long? TenderAdministrativeUserId { get; set; }

        /// <summary>
        /// Reports the tender id as the object's identity to the base class.
        /// </summary>
        protected override object GetIdValue()
        {
            return tenderId;
        }

        /// <summary>
        /// The Transactional attribute runs this fetch inside a transaction scope.
        /// </summary>
        [Transactional( TransactionalTypes.TransactionScope )]
        protected void DataPortal_Fetch( GetByIdCriteria criteria )
        {
            using ( var cm = Database.GetConnectionManager() )
            {
                using ( var cmd = cm.CreateCommand() )
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText =
                        @"
SELECT * FROM [TenderListView]
	WHERE 
		[TenderListView].[TenderId] = @TenderId";
                    cmd.Parameters.Add( "TenderId", SqlType.BigInt ).Value = criteria.PrimaryId;
                    using ( var dr = new SafeDataReader( cmd.ExecuteReader() ) )
                    {
                        // A missing id raises InvalidOperationException("DataNotFound"); through
                        // GetByTenderId the caller gets this exception unwrapped from the
                        // DataPortalException.
                        if ( !dr.Read() )
                            throw new InvalidOperationException( "DataNotFound" );
                        FetchObject( dr );
                    }
                }
            }
        }

        /// <summary>
        /// Reads columns by name, so their order in the view does not matter but every named column
        /// must exist; the names come partly from TenderListViewColumns and partly from string
        /// literals.
        /// </summary>
        private void FetchObject( SafeDataReader dr )
        {
            tenderId = dr.GetInt64( TableEnums.TenderListViewColumns.TenderId.ToString() );
            tenderNumberPrefix = dr.GetString( TableEnums.TenderListViewColumns.TenderNumberPrefix.ToString() );
            tenderNumber = dr.GetInt64( TableEnums.TenderListViewColumns.TenderNumber.ToString() );
            tenderNumberSuffix = dr.GetString( TableEnums.TenderListViewColumns.TenderNumberSuffix.ToString() );
            actualStatusName = dr.GetString( TableEnums.TenderListViewColumns.ActualStatusName.ToString() );
            userEventName = dr.GetString( TableEnums.TenderListViewColumns.UserEventName.ToString() );
            customerName = dr.GetString( TableEnums.TenderListViewColumns.CustomerName.ToString() );
            sellingPrice = dr.GetDecimal( TableEnums.TenderListViewColumns.SellingPrice.ToString() );
            buyingPrice = dr.GetDecimal( TableEnums.TenderListViewColumns.BuyingPrice.ToString() );
            projectId = dr.GetInt64( TableEnums.TenderListViewColumns.ProjectId.ToString() );
            wishDeliveryDate = dr.GetPODate( TableEnums.TenderListViewColumns.WishDeliveryDate.ToString() );
            // Passes the current value's EmptyIsMin flag so that an empty date is read the same
            // way as the initial value.
            dateInsert = dr.GetSmartDate( TableEnums.TenderListViewColumns.DateInsert.ToString(), dateInsert.EmptyIsMin );
            customerId = dr.GetInt64( TableEnums.TenderListViewColumns.CustomerId.ToString() );
            updateTime = dr.GetSmartDate( TableEnums.TenderListViewColumns.UpdateTime.ToString() );
            isDeleted = dr.GetBoolean( TableEnums.TenderListViewColumns.IsDeleted.ToString() );
            sollEndDatum = dr.GetPODate( TableEnums.TenderListViewColumns.SollEndDatum.ToString() );
            expectedIndentValue = dr.GetDecimal( TableEnums.TenderListViewColumns.ExpectedIndentValue.ToString() );
            customerText = dr.GetString( TableEnums.TenderListViewColumns.CustomerText.ToString() );
            creatorId = dr.GetInt64( TableEnums.TenderListViewColumns.CreatorId.ToString() );
            agentId = dr.GetInt64( TableEnums.TenderListViewColumns.AgentId.ToString() );
            actualStatusId = dr.GetInt64( TableEnums.TenderListViewColumns.ActualStatusId.ToString() );
            // Nullable columns are read with GetValue and unboxed into nullable types; the
            // unboxing only succeeds when the stored type matches exactly, for example a 64-bit
            // integer for long?.
            administrativUserId = (long?) dr.GetValue( TableEnums.TenderListViewColumns.AdministrativUserId.ToString() );
            tenderCategoriesId = dr.GetInt32( "TenderCategoriesId" );
            _rejectionReasonId = (long?) dr.GetValue( "RejectionReasonId" );
            _rejectionReasonNotice = dr.GetString( "RejectionReasonNotice" );
            _indentProbability = (int?) dr.GetValue( "IndentProbability" );
            _postAdressMail = dr.GetString( "PostAddressEMailValue" );
            _postAdressPhone = dr.GetString( "PostAddressPhoneNumberValue" );
            _validUpTo = dr.GetPODate( "ValidUpTo" );
            _jobReference = dr.GetString( "JobReference" );
            WarningLength = dr.GetInt64( "WarningLength" );
            NoticeLength = dr.GetInt64( "NoticeLength" );
            FirstCreatorUserId = dr.GetInt64( "FirstCreatorUserId" );
            PostAddressCountryId = dr.GetInt32( "PostAddressCountryId" );
            TenderAdministrativeUserId = (long?) dr.GetValue( "TenderAdministrativeUserId" );
        }
        /// <summary>
        /// Fetches one tender by id through the data portal and rethrows the inner business
        /// exception.
        /// </summary>
        public static TenderSearchResultItem GetByTenderId( long tenderId )
        {
            try
            {
                return DataPortal.Fetch<TenderSearchResultItem>(
                        new GetByIdCriteria( tenderId ) );
            }
            catch ( DataPortalException ex )
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Does not advance the reader; the caller must call Read first, as CreateFromSearch does
        /// once for each row.
        /// </summary>
        internal static TenderSearchResultItem GetObject( SafeDataReader rd )
        {
            var result = new TenderSearchResultItem();
            result.FetchObject( rd );
            return result;
        }
    }
}
