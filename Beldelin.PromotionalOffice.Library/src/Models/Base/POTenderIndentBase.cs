/*
 * Abstract CSLA base for tender and indent business objects. It adds selling-price settings,
 * notices, a lazily created address child and a list of temporary articles to convert on save to
 * the shared tender/indent/invoice base. Copying a customer in through SetCustomer fills the
 * customer, agent, term, contact and bank fields. Later edits flow through OnPropertyChanged and
 * OnChildChanged, which refresh display texts, flag the object as new and, for tax-relevant
 * inputs, call the subclass's abstract tax and price recalculations. UseMwst decides whether sales
 * tax applies from the storage location country, the dispatch country and the invoice VAT id,
 * caching the lookups in plain fields.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Base
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using Csla;
	using Csla.Serialization;
	using DataLayer = Beldelin.PromotionalOffice.DataLayer;
	using Helpers = Beldelin.PromotionalOffice.Library.Helpers;
	using Translation = Beldelin.PromotionalOffice.Library.Translation;
    using Beldelin.PromotionalOffice.Library.Models.Common;
    using NHibernate.SqlCommand;


	[Serializable]
    public abstract class POTenderIndentBase<T> : POTenderIndentInvoiceBase<T> where T:POTenderIndentBase<T>
	{
        /// <summary>
        /// Writing to this static field in every constructor forces the runtime to run the class's
        /// static initializers, so all RegisterProperty calls below have completed before the
        /// instance touches its properties.
        /// </summary>
        private static int _forceInit;

        private static readonly PropertyInfo<decimal?> SetSellingPriceValueProperty = RegisterProperty<decimal?>(p => p.SetSellingPriceValue); 

        public decimal? SetSellingPriceValue
        {
            get { return GetProperty(SetSellingPriceValueProperty); }
            set { SetProperty(SetSellingPriceValueProperty, value); }
        }

        private static readonly PropertyInfo<SetPriceTypeEnum?> SetSellingPriceTypeProperty = RegisterProperty<SetPriceTypeEnum?>(p => p.SetSellingPriceType);

        public SetPriceTypeEnum? SetSellingPriceType
        {
            get { return GetProperty(SetSellingPriceTypeProperty); }
            set { SetProperty(SetSellingPriceTypeProperty, value); }
        }

        private static readonly PropertyInfo<bool> SaleTaxFreeProperty = RegisterProperty<bool>(p => p.SaleTaxFree);
        public bool SaleTaxFree
        {
            get { return GetProperty(SaleTaxFreeProperty); }
            set { SetProperty(SaleTaxFreeProperty, value); }
        }

        private static readonly PropertyInfo<string> JobReferenceProperty = RegisterProperty<string>(p => p.JobReference);
        public string JobReference
        {
            get { return GetProperty(JobReferenceProperty); }
            set { SetProperty(JobReferenceProperty, value); }
        }

        private static readonly PropertyInfo<string> DeliveryNoticeProperty = RegisterProperty<string>(p => p.DeliveryNotice);
        public string DeliveryNotice
        {
            get { return GetProperty(DeliveryNoticeProperty); }
            set { SetProperty(DeliveryNoticeProperty, value); }
        }

        private static readonly PropertyInfo<string> ContactNoticeProperty = RegisterProperty<string>(p => p.ContactNotice);
        public string ContactNotice
        {
            get { return GetProperty(ContactNoticeProperty); }
            set { SetProperty(ContactNoticeProperty, value); }
        }

        /// <summary>
        /// Caches for UseMwst: the storage location country, the StorageLocationId it was read for,
        /// and the last CountryList.CalculateMwst result with the two country ids it was computed
        /// from. They are ordinary fields, not registered properties, so updating them neither
        /// marks the object dirty nor raises change notifications.
        /// </summary>
        private int storageLocationCountryId;
        private int storageLocationIdToReadStorageLocationCountryId;
        private bool calculateMwst;
        private int calculateMwstDispatchCountryId;
        private int calculateMwstStorageLocationCountryId;

        #region ConvertToNonTempArticleOnSaveIdList Property

        /// <summary>
        /// Registered as a child relationship so CSLA's field manager holds the list; the getter
        /// creates it on demand.
        /// </summary>
        private static readonly PropertyInfo<List<long>> ConvertToNonTempArticleOnSaveIdListProperty =
            RegisterProperty<List<long>>(p => p.ConvertToNonTempArticleOnSaveIdList, RelationshipTypes.Child);

        public List<long> ConvertToNonTempArticleOnSaveIdList
        {
            get
            {
                // LoadProperty rather than SetProperty, so creating the empty list on first read
                // does not mark the object dirty or run rules; callers never get null.
                if (GetProperty(ConvertToNonTempArticleOnSaveIdListProperty) == null)
                {
                    LoadProperty(ConvertToNonTempArticleOnSaveIdListProperty, new List<long>());
                }
                return GetProperty(ConvertToNonTempArticleOnSaveIdListProperty);

            }
        }
	    #endregion

        /// <summary>
        /// Subclass hooks that OnPropertyChanged and OnChildChanged call, in the order
        /// UpdateAllSaleTaxIsActiv, CalculateSellingPrice, CalculateBuyingPrice, whenever an input
        /// of UseMwst changes.
        /// </summary>
        protected abstract void CalculateSellingPrice();
        protected abstract void CalculateBuyingPrice();
        protected abstract void UpdateAllSaleTaxIsActiv();

        #region DateInsert Property (Override)

        /// <summary>
        /// The overriding DateInsertSmartDate is backed by its own registered property in this
        /// class.
        /// </summary>
        protected static readonly PropertyInfo<SmartDate> DateInsertSmartProperty = RegisterProperty<SmartDate>(p => p.DateInsertSmartDate);

        public override SmartDate DateInsertSmartDate
        {
            get { return GetProperty(DateInsertSmartProperty); }
            set { SetProperty(DateInsertSmartProperty, value); }
        }
        #endregion

	    #region Constructors
        protected POTenderIndentBase()
            : base(false)
        {
            _forceInit = 1;
        }

		protected POTenderIndentBase(bool asChild)
            : base(asChild)
		{
		    _forceInit = 1;
        }

		protected POTenderIndentBase(Csla.Data.SafeDataReader dr)
			: base(dr, false)
		{
		    _forceInit = 1;
        }

		protected POTenderIndentBase(Csla.Data.SafeDataReader dr, bool asChild)
			: base(dr, asChild)
		{
		    _forceInit = 1;
        }
        #endregion
        #region TenderIndentAddress Property
        /// <summary>
        /// Registered with an explicit friendly name; the instance is only created on first access
        /// through the getter below.
        /// </summary>
        public static PropertyInfo<TenderIndentAddress> TenderIndentAddressProperty = RegisterProperty<TenderIndentAddress>(c => c.TenderIndentAddress, "TenderIndentAddress");
        public TenderIndentAddress TenderIndentAddress
        {
            get
            {
                // FieldExists rather than a null check, so the address object is created exactly
                // once, when the field has never been loaded; LoadProperty keeps that creation
                // from dirtying the parent.
                if (!FieldManager.FieldExists(TenderIndentAddressProperty))
                {
                    LoadProperty(TenderIndentAddressProperty, TenderIndentAddress.Create());
                }
                return GetProperty(TenderIndentAddressProperty);
            }
        }
        #endregion

        /// <summary>
        /// Read-only pass-through to the invoice address VAT id; it is also the value UseMwst
        /// checks against the storage country code.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public string SalesTax
        {
            get
            {
                return TenderIndentAddress.InvoiceAddress.SalesTax;
            }
        }

        /// <summary>
        /// Built fresh from the post address on every read, so it always reflects the current
        /// contact data and language.
        /// </summary>
        public string ContactPersonReportSalutation
        {
            get
            {
                return Helpers.StringHelper.CreateReportSalutation(
                    TenderIndentAddress.PostAddress.Salutation,
                    TenderIndentAddress.PostAddress.LastName,
                    TenderIndentAddress.PostAddress.Gender,
                    TenderIndentAddress.PostAddress.AlternativeSalutation,
                    TenderIndentAddress.PostAddress.Language);
            }
        }

        public string ContactPersonReportAddressSalutation
        {
            get
            {
                return Helpers.StringHelper.CreateReportAddressSalutation(
                    TenderIndentAddress.PostAddress.Salutation,
                    TenderIndentAddress.PostAddress.FirstName,
                    TenderIndentAddress.PostAddress.LastName,
                    TenderIndentAddress.PostAddress.Language);
            }
        }

        public string ContactPersonName
        {
            get
            {
                return Helpers.StringHelper.CreateFullNameWithoutComma(
                    TenderIndentAddress.PostAddress.FirstName,
                    TenderIndentAddress.PostAddress.LastName);
            }
        }

        /// <summary>
        /// Decides whether sales tax applies. Tax-free sales never use it. A match between dispatch
        /// country and storage country always does. Otherwise CountryList.CalculateMwst decides for
        /// that country pair, and when it says yes, tax applies if the invoice address has no VAT
        /// id or one whose prefix matches the storage country's code. Example: storage country 5,
        /// dispatch country 7, CalculateMwst true, VAT id "XY123" and code "xy" gives true; VAT id
        /// "QZ123" gives false.
        /// </summary>
        public bool UseMwst
        {
            get
            {
                if (SaleTaxFree)
                {
                    return false;
                }
                // The storage country lookup is repeated only when StorageLocationId changed since
                // the last read. A lookup that returns 0 is not held, so it is retried on every
                // read.
                if (storageLocationCountryId == 0 ||
                    storageLocationIdToReadStorageLocationCountryId != StorageLocationId)
                {
                    storageLocationCountryId = Library.Models.StockManagement.StorageLocation.GetStorageLocationCountry(StorageLocationId);
                    storageLocationIdToReadStorageLocationCountryId = StorageLocationId;
                }
                if (TenderIndentAddress.DispatchAddress.CountryId == storageLocationCountryId)
                {
                    return true;
                }
                // The CalculateMwst result is reused until either the dispatch country or the
                // storage country differs from the pair it was computed for.
                if (calculateMwstDispatchCountryId != TenderIndentAddress.DispatchAddress.CountryId ||
                    calculateMwstStorageLocationCountryId != storageLocationCountryId)
                {

                    calculateMwst = Library.Models.Lists.CountryList.CalculateMwst(TenderIndentAddress.DispatchAddress.CountryId, storageLocationCountryId);
                    calculateMwstDispatchCountryId = TenderIndentAddress.DispatchAddress.CountryId;
                    calculateMwstStorageLocationCountryId = storageLocationCountryId;
                }

                if (calculateMwst)
                {
                    if (string.IsNullOrEmpty(TenderIndentAddress.InvoiceAddress.SalesTax))
                    {
                        return true;
                    }
                    else
                    {
                        // The storage country's ISO 3166 code is compared against the start of the
                        // VAT id ignoring case.
                        string code = PromotionalOffice.Library.Models.Lists.CountryCodeList.GetList(Models.Lists.CountryCodeList.CountryCodeListTypeEnum.IsoCode31662).GetCode(storageLocationCountryId);
                        if (TenderIndentAddress.InvoiceAddress.SalesTax.ToLower().StartsWith(code.ToLower()))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public string DispatchAddressString
        {
            get
            {
                if (TenderIndentAddress.DispatchAddress.Line1.Length == 0 || TenderIndentAddress.DispatchAddress.City.Length == 0)
                {
                    return string.Empty;
                }
                var sb = new StringBuilder();
                if (!string.IsNullOrEmpty(TenderIndentAddress.DispatchAddress.CompanyName))
                {
                    sb.AppendLine(TenderIndentAddress.DispatchAddress.CompanyName);
                }
                if (!string.IsNullOrEmpty(TenderIndentAddress.DispatchAddress.CompanyNameAffex))
                {
                    sb.AppendLine(TenderIndentAddress.DispatchAddress.CompanyNameAffex);
                }

                var contactPersonAddressString = Library.Helpers.StringHelper.CreateReportAddressSalutation(
                                TenderIndentAddress.DispatchAddress.Salutation,
                                TenderIndentAddress.DispatchAddress.FirstName,
                                TenderIndentAddress.DispatchAddress.LastName,
                                TenderIndentAddress.DispatchAddress.Language);
                if (!string.IsNullOrEmpty(contactPersonAddressString))
                {
                    sb.AppendLine(contactPersonAddressString);
                }

             
                if (!string.IsNullOrEmpty(TenderIndentAddress.DispatchAddress.Line1))
                {
                    sb.AppendLine(TenderIndentAddress.DispatchAddress.Line1);
                }
                if (!string.IsNullOrEmpty(TenderIndentAddress.DispatchAddress.Line2))
                {
                    sb.AppendLine(TenderIndentAddress.DispatchAddress.Line2);
                }
                if (!string.IsNullOrEmpty(TenderIndentAddress.DispatchAddress.Line3))
                {
                    sb.AppendLine(TenderIndentAddress.DispatchAddress.Line3);
                }
                // The trailing "\n" and any gap from an empty post code are removed by Trim; for
                // example post code "" and city "Town" give " Town\n", which trims to "Town", and
                // both empty give nothing.
                var postCodeCity = string.Format("{0} {1}\n",
                                                 TenderIndentAddress.DispatchAddress.PostCode,
                                                 TenderIndentAddress.DispatchAddress.City);
                postCodeCity = postCodeCity.Trim();
                if (!string.IsNullOrEmpty(postCodeCity))
                {
                    sb.AppendLine(postCodeCity);
                }
                sb.AppendLine(Translation.TranslatorClass.GetLanguageString(Library.Models.Lists.CountryList.GetCountryName(TenderIndentAddress.DispatchAddress.CountryId), TenderIndentAddress.DispatchAddress.Language));

                return sb.ToString();
            }
        }

        /// <summary>
        /// Source of a conversion, set only through SetConvertData and exposed read-only; it stays
        /// 0 and the default type until then.
        /// </summary>
        private long convertSourceId;
        public long ConvertSourceId
        {
            get { return convertSourceId; }
        }
        private Beldelin.PromotionalOffice.Common.PrimaryReferenceType convertSourceType;
        public Beldelin.PromotionalOffice.Common.PrimaryReferenceType ConvertSourceType
        {
            get { return convertSourceType; }
        }

		protected override void AddCommonRules()
		{
			base.AddCommonRules();
		    // JobReference, DeliveryNotice and ContactNotice are each limited to 255 characters,
		    // on top of the rules from the base class.
		    BusinessRules.AddRule(new Library.BusinessRules.CommonRule.POMaxLength(JobReferenceProperty, 255));
		    BusinessRules.AddRule(new Library.BusinessRules.CommonRule.POMaxLength(DeliveryNoticeProperty, 255));
		    BusinessRules.AddRule(new Library.BusinessRules.CommonRule.POMaxLength(ContactNoticeProperty, 255));
        }

        /// <summary>
        /// Copy the Contents of Source to Target
        /// </summary>
        public virtual void CopyContent<X>(POTenderIndentBase<X> source, POTenderIndentBase<T> target) where X : POTenderIndentBase<X>
        {
            // Copies this level's data, then lets the base copy its own. SaleTaxFree goes in
            // through LoadProperty, so it does not pass through OnPropertyChanged and does not
            // trigger the tax and price recalculation there; the three texts use their setters and
            // so run the length rules and change notification.
            target.PrimaryId = source.PrimaryId;
            target.TenderIndentAddress.CopyContent(source.TenderIndentAddress);
            target.LoadProperty(SaleTaxFreeProperty, source.SaleTaxFree);
            target.JobReference = source.JobReference;
            target.DeliveryNotice = source.DeliveryNotice;
            target.ContactNotice = source.ContactNotice;
            base.CopyContent(source, target);
        }

        private bool disposed;
		/// <summary>
		/// Disposes the three addresses only once, however often Dispose is called, yet always
		/// forwards to the base. Reading TenderIndentAddress here creates an empty one if none had
		/// been loaded.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				// unhook managed resources
				if (disposing)
				{
                    if (TenderIndentAddress.DispatchAddress != null)
                    {
                        TenderIndentAddress.DispatchAddress.Dispose();
                    }
                    if (TenderIndentAddress.PostAddress != null)
                    {
                        TenderIndentAddress.PostAddress.Dispose();
                    }
                    if (TenderIndentAddress.InvoiceAddress != null)
                    {
                        TenderIndentAddress.InvoiceAddress.Dispose();
                    }
				}
				disposed = true;
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// For an existing customer only, the address comparison writes its findings into
		/// MyChangedDataListCustomer; a new customer has no stored data to compare against.
		/// </summary>
		protected void CheckCustomerAddresses(Library.Models.PersonManagement.Customer customer)
		{
			if (!customer.IsNew)
			{
				TenderIndentAddress.CompareDataWithCustomer(customer, MyChangedDataListCustomer);
			}
        }
        
        /// <summary>
        /// Copies everything the document needs from a customer: identity, credit, notes, currency
        /// with its selling factor, language, tax settings, number range, addresses, agent,
        /// delivery and dispatch terms, contact details and bank data. Setting SaleTaxFree through
        /// its setter passes through OnPropertyChanged and so triggers the tax and price
        /// recalculation.
        /// </summary>
        protected void SetCustomer(PromotionalOffice.Library.Models.PersonManagement.Customer customer)
		{
			CustomerId = customer.CustomerId;
            DebitorNumber = customer.DebitorNumber;
			CustomerName = customer.Name;
			CustomerNameAffex = customer.NameAffex;
			CustomerCreditTotal = (decimal)customer.CreditTotal;
			CustomerNotice = customer.Notice;
			CustomerWarning = customer.Warning;
			CustomerCurrencyId = customer.CurrencyId;
			var customerCurrency = Library.Models.PersonManagement.Currency.GetById(CustomerCurrencyId);
			CustomerCurrencyFactor = customerCurrency.SellingFactor;
			CustomerLanguageId = customer.LanguageId;
            SaleTaxFree = customer.SaleTaxFree;
			CustomerTaxId = customer.TaxId;
			// A customer without a number range leaves the current NumberRangeId unchanged.
			if (customer.NumberRangeId != null)
			{
				NumberRangeId = (Guid)customer.NumberRangeId;
			}
			// Addresses are filled before the delivery term and dispatch type are set, so the post
			// address language is already in place when OnPropertyChanged picks their texts in
			// that language.
			TenderIndentAddress.SetFromCustomer(customer);
			var user = Library.Models.PersonManagement.User.GetUser(customer.AgentId);
			AgentId = user.Id;
			AgentFirstName = user.UserInformation.FirstName;
			AgentLastName = user.UserInformation.LastName;
			AgentLanguageId = PromotionalOffice.Common.Language.GetLanguage(user.UserInformation.LanguageId.Culture.TwoLetterISOLanguageName);
			// The customer's own delivery term wins. Otherwise the settings default
			// "DefaultDeliverytermForCreatingTenderIndent" is used, and when neither exists
			// DeliveryTermId keeps its previous value.
			if (customer.DeliveryTermId != null)
			{
                var deliveryTermEdit = Library.Models.PersonManagement.DeliveryTermEdit.GetById((long) customer.DeliveryTermId);
			    DeliveryTermId = deliveryTermEdit.DeliveryTermId;
			}
			else
			{
				var settingObject = Library.Models.SettingsManagement.POSettings.GetSettingObject(false);
				var id = settingObject.GetSettingNullableInt("DefaultValues", "DefaultDeliverytermForCreatingTenderIndent");
				if (id != null)
				{
					DeliveryTermId = (long)id;
				}
			}

            // Each contact type is taken only if the customer has one; a missing type leaves the
            // matching Id and Value fields as they were.
            var contactDetail = customer.ContactDetails.GetContactDetail(PromotionalOffice.Library.Models.PersonManagement.ContactDetailType.Phone);
			if (contactDetail != null)
			{
				PhoneContactDetailId = contactDetail.ContactDetailId;
				PhoneValue = contactDetail.Value;
			}
			contactDetail = customer.ContactDetails.GetContactDetail(PromotionalOffice.Library.Models.PersonManagement.ContactDetailType.Fax);
			if (contactDetail != null)
			{
				FaxContactDetailId = contactDetail.ContactDetailId;
				FaxValue = contactDetail.Value;
			}
			contactDetail = customer.ContactDetails.GetContactDetail(PromotionalOffice.Library.Models.PersonManagement.ContactDetailType.Skype);
			if (contactDetail != null)
			{
				SkypeContactDetailId = contactDetail.ContactDetailId;
				SkypeValue = contactDetail.Value;
			}
			contactDetail = customer.ContactDetails.GetContactDetail(PromotionalOffice.Library.Models.PersonManagement.ContactDetailType.EMail);
			if (contactDetail != null)
			{
				EMailContactDetailId = contactDetail.ContactDetailId;
				EMailValue = contactDetail.Value;
			}
			contactDetail = customer.ContactDetails.GetContactDetail(PromotionalOffice.Library.Models.PersonManagement.ContactDetailType.Homepage);
			if (contactDetail != null)
			{
				HomePageContactDetailId = contactDetail.ContactDetailId;
				HomePageValue = contactDetail.Value;
			}
			// Same precedence as the delivery term: the customer's dispatch type first, then the
			// settings default, else unchanged.
			if (customer.DispatchTypeId != null)
			{
                var dispatchType = PromotionalOffice.Library.Models.PersonManagement.DispatchTypeEdit.GetDispatchType((long) customer.DispatchTypeId);
			    DispatchTypeId = dispatchType.DispatchTypeId;
			}
			else
			{
				var settingObject = Library.Models.SettingsManagement.POSettings.GetSettingObject(false);
				var id = settingObject.GetSettingNullableInt("DefaultValues", "DefaultDispatchTypeForCreatingTenderIndent");
				if (id != null)
				{
					DispatchTypeId = (long)id;
				}
			}
            BankAccountOwner = customer.BankAccountOwner;
            BankAccountIBAN = customer.BankAccountIBAN;
            BankAccountBIC = customer.BankAccountBIC;
        }

        // Override Method
        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            // Any change inside TenderIndentAddress marks the document as new, except changes to
            // the listed status and timestamp properties. Any change inside an Address also does,
            // and a dispatch country or invoice VAT id change reruns the tax and price hooks,
            // since UseMwst reads both values. MarkAsNew flags the object as new and dirty.
            base.OnChildChanged(e);
            if (e.PropertyChangedArgs != null)
            {
                if (!string.IsNullOrEmpty(e.PropertyChangedArgs.PropertyName))
                {
                    if (e.ChildObject is TenderIndentAddress)
                    {
                        // These names are status notifications rather than data edits, so they
                        // must not flag the document.
                        var ignoredPropertyNames = new List<String>() { "IsSelfValid", "IsValid", "IsSavable", "IsNew", "IsSelfDirty", "IsDirty" };
                        ignoredPropertyNames.Add("LastCheckTime");
                        if (!ignoredPropertyNames.Contains(e.PropertyChangedArgs.PropertyName))
                        {
                            this.MarkAsNew();
                        }

                    }
                    if (e.ChildObject is PersonManagement.Address)
                    {
                        PersonManagement.Address thisObject = (PersonManagement.Address)e.ChildObject;

                        this.MarkAsNew();

                        // Only the dispatch address country feeds UseMwst; the same property on
                        // the post or invoice address does not recalculate.
                        if (e.PropertyChangedArgs.PropertyName == "CountryId" &&
                            thisObject.AddressType == PersonManagement.AddressType.DispatchAddress)
                        {
                            this.UpdateAllSaleTaxIsActiv();
                            this.CalculateSellingPrice();
                            this.CalculateBuyingPrice();
                        }
                        if (e.PropertyChangedArgs.PropertyName == "SalesTax" &&
                            thisObject.AddressType == PersonManagement.AddressType.InvoiceAddress)
                        {
                            this.UpdateAllSaleTaxIsActiv();
                            this.CalculateSellingPrice();
                            this.CalculateBuyingPrice();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reacts to changes by property name. SaleTaxFree and StorageLocationId are inputs of
        /// UseMwst, so they rerun the tax flags and both price calculations. DeliveryTermId and
        /// DispatchTypeId refresh their display texts. Those two and the listed price and note
        /// fields also mark the object as new.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }
            if (propertyName == "SaleTaxFree" ||
                propertyName == "StorageLocationId")
            {
                this.UpdateAllSaleTaxIsActiv();
                this.CalculateSellingPrice();
                this.CalculateBuyingPrice();
            }
            if (propertyName == "DeliveryTermId")
            {
                // Prefers the term's text in the post address's two-letter language, for example
                // "de" for a German address, and falls back to the term's default Show and
                // Description when no such translation exists; a cleared id blanks both texts.
                if (DeliveryTermId != null)
                {
                    var deliveryTerm = PromotionalOffice.Library.Models.PersonManagement.DeliveryTermEdit.GetById((long) DeliveryTermId);
                    PersonManagement.DeliveryTermText text;
                    if (deliveryTerm.TryGetText(out text, TenderIndentAddress.PostAddress.Language.Culture.TwoLetterISOLanguageName))
                    {
                        DeliveryTermShow = text.Show;
                        DeliveryTermDescription = text.Description;
                    }
                    else
                    {
                        DeliveryTermShow = deliveryTerm.Show;
                        DeliveryTermDescription = deliveryTerm.Description;
                    }
                }
                else
                {
                    DeliveryTermShow = string.Empty;
                    DeliveryTermDescription = string.Empty;
                }
                MarkAsNew();
            }
            if (propertyName == "DispatchTypeId")
            {
                // Same lookup and fallback as for the delivery term, using the dispatch type's
                // texts.
                if (DispatchTypeId != null)
                {
                    var dispatchType = PromotionalOffice.Library.Models.PersonManagement.DispatchTypeEdit.GetDispatchType((long) DispatchTypeId);
                    PersonManagement.DispatchTypeText text;
                    if (dispatchType.TryGetText(out text, TenderIndentAddress.PostAddress.Language.Culture.TwoLetterISOLanguageName))
                    {
                        DispatchTypeShow = text.Show;
                        DispatchTypeDescription = text.Description;
                    }
                    else
                    {
                        DispatchTypeShow = dispatchType.Show;
                        DispatchTypeDescription = dispatchType.Description;
                    }
                }
                else
                {
                    DispatchTypeShow = string.Empty;
                    DispatchTypeDescription = string.Empty;
                }
                
                this.MarkAsNew();
            }
            if (propertyName == "SellingPrice" ||
                propertyName == "Warning" ||
                propertyName == "Notice" ||
                propertyName == "CustomerCurrencyFactor")
            {
                MarkAsNew();
            }
        }
        /// <summary>
        /// Records which document this one was converted from; plain fields, so the change raises
        /// no notification and does not mark the object dirty.
        /// </summary>
        internal void SetConvertData(long sourceId, Beldelin.PromotionalOffice.Common.PrimaryReferenceType sourceType)
        {
            convertSourceType = sourceType;
            convertSourceId = sourceId;
        }

        #region AddingArticleAgain Event

        /// <summary>
        /// Handlers that cannot travel with the object: NonSerialized drops them when the object is
        /// serialized, and NotUndoable keeps them out of CSLA's undo snapshots.
        /// </summary>
        [NotUndoable]
        [NonSerialized]
        private EventHandler<Library.Models.Common.AddingArticleAgainEventArgs> _nonSerializableAddingArticleAgainHandlers;

        /// <summary>
        /// Handlers kept through serialization, for public methods of serializable types and for
        /// static methods; NotUndoable still excludes them from undo.
        /// </summary>
        [NotUndoable]
        private EventHandler<Library.Models.Common.AddingArticleAgainEventArgs> _serializableAddingArticleAgainHandlers;

        /// <summary>
        /// Splits subscribers between the two handler fields. A public method on a serializable
        /// type, or a public static method, goes to the serializable list; everything else,
        /// including private methods, goes to the non-serialized list. Removal uses the same test,
        /// so a handler is removed from the list it was added to.
        /// </summary>
        public event EventHandler<Library.Models.Common.AddingArticleAgainEventArgs> AddingArticleAgain
        {
            add
            {
                if (value.Method.DeclaringType != null && value.Method.IsPublic)
                {
                    if (value.Method.DeclaringType.IsSerializable || value.Method.IsStatic)
                    {
                        _serializableAddingArticleAgainHandlers = (EventHandler<Library.Models.Common.AddingArticleAgainEventArgs>)Delegate.Combine(_serializableAddingArticleAgainHandlers, value);
                        return;
                    }
                }
                _nonSerializableAddingArticleAgainHandlers = (EventHandler<Library.Models.Common.AddingArticleAgainEventArgs>)Delegate.Combine(_nonSerializableAddingArticleAgainHandlers, value);
            }
            remove
            {
                if (value.Method.DeclaringType != null && value.Method.IsPublic)
                {
                    if (value.Method.DeclaringType.IsSerializable || value.Method.IsStatic)
                    {
                        _serializableAddingArticleAgainHandlers = (EventHandler<Library.Models.Common.AddingArticleAgainEventArgs>)Delegate.Remove(_serializableAddingArticleAgainHandlers, value);
                        return;
                    }
                }

                _nonSerializableAddingArticleAgainHandlers = (EventHandler<Library.Models.Common.AddingArticleAgainEventArgs>)Delegate.Remove(_nonSerializableAddingArticleAgainHandlers, value);
            }
        }

        /// <summary>
        /// Invokes the non-serialized handlers first, then the serializable ones, with this object
        /// as sender; either list may be empty.
        /// </summary>
        protected virtual void OnAddingArticleAgain(Library.Models.Common.AddingArticleAgainEventArgs args)
        {
            if (_nonSerializableAddingArticleAgainHandlers != null)
                _nonSerializableAddingArticleAgainHandlers(this, args);
            if (_serializableAddingArticleAgainHandlers != null)
                _serializableAddingArticleAgainHandlers(this, args);
        }
        #endregion

        /// <summary>
        /// Turns every listed temporary article into a regular one and then empties the list. An
        /// exception during conversion leaves the list intact, since Clear only runs after all ids
        /// went through. An empty list does nothing.
        /// </summary>
        protected void ConvertToNonTempArticles()
        {
            if (ConvertToNonTempArticleOnSaveIdList == null ||  ConvertToNonTempArticleOnSaveIdList.Count == 0)
            {
                return;
            }
            foreach (var id in ConvertToNonTempArticleOnSaveIdList)
            {
                Library.Models.ArticleManagement.Article.ConvertTempArticle(id);
            }
            ConvertToNonTempArticleOnSaveIdList.Clear();
        }

        /// <summary>
        /// Ignores duplicates. PropertyHasChanged is needed because adding to the list itself
        /// raises no change, and the call marks the object dirty so the pending conversion is not
        /// lost.
        /// </summary>
        public void AddArticleToConvertList(long articleId)
        {
            if (!ConvertToNonTempArticleOnSaveIdList.Contains(articleId))
            {
                ConvertToNonTempArticleOnSaveIdList.Add(articleId);
                PropertyHasChanged(ConvertToNonTempArticleOnSaveIdListProperty);
            }
        }

        /// <summary>
        /// Mirror of AddArticleToConvertList: an id that is not listed changes nothing, and a
        /// removal marks the object dirty.
        /// </summary>
        public void RemoveArticleFromConvertList(long articleId)
        {
            if (ConvertToNonTempArticleOnSaveIdList.Contains(articleId))
            {
                ConvertToNonTempArticleOnSaveIdList.Remove(articleId);
                PropertyHasChanged(ConvertToNonTempArticleOnSaveIdListProperty);
            }
        }

        /// <summary>
        /// Applies the same contact person to the post, invoice and dispatch addresses in that
        /// order.
        /// </summary>
        public void ChangePersonInAddresses(Models.PersonManagement.ContactPerson person)
        {
            TenderIndentAddress.PostAddress.SetContent(person);
            TenderIndentAddress.InvoiceAddress.SetContent(person);
            TenderIndentAddress.DispatchAddress.SetContent(person);
        }
    }
}
