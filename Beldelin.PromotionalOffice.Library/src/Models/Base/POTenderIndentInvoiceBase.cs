using System;
using System.Collections.Generic;
using System.ComponentModel;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
	/// <summary>
	/// This is the generic base for sales documents. T must be the derived type itself, so the CSLA
	/// property registration and the rules bind to the concrete class.
	/// </summary>
	[Serializable]
	public abstract class POTenderIndentInvoiceBase<T> : POBusinessObjectBase<T>
		where T : POTenderIndentInvoiceBase<T>
	{
		/// <summary>
		/// Timestamp of document
		/// </summary>
		protected byte[] timestamp;

		#region properties

		#region from document object

		///<summary>
		/// Gets or sets t a x  id.
		///</summary>
		///<value>The t a x  id.</value>
		public string CustomerTaxId
		{
			get { return GetProperty(CustomerTaxIdProperty); }
			set { SetProperty(CustomerTaxIdProperty, value); }
		}

		///<summary>
		/// Gets or sets creator id.
		///</summary>
		///<value>The creator id.</value>
		public long CreatorId
		{
			get { return GetProperty(CreatorIdProperty); }
			set { SetProperty(CreatorIdProperty, value); }
		}

		private static readonly PropertyInfo<string> CustomerTaxIdProperty = RegisterProperty<string>(p => p.CustomerTaxId);
		private static readonly PropertyInfo<long> CreatorIdProperty = RegisterProperty<long>(p => p.CreatorId);
		private static readonly PropertyInfo<string> CreatorFirstNameProperty = RegisterProperty<string>(p => p.CreatorFirstName);
		private static readonly PropertyInfo<string> CreatorLastNameProperty = RegisterProperty<string>(p => p.CreatorLastName);
		private static readonly PropertyInfo<long> AgentIdProperty = RegisterProperty<long>(p => p.AgentId);
		private static readonly PropertyInfo<string> AgentFirstNameProperty = RegisterProperty<string>(p => p.AgentFirstName);
		private static readonly PropertyInfo<string> AgentLastNameProperty = RegisterProperty<string>(p => p.AgentLastName);
		private static readonly PropertyInfo<decimal> BuyingPriceProperty = RegisterProperty<decimal>(p => p.BuyingPrice);
		private static readonly PropertyInfo<bool> IsClosedProperty = RegisterProperty<bool>(p => p.IsClosed);
		private static readonly PropertyInfo<string> HeaderTextProperty = RegisterProperty<string>(p => p.HeaderText);
		private static readonly PropertyInfo<string> FooterTextProperty = RegisterProperty<string>(p => p.FooterText);
		private static readonly PropertyInfo<string> OwnTextProperty = RegisterProperty<string>(p => p.OwnText);
		private static readonly PropertyInfo<string> CustomerTextProperty = RegisterProperty<string>(p => p.CustomerText);
		private static readonly PropertyInfo<SmartDate> UpdateTimeSmartDateProperty = RegisterProperty<SmartDate>(c => c.UpdateTimeSmartDate);
		private static readonly PropertyInfo<PODate> WishDeliveryDateSmartDateProperty = RegisterProperty<PODate>(c => c.WishDeliveryDateSmartDate);

		#endregion

		#region from DocumentCustomer class (base class for every document)

		/// <summary>
		/// CustomerId, DispatchTypeId and SellingPrice are protected so derived documents can
		/// attach rules or load values directly.
		/// </summary>
		protected static readonly PropertyInfo<long> CustomerIdProperty = RegisterProperty<long>(p => p.CustomerId);
		private static readonly PropertyInfo<long> DebitorNumberProperty = RegisterProperty<long>(p => p.DebitorNumber);
		private static readonly PropertyInfo<string> CustomerNameProperty = RegisterProperty<string>(p => p.CustomerName);
		private static readonly PropertyInfo<string> CustomerNameAffexProperty = RegisterProperty<string>(p => p.CustomerNameAffex);
		private static readonly PropertyInfo<decimal> CustomerCreditTotalProperty = RegisterProperty<decimal>(p => p.CustomerCreditTotal);
		private static readonly PropertyInfo<string> CustomerNoticeProperty = RegisterProperty<string>(p => p.CustomerNotice);
		/// <summary>
		/// The misspelled field name is only used internally. The registered name comes from the
		/// lambda, so it is CustomerWarning.
		/// </summary>
		private static readonly PropertyInfo<string> CustomerWarningnProperty = RegisterProperty<string>(p => p.CustomerWarning);
		private static readonly PropertyInfo<long?> DeliveryTermIdProperty = RegisterProperty<long?>(p => p.DeliveryTermId);
		private static readonly PropertyInfo<string> DeliveryTermShowProperty = RegisterProperty<string>(p => p.DeliveryTermShow);
		private static readonly PropertyInfo<string> DeliveryTermDescriptionProperty = RegisterProperty<string>(p => p.DeliveryTermDescription);
		protected static readonly PropertyInfo<long?> DispatchTypeIdProperty = RegisterProperty<long?>(p => p.DispatchTypeId);
		private static readonly PropertyInfo<string> DispatchTypeShowProperty = RegisterProperty<string>(p => p.DispatchTypeShow);
		private static readonly PropertyInfo<string> DispatchTypeDescriptionProperty = RegisterProperty<string>(p => p.DispatchTypeDescription);
		private static readonly PropertyInfo<long> PhoneContactDetailIdProperty = RegisterProperty<long>(p => p.PhoneContactDetailId);
		private static readonly PropertyInfo<string> PhoneValueProperty = RegisterProperty<string>(p => p.PhoneValue);
		private static readonly PropertyInfo<long> FaxContactDetailIdProperty = RegisterProperty<long>(p => p.FaxContactDetailId);
		private static readonly PropertyInfo<string> FaxValueProperty = RegisterProperty<string>(p => p.FaxValue);
		private static readonly PropertyInfo<long> MobilContactDetailIdProperty = RegisterProperty<long>(p => p.MobilContactDetailId);
		private static readonly PropertyInfo<string> MobilValueProperty = RegisterProperty<string>(p => p.MobilValue);
		private static readonly PropertyInfo<long> SkypeContactDetailIdProperty = RegisterProperty<long>(p => p.SkypeContactDetailId);
		private static readonly PropertyInfo<string> SkypeValueProperty = RegisterProperty<string>(p => p.SkypeValue);
		private static readonly PropertyInfo<long> EMailContactDetailIdProperty = RegisterProperty<long>(p => p.EMailContactDetailId);
		private static readonly PropertyInfo<string> EMailValueProperty = RegisterProperty<string>(p => p.EMailValue);
		private static readonly PropertyInfo<long> HomePageContactDetailIdProperty = RegisterProperty<long>(p => p.HomePageContactDetailId);
		private static readonly PropertyInfo<string> HomePageValueProperty = RegisterProperty<string>(p => p.HomePageValue);
		/// <summary>
		/// These are registered by name, because the property names ending in Id do not match the
		/// field names. The string has to match the property name exactly.
		/// </summary>
		private static PropertyInfo<Language> CustomerLanguageProperty = RegisterProperty<Language>(new PropertyInfo<Language>("CustomerLanguageId"));
		private static PropertyInfo<Language> AgentLanguageProperty = RegisterProperty<Language>(new PropertyInfo<Language>("AgentLanguageId"));

		#endregion

		#region from TenderOfferContent

		protected static readonly PropertyInfo<decimal> SellingPriceProperty = RegisterProperty<decimal>(p => p.SellingPrice);
		private static readonly PropertyInfo<string> WarningProperty = RegisterProperty<string>(p => p.Warning);
		private static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);
		private static readonly PropertyInfo<long> CustomerCurrencyIdProperty = RegisterProperty<long>(p => p.CustomerCurrencyId);
		private static readonly PropertyInfo<decimal> CustomerCurrencyFactorProperty = RegisterProperty<decimal>(p => p.CustomerCurrencyFactor);
		protected static readonly PropertyInfo<BindingList<ChangedDataItem>> MyChangedDataListCustomerProperty = RegisterProperty<BindingList<ChangedDataItem>>(p => p.MyChangedDataListCustomer);

		#endregion

		#region from TenderOfferContent

		/// <summary>
		/// Gets or sets number range id .
		/// </summary>
		/// <value>The number range id .</value>
		protected static readonly PropertyInfo<Guid> NumberRangeIdProperty = RegisterProperty<Guid>(p => p.NumberRangeId);

		#endregion

		#region From TenderOfferHeader

		private static readonly PropertyInfo<string> BankAccountOwnerProperty = RegisterProperty<string>(p => p.BankAccountOwner);
		private static readonly PropertyInfo<string> BankAccountIBANProperty = RegisterProperty<string>(p => p.BankAccountIBAN);
		private static readonly PropertyInfo<string> BankAccountBICProperty = RegisterProperty<string>(p => p.BankAccountBIC);

		#endregion

		#endregion

		#region Delegates

		#region from document object
		///<summary>
		/// Gets or sets name of the creator first.
		///</summary>
		///<value>The first name of the creator.</value>
		public string CreatorFirstName
		{
			get { return GetProperty(CreatorFirstNameProperty); }
			set { SetProperty(CreatorFirstNameProperty, value); }
		}

		///<summary>
		/// Gets or sets name of the creator last.
		///</summary>
		///<value>The last name of the creator.</value>
		public string CreatorLastName
		{
			get { return GetProperty(CreatorLastNameProperty); }
			set { SetProperty(CreatorLastNameProperty, value); }
		}

		///<summary>
		/// Gets sales agent id.
		///</summary>
		///<value>Sales agent id.</value>
		public long AgentId
		{
			get { return GetProperty(AgentIdProperty); }
			set { SetProperty(AgentIdProperty, value); }
		}

		///<summary>
		/// Gets or sets first name of the sales agent.
		///</summary>
		///<value>First name of the sales agent.</value>
		public string AgentFirstName
		{
			get { return GetProperty(AgentFirstNameProperty); }
			// Agent names can only be set from derived types or via CopyContent, so public callers
			// can set AgentId without the matching name.
			protected set { SetProperty(AgentFirstNameProperty, value); }
		}

		///<summary>
		/// Sets last name of the sales agent.
		///</summary>
		///<value>Last name of the sales agent.</value>
		public string AgentLastName
		{
			get { return GetProperty(AgentLastNameProperty); }
			protected set { SetProperty(AgentLastNameProperty, value); }
		}

		/// <summary>
		/// Get the total buying price of the document
		/// </summary>
		public decimal BuyingPrice
		{
			get { return GetProperty(BuyingPriceProperty); }
			set { SetProperty(BuyingPriceProperty, value); }
		}

		/// <summary>
		/// Get and set if the document is closed by calculation.
		/// </summary>
		public bool IsClosed
		{
			get { return GetProperty(IsClosedProperty); }
			set { SetProperty(IsClosedProperty, value); }
		}

		/// <summary>
		/// Get or set the header text.
		/// </summary>
		public string HeaderText
		{
			get { return GetProperty(HeaderTextProperty); }
			set { SetProperty(HeaderTextProperty, value); }
		}

		/// <summary>
		/// Gets or sets the footer text.
		/// </summary>
		/// <value>The footer text.</value>
		public string FooterText
		{
			get { return GetProperty(FooterTextProperty); }
			set { SetProperty(FooterTextProperty, value); }
		}

		/// <summary>
		/// Gets the own text.
		/// </summary>
		/// <value>The own text.</value>
		public string OwnText
		{
			get { return GetProperty(OwnTextProperty); }
			set { SetProperty(OwnTextProperty, value); }
		}

		/// <summary>
		/// Gets or sets the customer text
		/// </summary>
		public string CustomerText
		{
			get { return GetProperty(CustomerTextProperty); }
			set { SetProperty(CustomerTextProperty, value); }
		}

		/// <summary>
		/// Gets the update time.
		/// </summary>
		public DateTime UpdateTime
		{
			// This reads .Date from the SmartDate, so an empty SmartDate gives its empty value
			// rather than null.
			get { return UpdateTimeSmartDate.Date; }
		}

		/// <summary>
		/// Gets or sets the update time smart date.
		/// </summary>
		public SmartDate UpdateTimeSmartDate
		{
			get { return GetProperty(UpdateTimeSmartDateProperty); }
			set { SetProperty(UpdateTimeSmartDateProperty, value); }
		}

		///<summary>
		/// Gets the date insert.
		///</summary>
		///<value>The date insert.</value>
		public DateTime DateInsert
		{
			get { return DateInsertSmartDate.Date; }
			set { DateInsertSmartDate = new SmartDate(value); }
		}

		///<summary>
		/// Gets date insert as string value.
		///</summary>
		///<value>Date insert as string value.</value>
		public string DateInsertString
		{
			// The text form uses SmartDate formatting and can be empty when no date is set.
			get { return DateInsertSmartDate.Text; }
		}

		/// <summary>
		/// Gets or sets the wish delivery date smart date.
		/// </summary>
		/// <value>
		/// The wish delivery date smart date.
		/// </value>
		public PODate WishDeliveryDateSmartDate
		{
			get { return GetProperty(WishDeliveryDateSmartDateProperty); }
			set { SetProperty(WishDeliveryDateSmartDateProperty, value); }
		}

		/// <summary>
		/// Gets the wish delivery date.
		/// </summary>
		/// <value>The wish delivery date.</value>
		public DateTime? WishDeliveryDate
		{
			// The conversion from PODate to DateTime? is implicit, so whatever that conversion
			// yields when no date is set is passed through here.
			get { return WishDeliveryDateSmartDate; }
		}

		/// <summary>
		/// Gets the timestamp of the document.
		/// </summary>
		public byte[] Timestamp
		{
			// This returns the same array instance, not a copy, so callers can modify its content.
			get { return timestamp; }
		}

		#endregion

		#region from DocumentCustomer class (base class for every document)

		/// <summary>
		/// Id of the customer
		/// </summary>
		public long CustomerId
		{
			get { return GetProperty(CustomerIdProperty); }
			set { SetProperty(CustomerIdProperty, value); }
		}

		/// <summary>
		/// Number of the debitor in Affex
		/// </summary>
		public long DebitorNumber
		{
			get { return GetProperty(DebitorNumberProperty); }
			set { SetProperty(DebitorNumberProperty, value); }
		}

		/// <summary>
		/// Get and set customer name
		/// </summary>
		public string CustomerName
		{
			get { return GetProperty(CustomerNameProperty); }
			set { SetProperty(CustomerNameProperty, value); }
		}

		/// <summary>
		/// Name of the customer in Affex
		/// </summary>
		public string CustomerNameAffex
		{
			get { return GetProperty(CustomerNameAffexProperty); }
			set { SetProperty(CustomerNameAffexProperty, value); }
		}

		/// <summary>
		/// Customer total credit in company currency
		/// </summary>
		public decimal CustomerCreditTotal
		{
			get { return GetProperty(CustomerCreditTotalProperty); }
			set { SetProperty(CustomerCreditTotalProperty, value); }
		}

		/// <summary>
		/// Customer notice or notification
		/// </summary>
		public string CustomerNotice
		{
			get { return GetProperty(CustomerNoticeProperty); }
			set { SetProperty(CustomerNoticeProperty, value); }
		}

		/// <summary>
		/// Customer warning
		/// </summary>
		public string CustomerWarning
		{
			get { return GetProperty(CustomerWarningnProperty); }
			set { SetProperty(CustomerWarningnProperty, value); }
		}

		/// <summary>
		/// Get or set delivery term id
		/// </summary>
		public long? DeliveryTermId
		{
			get { return GetProperty(DeliveryTermIdProperty); }
			set { SetProperty(DeliveryTermIdProperty, value); }
		}

		/// <summary>
		/// Delivery term description shown
		/// </summary>
		public string DeliveryTermShow
		{
			get { return GetProperty(DeliveryTermShowProperty); }
			set { SetProperty(DeliveryTermShowProperty, value); }
		}

		/// <summary>
		/// Delivery term description
		/// </summary>
		public string DeliveryTermDescription
		{
			get { return GetProperty(DeliveryTermDescriptionProperty); }
			set { SetProperty(DeliveryTermDescriptionProperty, value); }
		}

		/// <summary>
		/// dispatch type id
		/// </summary>
		public long? DispatchTypeId
		{
			get { return GetProperty(DispatchTypeIdProperty); }
			set { SetProperty(DispatchTypeIdProperty, value); }
		}

		/// <summary>
		/// Dispatch type shown
		/// </summary>
		public string DispatchTypeShow
		{
			get { return GetProperty(DispatchTypeShowProperty); }
			set { SetProperty(DispatchTypeShowProperty, value); }
		}

		/// <summary>
		/// Dispatch type description
		/// </summary>
		public string DispatchTypeDescription
		{
			get { return GetProperty(DispatchTypeDescriptionProperty); }
			set { SetProperty(DispatchTypeDescriptionProperty, value); }
		}

		/// <summary>
		/// Id of the phone contact detail
		/// </summary>
		public long PhoneContactDetailId
		{
			get { return GetProperty(PhoneContactDetailIdProperty); }
			set { SetProperty(PhoneContactDetailIdProperty, value); }
		}

		/// <summary>
		/// Phone contact detail content
		/// </summary>
		public string PhoneValue
		{
			get { return GetProperty(PhoneValueProperty); }
			set { SetProperty(PhoneValueProperty, value); }
		}

		/// <summary>
		/// Id of Fax contact detail
		/// </summary>
		public long FaxContactDetailId
		{
			get { return GetProperty(FaxContactDetailIdProperty); }
			set { SetProperty(FaxContactDetailIdProperty, value); }
		}

		/// <summary>
		/// Fax contact value
		/// </summary>
		public string FaxValue
		{
			get { return GetProperty(FaxValueProperty); }
			set { SetProperty(FaxValueProperty, value); }
		}

		/// <summary>
		/// Contact Detail id for mobil
		/// </summary>
		public long MobilContactDetailId
		{
			get { return GetProperty(MobilContactDetailIdProperty); }
			set { SetProperty(MobilContactDetailIdProperty, value); }
		}

		/// <summary>
		/// Mobil contact detail value
		/// </summary>
		public string MobilValue
		{
			get { return GetProperty(MobilValueProperty); }
			set { SetProperty(MobilValueProperty, value); }
		}

		/// <summary>
		/// Contact Detail id for skype
		/// </summary>
		public long SkypeContactDetailId
		{
			get { return GetProperty(SkypeContactDetailIdProperty); }
			set { SetProperty(SkypeContactDetailIdProperty, value); }
		}

		/// <summary>
		/// Skype contact detail value
		/// </summary>
		public string SkypeValue
		{
			get { return GetProperty(SkypeValueProperty); }
			set { SetProperty(SkypeValueProperty, value); }
		}

		/// <summary>
		/// Contact Detail id for email
		/// </summary>
		public long EMailContactDetailId
		{
			get { return GetProperty(EMailContactDetailIdProperty); }
			set { SetProperty(EMailContactDetailIdProperty, value); }
		}

		/// <summary>
		/// email content
		/// </summary>
		public string EMailValue
		{
			get { return GetProperty(EMailValueProperty); }
			set { SetProperty(EMailValueProperty, value); }
		}

		/// <summary>
		/// Contact Detail id for homepage
		/// </summary>
		public long HomePageContactDetailId
		{
			get { return GetProperty(HomePageContactDetailIdProperty); }
			set { SetProperty(HomePageContactDetailIdProperty, value); }
		}

		/// <summary>
		/// Homepage url content
		/// </summary>
		public string HomePageValue
		{
			get { return GetProperty(HomePageValueProperty); }
			set { SetProperty(HomePageValueProperty, value); }
		}

		/// <summary>
		/// Language ID of the customer
		/// </summary>
		public Language CustomerLanguageId
		{
			get { return GetProperty(CustomerLanguageProperty); }
			set { SetProperty(CustomerLanguageProperty, value); }
		}

		/// <summary>
		/// Language ID of the sales agent
		/// </summary>
		public Language AgentLanguageId
		{
			get { return GetProperty(AgentLanguageProperty); }
			set { SetProperty(AgentLanguageProperty, value); }
		}
		#endregion

		#region from TenderOfferContent

		/// <summary>
		/// Gets or sets the selling price.
		/// </summary>
		public decimal SellingPrice
		{
			get { return GetProperty(SellingPriceProperty); }
			set { SetProperty(SellingPriceProperty, value); }
		}

		/// <summary>
		/// Gets or sets the warning.
		/// </summary>
		public string Warning
		{
			get { return GetProperty(WarningProperty); }
			set { SetProperty(WarningProperty, value); }
		}

		/// <summary>
		/// Gets or sets the notice.
		/// </summary>
		public string Notice
		{
			get { return GetProperty(NoticeProperty); }
			set { SetProperty(NoticeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the customer currency id.
		/// </summary>
		/// <value>The customer currency id.</value>
		public long CustomerCurrencyId
		{
			get { return GetProperty(CustomerCurrencyIdProperty); }
			set { SetProperty(CustomerCurrencyIdProperty, value); }
		}

		/// <summary>
		/// Gets or sets the customer currency factor.
		/// </summary>
		/// <value>The customer currency factor.</value>
		public decimal CustomerCurrencyFactor
		{
			get { return GetProperty(CustomerCurrencyFactorProperty); }
			set { SetProperty(CustomerCurrencyFactorProperty, value); }
		}

		/// <summary>
		/// Get the amount of the selling price converted to customer currency
		/// </summary>
		public decimal SellingPriceInCustomerCurrency
		{
			// The customer currency amount is rounded to 2 decimals, with midpoint values rounded
			// away from zero. Example: 10.005 becomes 10.01 and -10.005 becomes -10.01. A factor
			// of 0 gives 0.
			get { return Math.Round(SellingPrice*CustomerCurrencyFactor, 2, MidpointRounding.AwayFromZero); }
		}

		/// <summary>
		/// Gets the change data list for customer changes
		/// </summary>
		public BindingList<ChangedDataItem> MyChangedDataListCustomer
		{
			get
			{
				// The list is created lazily and loaded with LoadProperty, so first access does
				// not mark the object dirty or run rules. Repeated calls return the same list.
				if (!FieldManager.FieldExists(MyChangedDataListCustomerProperty))
					LoadProperty(MyChangedDataListCustomerProperty, new BindingList<ChangedDataItem>());
				return GetProperty(MyChangedDataListCustomerProperty);
			}
		}

		#endregion

		#region from TenderOfferContent

		/// <summary>
		/// Gets or sets number range id .
		/// </summary>
		/// <value>The number range id .</value>
		public Guid NumberRangeId
		{
			get { return GetProperty(NumberRangeIdProperty); }
			set { SetProperty(NumberRangeIdProperty, value); }
		}

		#endregion

		#region from TenderOfferHeader

		/// <summary>
		/// Gets or sets the bank account owner.
		/// </summary>
		/// <value>The bank account owner.</value>
		public string BankAccountOwner
		{
			get { return GetProperty(BankAccountOwnerProperty); }
			set { SetProperty(BankAccountOwnerProperty, value); }
		}

		/// <summary>
		/// Gets or sets the bank account iban.
		/// </summary>
		/// <value>The bank account iban.</value>
		public string BankAccountIBAN
		{
			get { return GetProperty(BankAccountIBANProperty); }
			set { SetProperty(BankAccountIBANProperty, value); }
		}

		/// <summary>
		/// Gets or sets the bank account bic.
		/// </summary>
		/// <value>The bank account bic.</value>
		public string BankAccountBIC
		{
			get { return GetProperty(BankAccountBICProperty); }
			set { SetProperty(BankAccountBICProperty, value); }
		}

		#endregion

		#endregion

		#region from document object

		/// <summary>
		/// Gets the full first  and last name of the sales agent.
		/// </summary>
		public string AgentName
		{
			get
			{
				// When either name part is null, String.Format uses an empty string for it. This
				// leaves a leading or trailing space, and an unset agent gives a single " ".
				return String.Format("{0} {1}", AgentFirstName, AgentLastName);
			}
		}

		#endregion

		#region from TenderOfferPosition

		/// <summary>
		/// Stores the name of the backup storage location.
		/// When you copy one offer to another the name could be overriden by the new StorageLocationId value.
		/// In case the stock feature is not licensed we don't know the name at this time.
		/// In this case we get the name from the original parameter list and store it for later use.
		/// Store the name of the storage location
		/// </summary>
		protected string storageLocationNameBackup = string.Empty;

		#endregion

		#region abstract Methods

		public abstract SmartDate DateInsertSmartDate { get; set; }
		public abstract int StorageLocationId { get; set; }
		internal abstract void MarkAsNew();

		#endregion

		#region ctor
		/// <summary>
		/// The parameterless constructor is private, so derived types must choose between the child
		/// and data-reader constructors.
		/// </summary>
		private POTenderIndentInvoiceBase()
			: base(false)
		{
			FillDefaultData();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		protected POTenderIndentInvoiceBase(bool asChild)
			: base(asChild)
		{
			FillDefaultData();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		protected POTenderIndentInvoiceBase(Csla.Data.SafeDataReader dr, bool asChild)
			: base(dr, asChild)
		{
			FillDefaultData();
		}

		/// <summary>
		/// Fills the default data.
		/// </summary>
		private void FillDefaultData()
		{
			// The creator is always the current principal, even when the object is built from a
			// data reader. This means the creator fields get default values here, and any later
			// load must overwrite them. There is no null check on User.
			var user = PromotionalOfficePrincipalBase.User;
			CreatorId = user.Id;
			CreatorFirstName = user.FirstName;
			CreatorLastName = user.LastName;
			// Dates default to today with the time set to midnight. These defaults apply to every
			// constructor path.
			DateInsertSmartDate = new SmartDate(DateTime.Today);
			UpdateTimeSmartDate = new SmartDate(DateTime.Today);
			WishDeliveryDateSmartDate = new PODate(DateTime.Today);
			// StorageLocationId is abstract and is set here during base construction, before the
			// derived constructor has run. Its implementation must not depend on derived fields.
			StorageLocationId = 1;
		}

		#endregion

		#region Methods

		#region from document object

		/// <summary>
		/// Copies the content.
		/// </summary>
		/// <typeparam name="TX">The type of the t x.</typeparam>
		/// <param name="source">The source.</param>
		/// <param name="target">The target.</param>
		public void CopyContent<TX>(POTenderIndentInvoiceBase<TX> source, POTenderIndentInvoiceBase<T> target)
			where TX : POTenderIndentInvoiceBase<TX>
		{
			// Property checks are bypassed so the copy can write every value, including those with
			// protected setters. This applies to the target only.
			using (target.BypassPropertyChecks)
			{
				target.Notice = source.Notice;
				target.Warning = source.Warning;      

				target.BuyingPrice = source.BuyingPrice;
				target.SellingPrice = source.SellingPrice;

				target.HeaderText = source.HeaderText;
				target.FooterText = source.FooterText;   
				target.CustomerText = source.CustomerText;   
				target.OwnText = source.OwnText;
				// PODate is assigned as it is. Whether the target shares the instance depends on
				// whether PODate is a struct, and that type is not declared here.
				target.WishDeliveryDateSmartDate = source.WishDeliveryDateSmartDate;
				// The storage location id can change the derived location name, so the name backup
				// is copied right after it. This keeps the source's name for later use.
				target.StorageLocationId = source.StorageLocationId;
				target.storageLocationNameBackup = source.storageLocationNameBackup;
				
				// document customer
				target.CustomerId = source.CustomerId;
				target.DebitorNumber = source.DebitorNumber;
				target.CustomerName = source.CustomerName;
				target.CustomerNameAffex = source.CustomerNameAffex;
				target.CustomerCreditTotal = source.CustomerCreditTotal;
				target.CustomerNotice = source.CustomerNotice;
				target.CustomerWarning = source.CustomerWarning;

				// TenderOfferContent
				target.CustomerCurrencyId = source.CustomerCurrencyId;
				target.CustomerCurrencyFactor = source.CustomerCurrencyFactor;

				target.DeliveryTermId = source.DeliveryTermId;
				target.DeliveryTermShow = source.DeliveryTermShow;
				target.DeliveryTermDescription = source.DeliveryTermDescription;

				target.PhoneContactDetailId = source.PhoneContactDetailId;
				target.PhoneValue = source.PhoneValue;
				target.FaxContactDetailId = source.FaxContactDetailId;
				target.FaxValue = source.FaxValue;
				target.MobilContactDetailId = source.MobilContactDetailId;
				target.MobilValue = source.MobilValue;
				target.SkypeContactDetailId = source.SkypeContactDetailId;
				target.SkypeValue = source.SkypeValue;
				target.EMailContactDetailId = source.EMailContactDetailId;
				target.EMailValue = source.EMailValue;
				target.HomePageContactDetailId = source.HomePageContactDetailId;
				target.HomePageValue = source.HomePageValue;
				target.CustomerLanguageId = source.CustomerLanguageId;
				target.AgentLanguageId = source.AgentLanguageId;

				target.DispatchTypeId = source.DispatchTypeId;
				target.DispatchTypeShow = source.DispatchTypeShow;
				target.DispatchTypeDescription = source.DispatchTypeDescription;

				target.AgentFirstName = source.AgentFirstName;
				target.AgentId = source.AgentId;
				target.AgentLastName = source.AgentLastName;

				target.CustomerTaxId = source.CustomerTaxId;

				target.NumberRangeId = source.NumberRangeId;

				target.BankAccountOwner = source.BankAccountOwner;
				target.BankAccountIBAN = source.BankAccountIBAN;
				target.BankAccountBIC = source.BankAccountBIC;
			}
			// The base copy runs after the bypass block has closed, so any state it sets up is not
			// covered by the bypass here.
			base.CopyContent(source, target);
		}
		#endregion

		#region from TenderOfferPosition

		/// <summary>
		/// Recrusive helper method for getting root id.
		/// </summary>
		/// <param name="helperlist">The helperlist.</param>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		internal static long? GetRootId(Dictionary<long, long?> helperlist, long id)
		{
			// This is a linear scan over the dictionary, so each step of the walk costs O(n).
			foreach (var item in helperlist)
			{
				if (item.Key == id)
				{
					// An entry whose value is null or points back to its own key is a root, and
					// the id passed in is returned. Otherwise the search continues from the
					// parent. Example: with {3→2, 2→null}, GetRootId(3) returns 2. A chain that
					// loops through two or more entries recurses without end. An id that is not a
					// key, including a parent id missing from the list, returns null.
					return item.Value == null || item.Key == (long)item.Value ? id : GetRootId(helperlist, (long)item.Value);
				}
			}
			return null;
		}
		#endregion

		#region changelist
		/// <summary>
		/// The result always starts with the three fixed lines "CustomerChanged", an empty line and
		/// "Changes", followed by one line per changed item. With no changes, only those three
		/// lines are returned. Reading the property can create the empty list.
		/// </summary>
		public List<String> GetMyChangedDataListCustomerQuestionLines()
		{
			var list = new List<string>();
			list.Add("CustomerChanged");
			list.Add(string.Empty);
			list.Add("Changes");
			foreach (var item in MyChangedDataListCustomer)
			{
				list.Add(item.ChangedName);
			}

			return list;
		}
		#endregion

		protected override void AddCustomRules()
		{
			base.AddCustomRules();
			// Length rules run at priority 0 and the format rules at priority 1. In CSLA,
			// higher-priority rules only run when no lower-priority rule has broken, so an
			// overlong value reports only the length error.
			BusinessRules.AddRule(new Library.BusinessRules.CommonRule.POMaxLength(BankAccountOwnerProperty, 255) { Priority = 0 });
			BusinessRules.AddRule(new Library.BusinessRules.CommonRule.POMaxLength(BankAccountIBANProperty, 34) { Priority = 0 });
			// The IBAN must be two letters, two digits, then up to 30 letters or digits, so 4 to
			// 34 characters in all, matching the length limit above. The outer group is optional,
			// so an empty value passes. With \z instead of $, a trailing newline is rejected.
			// Example: "DE12" followed by 18 digits gives 22 characters and passes, while "1234"
			// fails because it starts with digits.
			BusinessRules.AddRule(new Library.BusinessRules.CommonRule.PORegExMatch(BankAccountIBANProperty, @"^([a-zA-Z]{2}[0-9]{2}[a-zA-Z0-9]{0,30}){0,1}\z") { Priority = 1 });
			BusinessRules.AddRule(new Library.BusinessRules.CommonRule.POMaxLength(BankAccountBICProperty, 11) { Priority = 0 });
			// The BIC must be six letters followed by either 2 or 5 letters or digits, so only
			// lengths 8 and 11 pass. A 9- or 10-character value fails even though it is within the
			// length limit. An empty value passes because the group is optional.
			BusinessRules.AddRule(new Library.BusinessRules.CommonRule.PORegExMatch(BankAccountBICProperty, @"^([a-zA-Z]{6}([a-zA-Z0-9]{2}|[a-zA-Z0-9]{5})){0,1}\z") { Priority = 1 });
		}
		#endregion
	}
}
