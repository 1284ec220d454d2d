/*
 * Represents one indent as a read-only search result row, loaded either singly by id through the
 * CSLA data portal or from a row of an already open reader during a search. GetByIndentId sends a
 * GetByIdCriteria through the data portal, which runs DataPortal_Fetch to query the indent
 * together with its status, category, customer, current open event and address, and then hands the
 * reader to FetchObject. GetObject skips the portal and calls FetchObject on whatever row the
 * caller's reader is on. After loading, the item exposes no way to change its values. Its computed
 * properties derive closability, deletability, margins and translated state names from the loaded
 * ids and prices, some also consulting the current user's company rights or the stored settings.
 */
using Csla;
using Csla.Data;
using System;
using System.Data;
using Beldelin.PromotionalOffice.Module.Report;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
    /// <summary>
    /// This class is the model for the SearchResult of the Indent search
    /// </summary>
    [ReportType(ReportType.IndentSearchResultItem), ReportType(ReportType.IndentSearchResultList)]
    [Serializable]
    public class IndentSearchResultItem : DisposableReadOnlyBase<IndentSearchResultItem>
    {
        #region Fields
        /// <summary>
        /// Returned by PrimaryId, IndentId and GetIdValue alike, so all three always report the
        /// same value.
        /// </summary>
        private long primaryId;
        private string indentNumberPrefix = string.Empty;
        private string indentNumberSuffix = string.Empty;
        private long indentNumber = 0;
        /// <summary>
        /// FetchObject passes this initial value's EmptyIsMin setting when reading DateInsert, so
        /// the way an empty database date is interpreted follows how this default was constructed.
        /// </summary>
        private SmartDate dateInsert = new SmartDate(DateTime.Today);
        private string customerName = string.Empty;
        private decimal sellingPrice;
        private decimal buyingPrice;
        private PODate wishDeliveryDate = new PODate(DateTime.Today);
        private string indentGeneralStatusName = string.Empty;
        private string indentUserEventName = string.Empty;
        /// <summary>
        /// The four position state ids start at 1. Every creation path runs FetchObject, which
        /// overwrites them, as it does the other defaults here.
        /// </summary>
        private int indentDeliveryPositionStateId = 1;
        private int indentOrderPositionStateId = 1;
        private int indentDeliveredPositionStateId = 1;
        private int indentCalculatedPositionStateId = 1;
        private long customerId = 0;
        private PODate sollEndDatum = new PODate();
        private string customerText = string.Empty;
        private SmartDate updateTime = new SmartDate(DateTime.Today);
        private string dispatchType = string.Empty;
        private string indentCategories = string.Empty;
        private long indentCategoriesId;
        private bool isClosed;
        private long indentGeneralStatusId;
        /// <summary>
        /// The -1 defaults for agent and creator are replaced on load; FetchObject reads both
        /// columns unconditionally.
        /// </summary>
        private long agentId = -1;
        private long creatorId = -1;
        /// <summary>
        /// Nullable because the customer comes from a left join, so the value can be absent.
        /// </summary>
        private long? administrativUserId;
        /// <summary>
        /// Loaded from its own column and kept apart from sellingPrice; Margin, MarginPercent and
        /// MarginEuro use sellingPrice, not this value.
        /// </summary>
        private decimal calculatedSellingPrice;
        /// <summary>
        /// These three strings have no initializer and stay null until FetchObject fills them from
        /// the address join and the JobReference column.
        /// </summary>
        private string _postAdressMail;
        private string _postAdressPhone;
        private string _jobReference;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor hidden to use it as static
        /// </summary>
        private IndentSearchResultItem() { /* Require use of class as search result model */ }
        #endregion
        #region Public Properties
        #region Id Access

        /// <summary>
        /// IndentPrimaryId
        /// </summary>
        public long PrimaryId
        {
            get { return primaryId; }
        }

        /// <summary>
        /// IndentId
        /// </summary>
        public long IndentId
        {
            // Same field as PrimaryId; IndentSearchResultList.CreateFilteredList matches items
            // against its id list through this property.
            get { return primaryId; }
        }

        #endregion

        #region Other Access
        /// <summary>
        /// IndentNumberPrefix
        /// </summary>
        public string IndentNumberPrefix
        {
            get { return this.indentNumberPrefix; }
        }

        /// <summary>
        /// IndentNumberSuffix
        /// </summary>
        public string IndentNumberSuffix
        {
            get { return this.indentNumberSuffix; }
        }

        /// <summary>
        /// IndentNumber
        /// </summary>
        public long IndentNumber
        {
            get { return this.indentNumber; }
        }

        /// <summary>
        /// IndentNumberFull
        /// </summary>
        public string IndentNumberFull
        {
            // Concatenates with no separator, e.g. prefix "A", number 1234 and suffix "-X" give
            // "A1234-X", the same shape the query builds as IndentNumberFull.
            get { return String.Format("{0}{1}{2}", indentNumberPrefix, indentNumber, indentNumberSuffix); }
        }

        /// <summary>
        /// CustomerName
        /// </summary>
        public string CustomerName
        {
            get { return this.customerName; }
        }

        /// <summary>
        /// SellingPrice
        /// </summary>
        public decimal SellingPrice
        {
            get { return this.sellingPrice; }
        }
        
        /// <summary>
        /// BuyingPrice
        /// </summary>
        public decimal BuyingPrice
        {
            get { return this.buyingPrice; }
        }

        /// <summary>
        /// Margin
        /// </summary>
        public decimal Margin
        {
            // Delegates to the shared calculation helper, passing the public price properties in
            // selling, buying order.
            get { return Calculation.GetMargin(SellingPrice, BuyingPrice); }
        }

        /// <summary>
        /// WishDeliveryDate
        /// </summary>
        public DateTime? WishDeliveryDate
        {
            // The stored PODate is returned through a conversion to a nullable DateTime, which
            // PODate must supply for this to compile.
            get { return this.wishDeliveryDate; }
        }

        /// <summary>
        /// DateInsert
        /// </summary>
        public DateTime DateInsert
        {
            // Returns the underlying date of the SmartDate; DateInsertString below gives its text
            // form instead.
            get { return this.dateInsert.Date; }
        }

        /// <summary>
        /// DateInsertString
        /// </summary>
        public string DateInsertString
        {
            // Uses the SmartDate's own text formatting, so an empty date yields its empty text
            // rather than a formatted minimum date.
            get { return this.dateInsert.Text; }
        }

        /// <summary>
        /// IndentDeliveryPositionStateId
        /// </summary>
        public int IndentDeliveryPositionStateId
        {
            get { return this.indentDeliveryPositionStateId; }
        }

        /// <summary>
        /// IndentDeliveryPositionStateName
        /// </summary>
        public string IndentDeliveryPositionStateName
        {
            get
            {
                PositionState myPosState;
                // The result depends on the logged-in user's company rights, so the same row can
                // show different names to users of different companies.
                if (!PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.EnableDelivery))
                {
                    // Without the delivery right the stored delivery state is ignored and state 1
                    // is always shown.
                    myPosState = PositionStateList.GetById(1);
                }
                else
                {
                    myPosState = PositionStateList.GetById(indentDeliveryPositionStateId);
                }
                // The position state's Name is used as a translation key, so the text follows the
                // current language.
                return TranslatorClass.GetLanguageString(myPosState.Name);
            }
        }

        /// <summary>
        /// IndentOrderPositionStateId
        /// </summary>
        public int IndentOrderPositionStateId
        {
            get { return this.indentOrderPositionStateId; }
        }

        /// <summary>
        /// IndentOrderPositionStateName
        /// </summary>
        public string IndentOrderPositionStateName
        {
            // Unlike the delivery name, this lookup applies no rights check and uses the stored id
            // directly.
            get { return TranslatorClass.GetLanguageString(PositionStateList.GetById(indentOrderPositionStateId).Name); }
        }

        /// <summary>
        /// IndentDeliveredPositionStateId
        /// </summary>
        public int IndentDeliveredPositionStateId
        {
            get { return this.indentDeliveredPositionStateId; }
        }

        /// <summary>
        /// IndentDeliveredPositionStateName
        /// </summary>
        public string IndentDeliveredPositionStateName
        {
            get { return TranslatorClass.GetLanguageString(PositionStateList.GetById(indentDeliveredPositionStateId).Name); }
        }

        /// <summary>
        /// IndentCalculatedPositionStateId
        /// </summary>
        public int IndentCalculatedPositionStateId
        {
            get { return this.indentCalculatedPositionStateId; }
        }
        /// <summary>
        /// IndentCalculatedPositionStateName
        /// </summary>
        public string IndentCalculatedPositionStateName
        {
            get { return TranslatorClass.GetLanguageString(PositionStateList.GetById(indentCalculatedPositionStateId).Name); }
        }

        /// <summary>
        /// IndentGeneralStatusName
        /// </summary>
        public string IndentGeneralStatusName
        {
            // The stored status name serves as a translation key; the raw value from the joined
            // status table is never returned.
            get { return TranslatorClass.GetLanguageString(this.indentGeneralStatusName); }
        }

        /// <summary>
        /// IndentUserEventName
        /// </summary>
        public string IndentUserEventName
        {
            // Returned untranslated; it comes from the current, incomplete custom event only,
            // since the query joins no other events.
            get { return this.indentUserEventName; }
        }

        /// <summary>
        /// CustomerId
        /// </summary>
        public long CustomerId
        {
            get { return this.customerId; }
        }

        /// <summary>
        /// IsDeletable
        /// </summary>
        public bool IsDeletable
        {
            get
            {
                // The first deletable combination: order state 3, delivery state 6, delivered
                // state 9 and calculated state 12 must all hold together.
                if (this.indentOrderPositionStateId == 3 && this.indentDeliveryPositionStateId == 6 &&
                    this.indentDeliveredPositionStateId == 9 && this.indentCalculatedPositionStateId == 12)
                    return true;
                // The second combination allows the first three states to be 0 while the
                // calculated state is still 12; any other mix is not deletable.
                if (this.indentOrderPositionStateId == 0 && this.indentDeliveryPositionStateId == 0 &&
                    this.indentDeliveredPositionStateId == 0 && this.indentCalculatedPositionStateId == 12)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// IsClosable
        /// </summary>
        public bool IsClosable
        {
            get
            {
                // Checked first, so a closed indent is never closable, even when one of the later
                // conditions would otherwise return true.
                if (IsClosed)
                {
                    return false;
                }
                else if (IsDeletable)
                {
                    return true;
                }
                else if (indentCalculatedPositionStateId == 14)
                {
                    return true;
                }
                else if (indentDeliveredPositionStateId == 11)
                {
                    try
                    {
                        // Settings are read on each evaluation of this property, not cached on the
                        // item.
                        POSettings mySettings = POSettings.GetSettingObject(false);
                        bool indentClosableWithoutInvoice = mySettings.GetSettingBool("DefaultValues", "IndentClosableWithoutInvoice");
                        if (indentClosableWithoutInvoice)
                            return true;
                    }
                    catch (ArgumentException ae)
                    {
                        // A missing setting is treated as false and evaluation continues; any
                        // other ArgumentException is rethrown to the caller.
                        if(ae.Message != "SettingNotFound")
                            throw;
                    }
                }

                // Reached only when no earlier branch returned; the enum value is cast to int so
                // it can be compared with the long id.
                if (IndentCategoriesId == (int)Models.Common.IndentCategoryTypes.Model)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// NotClosableReasons
        /// </summary>
        public string NotClosableReasons
        {
            // Builds one translated line per failed condition among deletability, calculated state
            // 14 and the sample category.
            get
            {
                // Each check below is independent, so the text can hold zero to three lines; it
                // ignores the closed flag and the delivered-state setting path that IsClosable
                // uses.
                System.Text.StringBuilder myStringBuilder = new System.Text.StringBuilder();

                if (!IsDeletable)
                {
                    myStringBuilder.AppendLine(TranslatorClass.GetLanguageString("IndentNotDeletable"));
                }

                if (indentCalculatedPositionStateId != 14)
                {
                    myStringBuilder.AppendLine(TranslatorClass.GetLanguageString("IndentNotCalculated"));
                }

                if (IndentCategoriesId != (int)Models.Common.IndentCategoryTypes.Model)
                {
                    myStringBuilder.AppendLine(TranslatorClass.GetLanguageString("IndentIsNotSample"));
                }

                // Every appended line ends with a line break; an empty string means none of the
                // three checks failed.
                return myStringBuilder.ToString();
            }
        }

        /// <summary>
        /// SollEndDatum
        /// </summary>
        public PODate SollEndDatum
        {
            // Holds the ShouldBeCompletedDate of the current incomplete event, read through the
            // left join.
            get { return this.sollEndDatum; }
        }

        /// <summary>
        /// CustomerText
        /// </summary>
        public string CustomerText
        {
            get { return this.customerText; }
        }

        /// <summary>
        /// UpdateTime
        /// </summary>
        public DateTime UpdateTime
        {
            get { return this.updateTime.Date; }
        }

        /// <summary>
        /// DispatchType
        /// </summary>
        public string DispatchType
        {
            get { return dispatchType; }
        }

        /// <summary>
        /// IndentCategories
        /// </summary>
        public string IndentCategories
        {
            get { return indentCategories; }
        }

        /// <summary>
        /// IndentCategoriesId
        /// </summary>
        public long IndentCategoriesId
        {
            // Compared against the Model category in IsClosable and NotClosableReasons.
            get { return indentCategoriesId; }
        }

        /// <summary>
        /// IsClosed
        /// </summary>
        public bool IsClosed
        {
            get { return isClosed; }
        }

        /// <summary>
        /// IndentGeneralStatusId
        /// </summary>
        public long IndentGeneralStatusId
        {
            get { return indentGeneralStatusId; }
        }

        /// <summary>
        /// MarginPercent
        /// </summary>
        public decimal MarginPercent
        {
            // Takes the same two inputs as Margin but goes through the percentage helper.
            get { return Library.Helpers.Calculation.GetMarginPercent(SellingPrice, BuyingPrice); }
		}
		
		/// <summary>
        /// MarginEuro
        /// </summary>
        public decimal MarginEuro
        {
            // Plain difference: selling 150 and buying 100 give 50, and a buying price above the
            // selling price gives a negative value.
            get { return SellingPrice - buyingPrice; }
        }

        /// <summary>
        /// AgentId
        /// </summary>
        public long AgentId
        {
            get { return this.agentId; }
        }

        /// <summary>
        /// CreatorId
        /// </summary>
        public long CreatorId
        {
            get { return this.creatorId; }
        }

        /// <summary>
        /// AdministrativUserId
        /// </summary>
        public long? AdministrativUserId
        {
            get { return this.administrativUserId; }
        }
        /// <summary>
        /// Current updated and with recalculation depending on the common type stored internally
        /// </summary>
        public decimal CalculatedSellingPrice
        {
            get { return this.calculatedSellingPrice; }
        }

        #region Legacy values

        /// <summary>
        /// DepositManualUnblocked
        /// </summary>
        public bool DepositManualUnblocked
        {
            // Set only by FetchObject; Locked combines it with DepositBlocked.
            get; private set;
        }

        /// <summary>
        /// DepositBlocked
        /// </summary>
        public bool? DepositBlocked
        {
            // Nullable so that Locked can tell "no value stored" apart from "not blocked".
            get; private set;
        }

        /// <summary>
        /// Locked
        /// </summary>
        public bool? Locked
        {
            get
            {
                bool? result;

                // Truth table: DepositBlocked null gives null; true and not manually unblocked
                // gives true; true and unblocked gives false; false gives false whatever the
                // unblock flag is.
                if (this.DepositBlocked == null)
                    result = null;
                else
                    result = this.DepositBlocked.Value && !this.DepositManualUnblocked;

                return result;
            }
        }

        #endregion

        /// <summary>
        /// PostAdressMail
        /// </summary>
        public string PostAdressMail
        {
            get { return this._postAdressMail; }
        }

        /// <summary>
        /// PostAdressPhone
        /// </summary>
        public string PostAdressPhone
        {
            get { return this._postAdressPhone; }
        }

        /// <summary>
        /// JobReference
        /// </summary>
        public string JobReference
        {
            get { return this._jobReference; }
        }

        /// <summary>
        /// WarningLength
        /// </summary>
        public long WarningLength
        {
            // Holds the character count of the Warning text computed by SQL LEN, not the text
            // itself; a null text yields a null length.
            get; private set;
        }

        /// <summary>
        /// NoticeLenght
        /// </summary>
        public long NoticeLength
        {
            // Same as WarningLength but for the Notice text.
            get; private set;
        }

        /// <summary>
        /// FirstCreatorUserId
        /// </summary>
        public long FirstCreatorUserId
        {
            get; private set;
        }

        /// <summary>
        /// PostAddressCountryId
        /// </summary>
        public int PostAddressCountryId
        {
            get; private set;
        }

        /// <summary>
        /// IndentAdministativeUserId
        /// </summary>
        public long? IndentAdministrativeUserId
        {
            // Read from the indent row itself, unlike AdministrativUserId, which comes from the
            // joined customer.
            get; private set;
        }

        #endregion
        #endregion
        #region Csla public Methods
        /// <summary>
        /// Returns the primary id of the indent
        /// </summary>
        /// <returns>The primary id</returns>
        protected override object GetIdValue()
        {
            // CSLA uses this value as the object's identity, so two items loaded for the same
            // indent are treated as the same object.
            return primaryId;
        }
        #endregion

        #region Data Access
        /// <summary>
        /// Data Portal method
        /// </summary>
        /// <param name="criteria"></param>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            // The connection manager shares an open connection within the transaction scope set by
            // the Transactional attribute, and the using block releases it again.
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // All joins are left outer joins, so an indent with no status, category,
                    // customer, open event or address row still returns a row, with nulls in those
                    // columns. The event join keeps only the current, incomplete event, and the
                    // address join keeps only owner type 15.
                    cmd.CommandText = @"
SELECT     
	    [Indent].[IndentId] as IndentId, 
	    [Indent].[IndentNumberPrefix] + CONVERT(varchar, [Indent].[IndentNumber]) + [Indent].[IndentNumberSuffix] AS IndentNumberFull, 
	    [Indent].[IndentNumberPrefix],
	    [Indent].[IndentNumber],
	    [Indent].[IndentNumberSuffix],
	    [Indent].[DateInsert],     
	    [Indent].[CustomerName] as CustomerName,                        
	    [Indent].[SellingPrice], 
		[Indent].[AgentId],
	    [Indent].[AgentLastName] AS LastName, 
	    [Indent].[AgentFirstName] AS FirstName, 
	    [Indent].[IndentGeneralStatusId] AS IndentGeneralStatusId,
	    [IndentGeneralStatus].[Name] AS [IndentGeneralStatusName],
		CONVERT(VARCHAR, [IndentAssignedCustomEvent].[Name]) as [IndentUserEventName],
	    [Indent].[WishDeliveryDate],
		[Indent].[IsClosed] AS [IsClosed],
		[Indent].[IndentSuccessor] AS [IndentSuccessor],
		[Indent].[CreatorId],
		[Indent].[CreatorFirstName] AS [CreatorFirstName],
		[Indent].[CreatorLastName] AS [CreatorLastName],
		[Indent].[IndentDeliveryPositionStateId] AS [IndentDeliveryPositionStateId],
		[Indent].[IndentOrderPositionStateId] AS [IndentOrderPositionStateId],
		[Indent].[IndentDeliveredPositionStateId] AS [IndentDeliveredPositionStateId],
		[Indent].[IndentCalculatedPositionStateId] AS [IndentCalculatedPositionStateId],
		[Indent].[IndentCategoriesId] AS [IndentCategoriesId],
		[Indent].[CustomerId] AS [CustomerId],
		[IndentAssignedCustomEvent].[ShouldBeCompletedDate] AS [SollEndDatum],
		[Indent].[BuyingPrice],
		[Indent].[CustomerText] AS CustomerText,
		[Indent].[UpdateTime],
		
		[Indent].[DispatchTypeShow] AS DispatchType,
		[IndentCategories].[Show] AS IndentCategories,
		[Customer].[AdministrativUserId],
        [Indent].[CalculatedSellingPrice],
        [Indent].[DepositBlocked],
        [Indent].[DepositManualUnblocked],
		[TenderIndentAddress].[PostAddressPhoneNumberValue],
		[TenderIndentAddress].[PostAddressEMailValue],
		[Indent].[JobReference],
        LEN([Indent].[Warning]) AS WarningLength,
        LEN([Indent].[Notice]) AS NoticeLength,
        [Indent].[FirstCreatorUserId],
        [TenderIndentAddress].[PostAddressCountryId],
        [Indent].[IndentAdministrativeUserId]
    FROM         
	    [Indent]
			LEFT OUTER JOIN [IndentAssignedCustomEvent]
                ON
						[Indent].[IndentId] = [IndentAssignedCustomEvent].[IndentId]
					AND
						[IndentAssignedCustomEvent].[IsCurrent] = 1
					AND
						[IndentAssignedCustomEvent].[IsComplete] = 0
			LEFT OUTER JOIN [IndentGeneralStatus]
				ON
					[Indent].[IndentGeneralStatusId] = [IndentGeneralStatus].[IndentGeneralStatusId]
			LEFT OUTER JOIN [IndentCategories]
				ON
					[IndentCategories].[IndentCategoriesId] = [Indent].[IndentCategoriesId]
			LEFT OUTER JOIN [Customer]
				ON
					[Indent].[CustomerId] = [Customer].[CustomerId]
			LEFT OUTER JOIN [TenderIndentAddress] 
			    ON 
			            [Indent].[IndentId] = [TenderIndentAddress].[OwnerId] 
			        AND 
			            [TenderIndentAddress].[OwnerType] = 15
	WHERE 
		[Indent].[IndentId] = @IndentId";

                    // The parameter name built here has to match the @IndentId placeholder in the
                    // query text, or the query cannot bind the id.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(IndentListViewColumns.IndentId), criteria.PrimaryId);

                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        // No row for the id raises InvalidOperationException("DataNotFound"),
                        // which GetByIndentId unwraps for the caller.
                        if (!dr.Read())
                            throw new InvalidOperationException("DataNotFound");

                        // Only the first row is loaded; if the joins produce several rows for one
                        // indent, the rest are ignored.
                        FetchObject(dr);
                    }
                }
            }
        }

        /// <summary>
        /// This method is used by the data portal to actually load data
        /// into the fields.
        /// </summary>
        /// <param name="dr">Datareader to load values from</param>
        private void FetchObject(SafeDataReader dr)
        {
            // Columns are looked up by the enum member names, so each name has to match an alias
            // or column in every reader passed here, both from DataPortal_Fetch and from the
            // search readers given to GetObject.
            primaryId = dr.GetInt64(IndentListViewColumns.IndentId.ToString());
            indentNumberPrefix = dr.GetString(IndentListViewColumns.IndentNumberPrefix.ToString());
            indentNumberSuffix = dr.GetString(IndentListViewColumns.IndentNumberSuffix.ToString());
            indentNumber = dr.GetInt64(IndentListViewColumns.IndentNumber.ToString());
            customerName = dr.GetString(IndentListViewColumns.CustomerName.ToString());
            sellingPrice = dr.GetDecimal(IndentListViewColumns.SellingPrice.ToString());
            buyingPrice = dr.GetDecimal(IndentListViewColumns.BuyingPrice.ToString());
            wishDeliveryDate = dr.GetPODate(IndentListViewColumns.WishDeliveryDate.ToString());
            // The EmptyIsMin flag is taken from the default field value before it is replaced, so
            // empty dates keep the same interpretation as the default.
            dateInsert = dr.GetSmartDate(IndentListViewColumns.DateInsert.ToString(), dateInsert.EmptyIsMin);
            indentGeneralStatusName = dr.GetString(IndentListViewColumns.IndentGeneralStatusName.ToString());
            indentUserEventName = dr.GetString(IndentListViewColumns.IndentUserEventName.ToString());
            indentDeliveryPositionStateId = dr.GetInt32(IndentListViewColumns.IndentDeliveryPositionStateId.ToString());
            indentOrderPositionStateId = dr.GetInt32(IndentListViewColumns.IndentOrderPositionStateId.ToString());
            indentDeliveredPositionStateId = dr.GetInt32(IndentListViewColumns.IndentDeliveredPositionStateId.ToString());
            indentCalculatedPositionStateId = dr.GetInt32(IndentListViewColumns.IndentCalculatedPositionStateId.ToString());
            customerId = dr.GetInt64(IndentListViewColumns.CustomerId.ToString());
            sollEndDatum = dr.GetPODate(IndentListViewColumns.SollEndDatum.ToString());
            customerText = dr.GetString(IndentListViewColumns.CustomerText.ToString());
            // Unlike DateInsert, no EmptyIsMin flag is passed, so the SmartDate default rule
            // applies here.
            updateTime = dr.GetSmartDate(IndentListViewColumns.UpdateTime.ToString());
            dispatchType = dr.GetString(IndentListViewColumns.DispatchType.ToString());
            // Read as a 32-bit value and widened into the long field.
            indentCategoriesId = dr.GetInt32(IndentListViewColumns.IndentCategoriesId.ToString());
            indentCategories = dr.GetString(IndentListViewColumns.IndentCategories.ToString());
            isClosed = dr.GetBoolean(IndentListViewColumns.IsClosed.ToString());
            indentGeneralStatusId = dr.GetInt64(IndentListViewColumns.IndentGeneralStatusId.ToString());
            agentId = dr.GetInt64(IndentListViewColumns.AgentId.ToString());
            creatorId = dr.GetInt64(IndentListViewColumns.CreatorId.ToString());
            // The nullable cast keeps an absent customer value as null instead of turning it into
            // zero.
            administrativUserId = (long?) dr.GetValue(IndentListViewColumns.AdministrativUserId.ToString());
            calculatedSellingPrice = dr.GetDecimal(IndentListViewColumns.CalculatedSellingPrice.ToString());

            //legacy
            DepositBlocked = (bool?)dr.GetValue("DepositBlocked");
            // The legacy and address columns below are read by literal names, which must match the
            // aliases in the query exactly.
            DepositManualUnblocked = dr.GetBoolean("DepositManualUnblocked");
            // Address values come from the TenderIndentAddress join and are absent when there is
            // no address row for the indent.
            _postAdressMail = dr.GetString("PostAddressEMailValue");
            _postAdressPhone = dr.GetString("PostAddressPhoneNumberValue");
            _jobReference = dr.GetString("JobReference");

            // LEN gives the length of the stored text, so these two values only tell whether a
            // warning or notice exists and how long it is.
            WarningLength = dr.GetInt64("WarningLength");
            NoticeLength = dr.GetInt64("NoticeLength");
            FirstCreatorUserId = dr.GetInt64("FirstCreatorUserId");
            PostAddressCountryId = dr.GetInt32("PostAddressCountryId");
            // Read through GetValue with a nullable cast, like AdministrativUserId, so a missing
            // value stays null.
            IndentAdministrativeUserId = (long?)dr.GetValue("IndentAdministrativeUserId");
        }
        #endregion
        #region Public Static Methods
        /// <summary>
        /// Gets an Indent
        /// </summary>
        /// <param name="indentId">IndentId</param>
        /// <returns>IndentSearchResultItem</returns>
        public static IndentSearchResultItem GetByIndentId(long indentId)
        {
            // Fetch runs DataPortal_Fetch with the criteria and returns the loaded item.
            try
            {
                return Csla.DataPortal.Fetch<IndentSearchResultItem>(new GetByIdCriteria(indentId));
            }
            catch (DataPortalException e)
            {
                // Rethrows the inner business exception, so callers see errors such as
                // InvalidOperationException("DataNotFound") directly rather than wrapped in
                // DataPortalException.
                throw e.BusinessException;
            }
        }
        #endregion
        #region Internal Static Methods
        /// <summary>
        /// Internal Factory Method
        /// </summary>
        /// <param name="rd">IDataReader from the internal search method</param>
        /// <returns>SearchResultItem</returns>
        internal static IndentSearchResultItem GetObject(SafeDataReader rd)
        {
            // Uses the private constructor and loads the reader's current row without the data
            // portal; the caller must already have positioned the reader with Read.
            IndentSearchResultItem sri = new IndentSearchResultItem();
            // IndentSearchResultList.CreateFromSearch calls this once per row while iterating its
            // reader, so each item takes the values of the row current at that moment.
            sri.FetchObject(rd);
            return sri;
        }

        #endregion

    }
}
