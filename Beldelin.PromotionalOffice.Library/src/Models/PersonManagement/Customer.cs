/*
 * Models one customer as a CSLA editable business object: its master data, the four main
 * addresses, other addresses, contact details and persons, discounts, catalogs, payment modes and
 * several assigned lists. New instances come from DataPortal_Create: blank, copied from another
 * customer, or filled from a supplier. A fetch runs a details stored procedure and reads its first
 * row in FetchObject, then walks the following result sets in a fixed order in FetchChildren. A
 * save writes the customer row, then the children, then the debitor number, all inside one
 * transaction. Instance state carried between these steps is the row timestamp, the stored debitor
 * number, the file system id and a flag that pauses copying contact data into new contact persons.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Csla;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using SafeDataReader = Csla.Data.SafeDataReader;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.Lists;
using static Beldelin.PromotionalOffice.Library.BusinessRules.ImportRules;
using Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Library.Commands.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Commands;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using static Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries.SQLCustomer;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Translation;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using System.Data;
using Beldelin.PromotionalOffice.Module.Report;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Library.Commands.PersonManagement;
using System.ComponentModel;
using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;
using System.Globalization;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
	/// <summary>
	/// Most properties are backed by registered PropertyInfo fields. Child lists and the four main
	/// addresses are created on first read when nothing was loaded, so reading any of them on a
	/// fresh object already fills the field manager. Fields registered as RelationshipTypes.Child
	/// are saved through FieldManager.UpdateChildren at the end of UpdateChildren, after the
	/// explicitly ordered child updates.
	/// </summary>
	[Serializable]
    [ReportType(ReportType.Letterpad)]
    [ReportType(ReportType.SecretCustomerLetterpad)]
    [Bindable(BindableSupport.Yes)]
    public class Customer : Person<Customer>, IOwnerReference, ITreeNodeOwner, IHasContactDetails,IHasPaymentModes, ICustomer
	{
		#region Properties

        /// <summary>
        /// Each PropertyInfo is the key by which GetProperty, SetProperty, LoadProperty and
        /// ReadProperty reach the stored value. LoadProperty and ReadProperty skip authorization
        /// and rule checks, and LoadProperty does not mark the object dirty, which is why the fetch
        /// and save code uses them.
        /// </summary>
        internal static readonly PropertyInfo<int> CreditTotalProperty = RegisterProperty<int>(p => p.CreditTotal);
		internal static readonly PropertyInfo<decimal> CreditUsedProperty = RegisterProperty<decimal>(p => p.CreditUsed);
		private static readonly PropertyInfo<long> CustomerIdProperty = RegisterProperty<long>(p => p.CustomerId);
        private static readonly PropertyInfo<long> DebitorNumberProperty = RegisterProperty<long>(p => p.DebitorNumber);
        internal static readonly PropertyInfo<byte> InvoiceCopyCountProperty = RegisterProperty<byte>(p => p.InvoiceCopyCount);
        internal static readonly PropertyInfo<bool> IsTempProperty = RegisterProperty<bool>(p => p.IsTemp);
        /// <summary>
        /// This one registration backs both the Language and the LanguageId properties, so those
        /// two always read and write the same value.
        /// </summary>
        internal static readonly PropertyInfo<Language> LanguageIdProperty = RegisterProperty<Language>(p => p.LanguageId);
        internal static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        internal static readonly PropertyInfo<string> NameAffexProperty = RegisterProperty<string>(p => p.NameAffex);
        internal static readonly PropertyInfo<string> WarningProperty = RegisterProperty<string>(p => p.Warning);
        internal static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);
        internal static readonly PropertyInfo<string> SelfDefined1Property = RegisterProperty<string>(p => p.SelfDefined1);
        internal static readonly PropertyInfo<string> SelfDefined2Property = RegisterProperty<string>(p => p.SelfDefined2);
        internal static readonly PropertyInfo<string> SelfDefined3Property = RegisterProperty<string>(p => p.SelfDefined3);
        internal static readonly PropertyInfo<string> SupplierNumberProperty = RegisterProperty<string>(p => p.SupplierNumber);
        internal static readonly PropertyInfo<bool> IsStatemailSendingAllowedProperty = RegisterProperty<bool>(p => p.IsStatemailSendingAllowed);
        internal static readonly PropertyInfo<bool> IsNewsletterSendingAllowedProperty = RegisterProperty<bool>(p => p.IsNewsletterSendingAllowed);
        internal static readonly PropertyInfo<bool> SaleTaxFreeProperty = RegisterProperty<bool>(p => p.SaleTaxFree);
        /// <summary>
        /// Nullable; the insert and update code sends DBNull.Value when it is null.
        /// </summary>
        internal static readonly PropertyInfo<long?> AdministrativUserIdProperty = RegisterProperty<long?>(p => p.AdministrativUserId);
        /// <summary>
        /// The third argument is the default, so every new customer starts active.
        /// </summary>
        private static readonly PropertyInfo<bool> IsActiveProperty = RegisterProperty<bool>(p => p.IsActive, "IsActive", true);
        /// <summary>
        /// Registered with the friendly name "DBCurrencyId" and a default of 1, which is also the
        /// lowest value the MinValue rule in AddCommonRules accepts.
        /// </summary>
        private static readonly PropertyInfo<long> CurrencyIdProperty = RegisterProperty<long>(p => p.CurrencyId, "DBCurrencyId", 1);
        private static readonly PropertyInfo<SmartDate> DateInsertProperty = RegisterProperty<SmartDate>(p => p.DateInsert, "DateInsert", new SmartDate(DateTime.Now, true));
        private static readonly PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<SmartDate>(p => p.UpdateTime, "UpdateTime", new SmartDate(DateTime.Now, true));
        /// <summary>
        /// SmartDate(true) is an empty date. The save code sends its DBValue, which CSLA gives as a
        /// database null while the date is empty.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> UstIdCheckDateTimeProperty = RegisterProperty<SmartDate>(p => p.UstIdCheckDateTime, "UstIdCheckDateTime", new SmartDate(true));
        /// <summary>
        /// Loaded only in PostFetch, and only when the fetched row carried a non-empty file system
        /// guid; a new customer leaves it unset.
        /// </summary>
        internal static readonly PropertyInfo<CustomerFileSystem> FileSystemProperty = RegisterProperty<CustomerFileSystem>(p => p.FileSystem, "File System");
        private static readonly PropertyInfo<ShowDescriptionAssignedList> CustomerAssignedSecondaryCustomerSignsProperty = RegisterProperty<ShowDescriptionAssignedList>(p => p.CustomerAssignedSecondaryCustomerSigns);
        private static readonly PropertyInfo<ShowDescriptionAssignedList> CustomerAssignedCustomerSelectableInfosProperty = RegisterProperty<ShowDescriptionAssignedList>(p => p.CustomerAssignedCustomerSelectableInfos, RelationshipTypes.Child);
        private static readonly PropertyInfo<CustomerAssignedAutomaticDeliveryConditionList> CustomerAssignedAutomaticDeliveryConditionsProperty = RegisterProperty<CustomerAssignedAutomaticDeliveryConditionList>(p => p.CustomerAssignedAutomaticDeliveryConditions, RelationshipTypes.Child);
        private static readonly PropertyInfo<ShowDescriptionAssignedList> CustomerAssignedBranchsProperty = RegisterProperty<ShowDescriptionAssignedList>(p => p.CustomerAssignedBranchs, RelationshipTypes.Child);
        internal static readonly PropertyInfo<string> TaxIdProperty = RegisterProperty<string>(p => p.TaxId);
        internal static readonly PropertyInfo<int?> CollectiveInvoiceIdProperty = RegisterProperty<int?>(p => p.CollectiveInvoiceId);
        internal static readonly PropertyInfo<long?> AlternatePaymentDebitorNumberProperty = RegisterProperty<long?>(p => p.AlternatePaymentDebitorNumber);
        private static readonly PropertyInfo<ShowDescriptionAssignedList> CustomerAssignedPriceGroupSignsProperty = RegisterProperty<ShowDescriptionAssignedList>(p => p.CustomerAssignedPriceGroupSigns, RelationshipTypes.Child);
        /// <summary>
        /// Set only from the fetched row; GetCustomer(Guid) finds a customer through this value.
        /// </summary>
        private static readonly PropertyInfo<Guid> CustomerIdentifierProperty = RegisterProperty<Guid>(p => p.CustomerIdentifier);
        private static readonly PropertyInfo<ShowDescriptionAssignedList> CustomerAssignedCustomerSignsProperty = RegisterProperty<ShowDescriptionAssignedList>(p => p.CustomerAssignedCustomerSigns, RelationshipTypes.Child);
        /// <summary>
        /// Holds only the non-main addresses. The four main addresses are kept in their own
        /// properties below, and AllAddresses joins both groups.
        /// </summary>
        private static readonly PropertyInfo<RootAddressList> AddressesProperty = RegisterProperty<RootAddressList>(p => p.Addresses, RelationshipTypes.Child);
        private static readonly PropertyInfo<RootAddress> MainDispatchAddresseProperty = RegisterProperty<RootAddress>(p => p.MainDispatchAddress, RelationshipTypes.Child);
        private static readonly PropertyInfo<RootAddress> MainPostAddresseProperty = RegisterProperty<RootAddress>(p => p.MainPostAddress, RelationshipTypes.Child);
        private static readonly PropertyInfo<RootAddress> MainVisitAddresseProperty = RegisterProperty<RootAddress>(p => p.MainVisitAddress, RelationshipTypes.Child);
        private static readonly PropertyInfo<RootAddress> MainInvoiceAddresseProperty = RegisterProperty<RootAddress>(p => p.MainInvoiceAddress, RelationshipTypes.Child);
        private static readonly PropertyInfo<DiscountList> DiscountsProperty = RegisterProperty<DiscountList>(p => p.Discounts, RelationshipTypes.Child);
        private static readonly PropertyInfo<CustomerCatalogList> CustomerCatalogsProperty = RegisterProperty<CustomerCatalogList>(p => p.CustomerCatalogs, RelationshipTypes.Child);
        private static readonly PropertyInfo<ContactDetailList> ContactDetailsProperty = RegisterProperty<ContactDetailList>(p => p.ContactDetails, RelationshipTypes.Child);
        private static readonly PropertyInfo<PaymentModeRelationCollection> PaymentModesProperty = RegisterProperty<PaymentModeRelationCollection>(p => p.PaymentModes, RelationshipTypes.Child);
        private static readonly PropertyInfo<ContactPersonList> ContactPersonsProperty = RegisterProperty<ContactPersonList>(p => p.ContactPersons);
        private static readonly PropertyInfo<Guid?> NumberRangeIdProperty = RegisterProperty<Guid?>(p => p.NumberRangeId);
        private static readonly PropertyInfo<string> AccountingNumberProperty = RegisterProperty<string>(p => p.AccountingNumber);
        private static readonly PropertyInfo<string> BankAccountOwnerProperty = RegisterProperty<string>(p => p.BankAccountOwner);
        private static readonly PropertyInfo<string> BankAccountIBANProperty = RegisterProperty<string>(p => p.BankAccountIBAN);
        private static readonly PropertyInfo<string> BankAccountBICProperty = RegisterProperty<string>(p => p.BankAccountBIC);
        /// <summary>
        /// Public and not readonly, unlike most registrations here. The DeliveryTermId setter
        /// rejects values of zero or less.
        /// </summary>
        public static PropertyInfo<long?> DeliveryTermIdProperty = RegisterProperty<long?>(p => p.DeliveryTermId);
        private static PropertyInfo<long?> DispatchTypeIdProperty = RegisterProperty<long?>(p => p.DispatchTypeId);
        internal static readonly PropertyInfo<long> AgentIdProperty = RegisterProperty<long>(p => p.AgentId);
        /// <summary>
        /// A child object. Its changes are routed through OnChildChanged and OnPropertyChanged so
        /// that editing it marks the customer dirty.
        /// </summary>
        public static PropertyInfo<ImportInformation> ImportSourceProperty = RegisterProperty<ImportInformation>(p => p.ImportSource, RelationshipTypes.Child);

        /// <summary>
        /// Shared by all instances in the process. Each constructor decrements it atomically, so
        /// unsaved customers get the ids -1, -2, -3 and so on. ExecuteInsert later replaces that id
        /// with the value the insert returns.
        /// </summary>
        private static int lastNewId;
        /// <summary>
        /// Set while CopyCustomer and FillWithSupplierData add copied contact persons. While it is
        /// set, OnChildChanged does not overwrite their phone, fax, e-mail and language with the
        /// customer's values.
        /// </summary>
        private bool _suppressContactPersonDataCopy;
        /// <summary>
        /// Holds the row version from the last fetch or save. AddUpdateParameters sends it, and
        /// ExecuteInsert and ExecuteUpdate replace it with the value returned in the output
        /// parameter.
        /// </summary>
        private byte[] timestamp = new byte[8];

        /// <summary>
        /// Private, so instances come only through the DataPortal factories below. The first
        /// customer constructed in a process gets CustomerId -1, and the next one -2.
        /// </summary>
        private Customer()
        {
            CustomerId = Interlocked.Decrement(ref lastNewId);
        }

		/// <summary>
		/// Get / Set the value of CreditTotal
		/// </summary>
        /// <value>The CreditTotal.</value>
        /// <remarks>
        /// CreditLimit which is Signed to Customer in whole.
        /// </remarks>
        public int CreditTotal
        {
            get { return GetProperty(CreditTotalProperty); }
            set { SetProperty(CreditTotalProperty, value); }
        }


        /// <summary>
        /// Get / Set the value of CreditUsed
        /// </summary>
        /// <value>The CreditUsed.</value>
        public decimal CreditUsed
        {
            get { return GetProperty(CreditUsedProperty); }
            set { SetProperty(CreditUsedProperty, value); }
        }

        /// <summary>
        /// Gets Customermaster ID
        /// </summary>
        /// <value>The CustomerId.</value>
        [DataObjectField(true,false)] 
        public long CustomerId
        {
            get { return GetProperty(CustomerIdProperty); }
            private set { SetProperty(CustomerIdProperty, value); }
        }

        /// <summary>
        /// Get / Set the value of DebitorNumber
        /// </summary>
        /// <value>The DebitorNumber.</value>
        public long DebitorNumber
        {
            get { return GetProperty(DebitorNumberProperty); }
            // An assignment is kept only while debitorNumberOld is 0, which holds for new
            // customers and for fetched customers stored with number 0. If a customer was fetched
            // with 10023, setting 10024 leaves 10023 and raises no error. If it was fetched with
            // 0, setting 10024 is kept, and the next save runs UpdateDebitNumber because 10024
            // differs from 0.
            set 
            {
                if (this.debitorNumberOld == 0)
                {
                    SetProperty(DebitorNumberProperty, value);
                }
            }
        }

        public bool IsActive
        {
            get { return GetProperty(IsActiveProperty); }
            set { SetProperty(IsActiveProperty, value); }
        }

        public long CurrencyId
        {
            get { return GetProperty(CurrencyIdProperty); }
            set { SetProperty(CurrencyIdProperty, value); }
        }

        public SmartDate UstIdCheckDateTime
        {
            get { return GetProperty(UstIdCheckDateTimeProperty); }
            set { SetProperty(UstIdCheckDateTimeProperty, value); }
        }

        public IDirectoryInfo FileSystem
        {
            get { return GetProperty(FileSystemProperty); }
            internal set { SetProperty((Csla.Core.IPropertyInfo)FileSystemProperty, value); }
        }

        public ShowDescriptionAssignedList CustomerAssignedSecondaryCustomerSigns
        {
            get
            {
                // First read creates an empty list of the secondary customer sign kind through
                // LoadProperty, so creating it does not mark the customer dirty. The other lazily
                // created properties below follow the same pattern.
                if (!FieldManager.FieldExists(CustomerAssignedSecondaryCustomerSignsProperty))
                    LoadProperty(CustomerAssignedSecondaryCustomerSignsProperty, ShowDescriptionAssignedList.Create(ShowDescriptionSourceEnum.SecondaryCustomerSign));
                return GetProperty(CustomerAssignedSecondaryCustomerSignsProperty);
            }
        }

        public ShowDescriptionAssignedList CustomerAssignedCustomerSelectableInfos
        {
            get
            {
                if (!FieldManager.FieldExists(CustomerAssignedCustomerSelectableInfosProperty))
                    LoadProperty(CustomerAssignedCustomerSelectableInfosProperty, ShowDescriptionAssignedList.Create(ShowDescriptionSourceEnum.CustomerSelectableInfo));
                return GetProperty(CustomerAssignedCustomerSelectableInfosProperty);
            }
        }

        public CustomerAssignedAutomaticDeliveryConditionList CustomerAssignedAutomaticDeliveryConditions
        {
            get
            {
                if (!FieldManager.FieldExists(CustomerAssignedAutomaticDeliveryConditionsProperty))
                    LoadProperty(CustomerAssignedAutomaticDeliveryConditionsProperty, CustomerAssignedAutomaticDeliveryConditionList.CreateNew());
                return GetProperty(CustomerAssignedAutomaticDeliveryConditionsProperty);
            }
        }

        public ShowDescriptionAssignedList CustomerAssignedBranchs
        {
            get
            {
                if (!FieldManager.FieldExists(CustomerAssignedBranchsProperty))
                    LoadProperty(CustomerAssignedBranchsProperty, ShowDescriptionAssignedList.Create(ShowDescriptionSourceEnum.Branch));
                return GetProperty(CustomerAssignedBranchsProperty);
            }
        }

        public string TaxId
        {
            get { return GetProperty(TaxIdProperty); }
            set { SetProperty(TaxIdProperty, value); }
        }

        public int? CollectiveInvoiceId
        {
            get { return GetProperty(CollectiveInvoiceIdProperty); }
            set { SetProperty(CollectiveInvoiceIdProperty, value); }
        }

        public long? AlternatePaymentDebitorNumber
        {
            get { return GetProperty(AlternatePaymentDebitorNumberProperty); }
            set { SetProperty(AlternatePaymentDebitorNumberProperty, value); }
        }

        public ShowDescriptionAssignedList CustomerAssignedPriceGroupSigns
        {
            get
            {
                if (!FieldManager.FieldExists(CustomerAssignedPriceGroupSignsProperty))
                    LoadProperty(CustomerAssignedPriceGroupSignsProperty, ShowDescriptionAssignedList.Create(ShowDescriptionSourceEnum.PriceGroupSign));
                return GetProperty(CustomerAssignedPriceGroupSignsProperty);
            }
        }

        public Guid CustomerIdentifier
        {
            get { return GetProperty(CustomerIdentifierProperty); }
            private set { SetProperty(CustomerIdentifierProperty, value); }
        }

        public ShowDescriptionAssignedList CustomerAssignedCustomerSigns
        {
            get
            {
                if (!FieldManager.FieldExists(CustomerAssignedCustomerSignsProperty))
                    LoadProperty(CustomerAssignedCustomerSignsProperty, ShowDescriptionAssignedList.Create(ShowDescriptionSourceEnum.CustomerSign));
                return GetProperty(CustomerAssignedCustomerSignsProperty);
            }
        }

        public RootAddressList Addresses
        {
            get
            {
                if (!FieldManager.FieldExists(AddressesProperty))
                    LoadProperty(AddressesProperty, RootAddressList.Create());
                return GetProperty(AddressesProperty);
            }
        }

        public RootAddress MainDispatchAddress
        {
            get
            {
                // Created here with null settings. SetDefaultValues creates the same address with
                // the loaded settings on the normal create path. The true argument matches the
                // flag FetchChildren uses to pick main addresses out of the fetched list.
                if (!FieldManager.FieldExists(MainDispatchAddresseProperty))
                    LoadProperty(MainDispatchAddresseProperty, RootAddress.Create(AddressType.DispatchAddress, true, (POSettings)null));
                return GetProperty(MainDispatchAddresseProperty);
            }
        }

        public RootAddress MainPostAddress
        {
            get
            {
                if (!FieldManager.FieldExists(MainPostAddresseProperty))
                    LoadProperty(MainPostAddresseProperty, RootAddress.Create(AddressType.PostAddress, true, (POSettings)null));
                return GetProperty(MainPostAddresseProperty);
            }
        }

        public RootAddress MainVisitAddress
        {
            get
            {
                if (!FieldManager.FieldExists(MainVisitAddresseProperty))
                    LoadProperty(MainVisitAddresseProperty, RootAddress.Create(AddressType.VisitAddress, true, (POSettings)null));
                return GetProperty(MainVisitAddresseProperty);
            }
        }

        public RootAddress MainInvoiceAddress
        {
            get
            {
                if (!FieldManager.FieldExists(MainInvoiceAddresseProperty))
                    LoadProperty(MainInvoiceAddresseProperty, RootAddress.Create(AddressType.InvoiceAddress, true, (POSettings)null));
                return GetProperty(MainInvoiceAddresseProperty);
            }
        }

        public DiscountList Discounts
        {
            get
            {
                if (!FieldManager.FieldExists(DiscountsProperty))
                    LoadProperty(DiscountsProperty, DiscountList.CreateList(PrimaryReferenceType.Customer));
                return GetProperty(DiscountsProperty);
            }
        }

        public CustomerCatalogList CustomerCatalogs
        {
            get
            {
                // The new list receives the current CustomerId, which for an unsaved customer is
                // the negative id from the constructor.
                if (!FieldManager.FieldExists(CustomerCatalogsProperty))
                    LoadProperty(CustomerCatalogsProperty, CustomerCatalogList.NewCustomerCatalogList(ReadProperty(CustomerIdProperty), PrimaryReferenceType.Customer));
                return GetProperty(CustomerCatalogsProperty);
            }
        }

        public ContactDetailList ContactDetails
        {
            get
            {
                if (!FieldManager.FieldExists(ContactDetailsProperty))
                    LoadProperty(ContactDetailsProperty, ContactDetailList.NewContactDetailList());
                return GetProperty(ContactDetailsProperty);
            }
        }

        public PaymentModeRelationCollection PaymentModes
        {
            get
            {
                if (!FieldManager.FieldExists(PaymentModesProperty))
                    LoadProperty(PaymentModesProperty, PaymentModeRelationCollection.CreateNew());
                return GetProperty(PaymentModesProperty);
            }
        }

        public ContactPersonList ContactPersons
        {
            get
            {
                if (!FieldManager.FieldExists(ContactPersonsProperty))
                    LoadProperty(ContactPersonsProperty, ContactPersonList.NewContactPersonList());
                return GetProperty(ContactPersonsProperty);
            }
        }

        public Guid? NumberRangeId
        {
            get { return GetProperty(NumberRangeIdProperty); }
            set { SetProperty(NumberRangeIdProperty, value); }
        }

        
        /// <summary>
        /// Get / Set the value of Name
        /// </summary>
        /// <remarks>
        /// Customers name
        /// </remarks>
        /// <value>The Name.</value>
        public string Name
        {
            get { return GetProperty(NameProperty); }
            set 
            {
                // The old name is captured before SetProperty so that each main address still
                // carrying that old name can follow the change. Renaming "Old" to "New" updates a
                // post address named "Old" but leaves an invoice address named "Billing" as it is.
                // Reading the main addresses here creates any that are still missing.
                string Oldname = Name;
                SetProperty(NameProperty, value);
                if (this.MainDispatchAddress.Name == Oldname)
                    this.MainDispatchAddress.Name = value;
                if (this.MainPostAddress.Name == Oldname)
                    this.MainPostAddress.Name = value;
                if (this.MainInvoiceAddress.Name == Oldname)
                    this.MainInvoiceAddress.Name = value;
                if (this.MainVisitAddress.Name == Oldname)
                    this.MainVisitAddress.Name = value;
            }
        }
        
        public string NameShortSix
        {
            get
            {
                // Returns at most the first six characters: "Customer" gives "Custom", and "Abc"
                // stays "Abc".
                if (this.Name.Length > 6)
                {
                    return this.Name.Substring(0, 6);
                }
                else
                {
                    return this.Name.Substring(0, this.Name.Length);
                }
            }
        }

		/// <summary>
		/// Get / Set the value of NameAffex
		/// </summary>
        /// <remarks>
        /// Customers nameaffex
        /// </remarks>
        /// <value>The NameAffex.</value>
        public string NameAffex
        {
            get { return GetProperty(NameAffexProperty); }
            set {
                // Uses the same rule as Name: each main address whose NameAffex equals the old
                // value takes the new value, and the others keep their own.
                string Oldname = NameAffex;
                SetProperty(NameAffexProperty, value);
                if (this.MainDispatchAddress.NameAffex == Oldname)
                    this.MainDispatchAddress.NameAffex = value;
                if (this.MainPostAddress.NameAffex == Oldname)
                    this.MainPostAddress.NameAffex = value;
                if (this.MainInvoiceAddress.NameAffex == Oldname)
                    this.MainInvoiceAddress.NameAffex = value;
                if (this.MainVisitAddress.NameAffex == Oldname)
                    this.MainVisitAddress.NameAffex = value;
            }
        }
        /// <summary>
        /// Get / Set the value of SupplierNumber
        /// </summary>
        /// <value>The SupplierNumber.</value>
        public string SupplierNumber
        {
            get { return GetProperty(SupplierNumberProperty); }
            set { SetProperty(SupplierNumberProperty, value); }
        }

        /// <summary>
        /// Get / Set the value of Notice
        /// </summary>
        /// <remarks>
        /// Notice for Customer
        /// </remarks>
        /// <value>The Notice.</value>
        public string Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }

        
        /// <summary>
        /// Get / Set the value of Warning
        /// </summary>
        /// <remarks>
        /// Warning for Customer
        /// </remarks>
        /// <value>The Warning.</value>
        public string Warning
        {
            get { return GetProperty(WarningProperty); }
            set { SetProperty(WarningProperty, value); }
        }

        /// <summary>
        /// Gets Last Update from Database
        /// </summary>
        /// <value>The UpdateTime.</value>
        /// <remarks>
        /// Last Update from Database
        /// </remarks>
        public SmartDate UpdateTime { get { return GetProperty(UpdateTimeProperty); } }

        /// <summary>
        /// Gets Last Update from Database
        /// </summary>
        /// <value>The UpdateTime.</value>
        /// <remarks>
        /// Last Update from Database
        /// </remarks>
        public string UpdateTimeString { get { return UpdateTime.Text; } }

        /// <summary>
        /// Gets Insert Date
        /// </summary>
        /// <value>The DateInsert.</value>
        public SmartDate DateInsert { get { return GetProperty(DateInsertProperty); } }
        
        /// <summary>
        /// Gets DateInsert
        /// </summary>
        public string DateInsertString { get { return DateInsert.Text; } }

        /// <summary>
        /// Get / Set the value of SelfDefined1
        /// </summary>
        /// <remarks>
        /// Selfdefinedfield for Customer
        /// </remarks>
        /// <value>The SelfDefined1.</value>
        public string SelfDefined1
        {
            get { return GetProperty(SelfDefined1Property); }
            set { SetProperty(SelfDefined1Property, value); }
        }
        
        /// <summary>
        /// Get / Set the value of SelfDefined2
        /// </summary>
        /// <remarks>
        /// Selfdefinedfield for Customer
        /// </remarks>
        /// <value>The SelfDefined2.</value>
		public string SelfDefined2
		{
			get { return GetProperty(SelfDefined2Property); }
			set { SetProperty(SelfDefined2Property, value); }
		}
        
        /// <summary>
        /// Get / Set the value of SelfDefined3
        /// </summary>
        /// <remarks>
        /// Selfdefinedfield for Customer
        /// </remarks>
        /// <value>The SelfDefined3.</value>
		public string SelfDefined3
		{
			get { return GetProperty(SelfDefined3Property); }
			set { SetProperty(SelfDefined3Property, value); }
		}

		
		/// <summary>
		/// Get / Set the value of InvoiceCopyCount
		/// </summary>
        /// <value>The InvoiceCopyCount.</value>
        public byte InvoiceCopyCount
        {
            get { return GetProperty(InvoiceCopyCountProperty); }
            set { SetProperty(InvoiceCopyCountProperty, value); }
        }

		/// <summary>
		/// Get / Set the value of Language
		/// </summary>
        /// <value>The Language.</value>
        public Language Language
        {
            // Shares LanguageIdProperty with LanguageId, so setting either one changes both.
            get { return GetProperty<Language>(LanguageIdProperty); }
            set { SetProperty(LanguageIdProperty, value); }
        }

        /// <summary>
        /// Get / Set the value of isTemp
        /// </summary>
        public bool IsTemp
        {
            get { return GetProperty(IsTempProperty); }
            set { SetProperty(IsTempProperty, value); }
        }

        public Language LanguageId
        {
            get { return GetProperty<Language>(LanguageIdProperty); }
            set { SetProperty(LanguageIdProperty, value); }
        }

        
        private DeliveryTerm DeliveryTerm
        {
            get 
            {
                // Looks the term up by id on every read and gives null when no id is set.
                if (this.DeliveryTermId == null)
                return null; 
                return DeliveryTerm.GetById((long)this.DeliveryTermId);
            }
        }

		/// <summary>
		/// Gets or sets id of DeliveryTerm for this Customer.
		/// </summary>
        public long? DeliveryTermId
        {
            get 
            { 
                return GetProperty(DeliveryTermIdProperty); 
            }
            set 
            {
                // Null is allowed and clears the term. Zero and negative ids throw: -5 raises
                // ArgumentOutOfRangeException, and 3 is stored.
                if (value.HasValue && value.Value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Invalid Value");
                }
                
                SetProperty(DeliveryTermIdProperty, value);
            }
        }

        /// <summary>
        /// Get / Set the value of DispatchTypeId
        /// </summary>
        [Bindable(true)]
        public long? DispatchTypeId
        {
            get
            {
                return GetProperty(DispatchTypeIdProperty);
            }
            set
            {
                // Uses the same rule as DeliveryTermId: null clears the value and any id of zero
                // or less throws.
                if (value.HasValue && value.Value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Invalid Value");
                }
                SetProperty(DispatchTypeIdProperty, value);
            }
        }

        private DispatchType DispatchType
        {
            get
            {
                // Looks the dispatch type up by id on every read and gives null when no id is set.
                if (this.DispatchTypeId == null)
                    return null;
                return DispatchType.GetDispatchType((long)this.DispatchTypeId);
            }
        }
        
        /// <summary>
        /// Builds a new list on each call: the non-main addresses first, then post, dispatch, visit
        /// and invoice. Adding to or removing from the result does not change the customer, but the
        /// items are the same address objects, so editing them does.
        /// UpdateContactPersonIdsInAddresses and FillWithSupplierData use this list to rewrite
        /// ContactPersonId on every address.
        /// </summary>
        public RootAddressList AllAddresses
        {
            get
            {
                RootAddressList list = RootAddressList.Create();
                foreach (RootAddress address in this.Addresses)
                {
                    list.Add(address);
                }
                list.Add(this.MainPostAddress);
                list.Add(this.MainDispatchAddress);
                list.Add(this.MainVisitAddress);
                list.Add(this.MainInvoiceAddress);
                return list;
            }
        }

        public override PrimaryReferenceType PrimaryReferenceType
        {
            get { return PrimaryReferenceType.Customer; }
        }

        public long AgentId
        {
            get { return GetProperty(AgentIdProperty); }
            set { SetProperty(AgentIdProperty, value); }
        }

        /// <summary>
        /// Gets the street.
        /// </summary>
        /// <value>The street.</value>
        public string MainPostAddressStreet
        {
            get 
            {
                return this.MainPostAddress.Line1;
            }
        }
        /// <summary>
        /// Gets the street without number.
        /// </summary>
        /// <value>The street without number.</value>
        public string MainPostAddressStreetWithoutNumber
        {
            get
            {
                return this.MainPostAddress.Line1;
            }
        }

        /// <summary>
        /// Gets the street number.
        /// </summary>
        /// <value>The street number.</value>
        public string MainPostAddressStreetNumber
        {
            get
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Gets the post code.
        /// </summary>
        /// <value>The post code.</value>
        public string MainPostAddressPostCode
        {
            get { return this.MainPostAddress.PostCode; }
        }

        /// <summary>
        /// Gets the city.
        /// </summary>
        /// <value>The city.</value>
        public string MainPostAddressCity
        {
            get { return this.MainPostAddress.City; }
        }
        /// <summary>
        /// Gets the country.
        /// </summary>
        /// <value>The country.</value>
        public string MainPostAddressCountry
        {
            get
            {
                // The stored country value is passed through TranslatorClass, so the result is in
                // the translated form, not the raw stored value.
                return TranslatorClass.GetLanguageString(this.MainPostAddress.Country);
            }
        }

        /// <summary>
        /// Gets the name of the main contact person short.
        /// </summary>
        /// <value>The name of the main contact person short.</value>
        public string MainContactPersonShortName
        {
            get
            {
                // Uses the contact person at index 0, not the one flagged IsMain. With Salutation
                // "Mr", FirstName "A" and LastName "B" the result is "Mr A B". An empty list gives
                // "Unknown".
                string retVal = "Unknown";
                if (this.ContactPersons.Count > 0)
                {
                    retVal = this.ContactPersons[0].Salutation + " ";
                    retVal = retVal + this.ContactPersons[0].FirstName + " ";
                    retVal += this.ContactPersons[0].LastName;
                }
                return retVal;
            }
        }

        public string SalesTaxNumber
        {
            get
            {
                // The sales tax number is stored on the main invoice address, not on the customer
                // row, so it is saved with that address.
                return this.MainInvoiceAddress.SalesTax;
            }
            set
            {
                this.MainInvoiceAddress.SalesTax = value;
            }
        }
        public string DispatchTip
        {
            get
            {
                // Stored on the main dispatch address, so it is saved with that address.
                return this.MainDispatchAddress.DispatchTip;
            }
            set
            {
                this.MainDispatchAddress.DispatchTip = value;
            }
        }

        public bool IsStatemailSendingAllowed
        {
            get { return GetProperty(IsStatemailSendingAllowedProperty); }
            set { SetProperty(IsStatemailSendingAllowedProperty, value); }
        }

        public bool IsNewsletterSendingAllowed
        {
            get { return GetProperty(IsNewsletterSendingAllowedProperty); }
            set { SetProperty(IsNewsletterSendingAllowedProperty, value); }
        }

        public bool SaleTaxFree
        {
            get { return GetProperty(SaleTaxFreeProperty); }
            set { SetProperty(SaleTaxFreeProperty, value); }
        }

        
        public string AlternatePaymentDebitorSalesTaxNumber
        {
            get
            {
                // Also stored on the main dispatch address rather than on the customer row.
                return this.MainDispatchAddress.AlternatePaymentDebitorSalesTax;
            }
            set
            {
                this.MainDispatchAddress.AlternatePaymentDebitorSalesTax = value;
            }
        }

       

        public long? AdministrativUserId
        {
            get { return GetProperty(AdministrativUserIdProperty); }
            set { SetProperty(AdministrativUserIdProperty, value); }
        }

        public int OwnerReferenceType
        {
            // Returns the same value that the PrimaryReferenceType property reports, as an int.
            get { return (int)PrimaryReferenceType.Customer; }
        }

        public override long OwnerId
        {
            get
            {
                // Stays negative until the first insert returns the database id.
                return this.CustomerId;
            }
        }

        #endregion

        #region Overrides
        protected override object GetIdValue()
        {
            // CSLA uses this value as the object's identity, so two instances with the same
            // CustomerId count as the same object.
            return this.ReadProperty(CustomerIdProperty);
        }


		private void CreateUniqueId()
		{
			// Moves the shared counter to the next negative value and loads it as the id without
			// marking the object dirty.
			lastNewId--;
			this.LoadProperty(CustomerIdProperty, lastNewId);
		}

		/// <summary>
        /// Add Common Rule's
		/// </summary>
        private void AddCommonRules()
        {
            // Declares the field rules: CreditTotal at most 999999, a required Name of up to 80
            // characters, CurrencyId at least 1, a language, an AgentId other than zero, and the
            // length limits shown. Under CSLA's priority ordering, the priority 0 length checks
            // run before the priority 1 pattern and uniqueness checks on the same property.
            BusinessRules.AddRule(new MaxValue<int>(CreditTotalProperty, 999999));
			BusinessRules.AddRule(new Required(NameProperty));
			BusinessRules.AddRule(new MinValue<long>(CurrencyIdProperty, 1));
            BusinessRules.AddRule(new LanguageRequiredRule(LanguageIdProperty));
            BusinessRules.AddRule(new POMaxLength(NameProperty, 80));
            BusinessRules.AddRule(new NotZeroRule(AgentIdProperty, "AgentNotset"));
            BusinessRules.AddRule(new POMaxLength(NameAffexProperty, 80));
            BusinessRules.AddRule(new POMaxLength(SupplierNumberProperty, 20));
            BusinessRules.AddRule(new Required(UpdateTimeProperty));
            BusinessRules.AddRule(new Required(DateInsertProperty));
            BusinessRules.AddRule(new POMaxLength(SelfDefined1Property, 100));
            BusinessRules.AddRule(new POMaxLength(SelfDefined2Property, 100));
            BusinessRules.AddRule(new POMaxLength(SelfDefined3Property, 100));
            BusinessRules.AddRule(new POMaxLength(AccountingNumberProperty, 255));
            BusinessRules.AddRule(new POMaxLength(TaxIdProperty, 30));
            BusinessRules.AddRule(new CheckImportValuesRule(ImportSourceProperty));
            // Runs at priority 1, after CheckImportValuesRule at the default priority, on the same
            // ImportSource property.
            BusinessRules.AddRule(new ImportValuesAreUniqueRule(ImportSourceProperty){Priority = 1});
            BusinessRules.AddRule(new POMaxLength(BankAccountOwnerProperty, 255){Priority = 0});
            BusinessRules.AddRule(new POMaxLength(BankAccountIBANProperty, 34){Priority = 0});
            // The pattern is two letters, two digits, then up to 30 letters or digits. The whole
            // group is optional, so an empty value passes, and \z anchors the match at the true
            // end of the string. "DE12AB" passes and "1234" fails. The longest match, 2 + 2 + 30
            // characters, equals the 34-character length limit.
            BusinessRules.AddRule(new PORegExMatch(BankAccountIBANProperty, @"^([a-zA-Z]{2}[0-9]{2}[a-zA-Z0-9]{0,30}){0,1}\z"){Priority = 1});
            BusinessRules.AddRule(new POMaxLength(BankAccountBICProperty, 11){Priority = 0});
            // The pattern is six letters followed by either two or five letters or digits, so a
            // value has 8 or 11 characters, or is empty. "ABCDEF12" passes, and "ABCDEF123", with
            // nine characters, fails.
            BusinessRules.AddRule(new PORegExMatch(BankAccountBICProperty, @"^([a-zA-Z]{6}([a-zA-Z0-9]{2}|[a-zA-Z0-9]{5})){0,1}\z"){Priority = 1});
        }

        /// <summary>
        /// Add all BusinessRules 
		/// </summary>
        protected override void AddBusinessRules()
        {
            // CSLA calls this once per type to register the rules that apply to every instance.
            this.AddCommonRules();
        }
        #endregion

        #region Create //新建一个客户

        public static Customer NewCustomer()
        {
            try
            {
                // Goes through the parameterless DataPortal_Create, which is marked RunLocal and
                // so runs in the calling process.
                return DataPortal.Create<Customer>();
            }
            catch (DataPortalException)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the import source of customer.
        /// </summary>
        /// <value>The import source.</value>
        public ImportInformation ImportSource
        {
            // Set privately during create and fetch. Edits inside the ImportInformation object
            // reach the customer through OnChildChanged.
            get {  return GetProperty(ImportSourceProperty); }
            private set { SetProperty(ImportSourceProperty, value); }
        }

        
		[RunLocal]
		protected override void DataPortal_Create()
		{
			// BypassPropertyChecks turns off authorization and rule checks for each assignment
			// while the defaults are filled in. Rules are checked afterwards by
			// base.DataPortal_Create.
			using (this.BypassPropertyChecks)
			{
                this.SetDefaultValues();
                // The current user's id is used when that user is an agent; otherwise AgentId gets
                // the fixed value 2. Either way it is non-zero, as NotZeroRule requires.
                if (PromotionalOfficePrincipalBase.User != null && PromotionalOfficePrincipalBase.User.IsAgent)
                    this.AgentId = PromotionalOfficePrincipalBase.User.Id;
                else
                    this.AgentId = 2;
                this.ImportSource = ImportInformation.Create();
                // Adds five empty detail entries. PhoneNumber, EMailAddress, FaxNumber, HomePage
                // and SkypeName read and write them by type.
                this.ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Phone, true));
                this.ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.EMail, true));
                this.ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Fax, true));
                this.ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Homepage, true));
                this.ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Skype, true));
                // Adding the main contact person raises ItemAdded, and OnChildChanged copies the
                // customer's phone, fax, e-mail, which are still empty, and language into it. The
                // language copied is the one SetDefaultValues set above, so the defaults must come
                // first.
                ContactPerson cp = ContactPerson.NewContactPersonChild();
                cp.IsMain = true;
                this.ContactPersons.Add(cp);
				
			}
			// Runs after the defaults so that CSLA's base create checks the rules against the
			// filled-in values.
			base.DataPortal_Create();
		}

        private void SetDefaultValues()
        {
            // Reads the default company language from the settings. It then loads all four main
            // addresses built with those settings, replacing any that the lazy getters created
            // earlier.
            POSettings objSetting = POSettings.GetSettingObject(false);
            LanguageId = objSetting.GetLanugage("DefaultValues", "DefaultCompanyLanguage");
            this.LoadProperty(MainDispatchAddresseProperty, RootAddress.Create(AddressType.DispatchAddress, true, objSetting));
            this.LoadProperty(MainPostAddresseProperty, RootAddress.Create(AddressType.PostAddress, true, objSetting));
            this.LoadProperty(MainVisitAddresseProperty, RootAddress.Create(AddressType.VisitAddress, true, objSetting));
            this.LoadProperty(MainInvoiceAddresseProperty, RootAddress.Create(AddressType.InvoiceAddress, true, objSetting));
        }


		/// <summary>
		/// Carries the debitor number to the matching DataPortal_Fetch overload. The DataPortal
		/// chooses the overload by the criteria's type.
		/// </summary>
		[Serializable]
		protected class GetByDebitorNumberCriteria
		{
            public long DebitorNumber { get; private set; }

		    private GetByDebitorNumberCriteria() { }

            public GetByDebitorNumberCriteria(long debitorNumber)
		    {
		       DebitorNumber = debitorNumber;
		    }
		}

        /// <summary>
        /// Used both by the static DeleteCustomer and by DataPortal_DeleteSelf, so the two delete
        /// paths end in the same ExecuteDelete.
        /// </summary>
        [Serializable]
        protected class CustomerDeleteCriteria
        {
            private CustomerDeleteCriteria() { }

            public CustomerDeleteCriteria(long customerId)
            {
                CustomerId = customerId;
            }

            public long CustomerId { get; set; }
        }


        /// <summary>
        /// Its type steers DataPortal.Create to the DataPortal_Create overload that copies an
        /// existing customer.
        /// </summary>
        [Serializable]
        protected class CopyCustomerParameter
        {
            private CopyCustomerParameter() { }
            public CopyCustomerParameter(long customerId)
            {
                CustomerId = customerId;
            }

            public long CustomerId { get; set; }
        }

        /// <summary>
        /// Its type steers DataPortal.Create to the overload that builds a customer from a
        /// supplier.
        /// </summary>
        [Serializable]
        protected class CreateFromSupplierParameter
        {
            private CreateFromSupplierParameter() { }
            public CreateFromSupplierParameter(long supplierId)
            {
                SupplierId = supplierId;
            }

            public long SupplierId { get; set; }
        }


        public static Customer GetCustomer(long customerId)
        {
            // Does not translate DataPortalException, unlike the Guid and debitor number lookups,
            // which return null when the fetch throws DataNotFoundException.
            return DataPortal.Fetch<Customer>(new GetByIdCriteria(customerId));
        }

        public static Customer GetCustomer(Guid customerIdentifier)
        {
            try
            {
                // ExecuteFetch for a Guid throws DataNotFoundException when the first Read finds
                // no row, and that becomes a null return here. Any other business exception is
                // rethrown without its DataPortalException wrapper.
                return DataPortal.Fetch<Customer>(new GetByGuidCriteria(customerIdentifier));
            }
            catch (DataPortalException ex)
            {
                if (ex.BusinessException is DataNotFoundException)
                    return null;
                else
                    throw ex.BusinessException;
            }
        }


        public static Customer GetCustomerByDebitorNumber(long debitorNumber)
        {
            try
            {
                // Uses the same not-found handling as the Guid lookup: null when no row is found,
                // and the unwrapped business exception for anything else.
                return DataPortal.Fetch<Customer>(new GetByDebitorNumberCriteria(debitorNumber));
            }
            catch (DataPortalException ex)
            {
                if (ex.BusinessException is DataNotFoundException)
                    return null;
                else
                    throw ex.BusinessException;
            }
        }


        [RunLocal]
        protected void DataPortal_Create(CopyCustomerParameter parameter)
        {
            using (this.BypassPropertyChecks)
            {
                   // Fetches the full source customer first, then runs the normal create defaults,
                   // then copies over them. Fields that CopyCustomer skips therefore keep their
                   // fresh defaults.
                   Customer sourceCourtomer = Customer.GetCustomer(parameter.CustomerId);
                   this.DataPortal_Create();
                   this.CopyCustomer(sourceCourtomer);
            }
            base.DataPortal_Create();
        }

        /// <summary>
        /// Copies the editable master data but not DebitorNumber, IsActive, IsTemp,
        /// UstIdCheckDateTime, NumberRangeId, AccountingNumber, CustomerIdentifier or ImportSource,
        /// so the copy keeps its own new values for those. The assignments go through the public
        /// setters, including the ones that cascade into addresses and contact details.
        /// </summary>
        private void CopyCustomer(Customer source)
        {
            using (this.BypassPropertyChecks)
            {
                CreditTotal = source.CreditTotal;
                CreditUsed = source.CreditUsed;
                CurrencyId = source.CurrencyId;
                InvoiceCopyCount = source.InvoiceCopyCount;
                Language = source.Language;
                // The Name and NameAffex setters may push the value into main addresses that still
                // hold the old value. SetContent below overwrites those addresses anyway.
                Name = source.Name;
                NameAffex = source.NameAffex;
                Warning = source.Warning;
                Notice = source.Notice;
                SelfDefined1 = source.SelfDefined1;
                SelfDefined2 = source.SelfDefined2;
                SelfDefined3 = source.SelfDefined3;
                DispatchTypeId = source.DispatchTypeId;
                DeliveryTermId = source.DeliveryTermId;
                SupplierNumber = source.SupplierNumber;
                IsStatemailSendingAllowed = source.IsStatemailSendingAllowed;
                IsNewsletterSendingAllowed = source.IsNewsletterSendingAllowed;
                SaleTaxFree = source.SaleTaxFree;
                AdministrativUserId = source.AdministrativUserId;
                CollectiveInvoiceId = source.CollectiveInvoiceId;
                AlternatePaymentDebitorNumber = source.AlternatePaymentDebitorNumber;
                TaxId = source.TaxId;
                PhoneNumber = source.PhoneNumber;
                // The EMailAddress setter can derive HomePage from the mail domain when HomePage
                // is empty. The HomePage assignment two lines later then sets the source's own
                // value.
                EMailAddress = source.EMailAddress;
                FaxNumber = source.FaxNumber;
                HomePage = source.HomePage;
                SkypeName = source.SkypeName;
                AgentId = source.AgentId;
                BankAccountOwner = source.BankAccountOwner;
                BankAccountIBAN = source.BankAccountIBAN;
                BankAccountBIC = source.BankAccountBIC;
            }
            // Runs after the field copies, so each main address ends up with the source's content
            // whatever the Name cascade did to it.
            this.MainPostAddress.SetContent(source.MainPostAddress);
            this.MainInvoiceAddress.SetContent(source.MainInvoiceAddress);
            this.MainVisitAddress.SetContent(source.MainVisitAddress);
            this.MainDispatchAddress.SetContent(source.MainDispatchAddress);
            foreach (RootAddress details in source.Addresses)
            {

                this.Addresses.Add(details.CreateCopy());
            }
            // Removes the default main contact person that DataPortal_Create added, so that only
            // the source's contact persons remain.
            this.ContactPersons.Clear();

            // Suppression keeps the copied contact persons' own phone, fax, e-mail and language.
            // Otherwise the ItemAdded handling in OnChildChanged would overwrite them with the
            // customer's values.
            _suppressContactPersonDataCopy = true;
            foreach (ContactPerson details in source.ContactPersons)
            {
                this.ContactPersons.Add(details.CreateCopy());
            }
            _suppressContactPersonDataCopy = false;

            // Signs are copied by id. Each AddId changes the list and triggers the discount
            // pruning in CustomerAssignedCustomerSigns_ListChanged. Discounts is still empty at
            // this point, because signs are copied before discounts.
            foreach (ShowDescriptionAssignedItem info in source.CustomerAssignedCustomerSigns)
            {
                CustomerAssignedCustomerSigns.AddId(info.Id);
            }
            foreach (ShowDescriptionAssignedItem branch in source.CustomerAssignedBranchs)
            {
                // Branches and discounts are added as the source's own item objects. Addresses,
                // contact persons and catalogs go through CreateCopy, and payment modes through
                // PaymentModeRelation.Create.
                this.CustomerAssignedBranchs.Add(branch);
            }
            foreach (Discount discountInfo in source.Discounts)
            {
                this.Discounts.Add(discountInfo);
            }
            foreach (CustomerCatalog catalogInfo in source.CustomerCatalogs)
            {
                this.CustomerCatalogs.Add(catalogInfo.CreateCopy());
            }
            foreach (PaymentModeRelation relation in source.PaymentModes)
            {
                this.PaymentModes.Add(PaymentModeRelation.Create(relation));
            }
            foreach (ShowDescriptionAssignedItem priceGroupSign in source.CustomerAssignedPriceGroupSigns)
            {
                CustomerAssignedPriceGroupSigns.AddId(priceGroupSign.Id);
            }
            foreach (ShowDescriptionAssignedItem customerSelectableInfo in source.CustomerAssignedCustomerSelectableInfos)
            {
                CustomerAssignedCustomerSelectableInfos.AddId(customerSelectableInfo.Id);
            }
            foreach (ShowDescriptionAssignedItem secondaryCustomerSign in source.CustomerAssignedSecondaryCustomerSigns)
            {
                CustomerAssignedSecondaryCustomerSigns.AddId(secondaryCustomerSign.Id);
            }
            foreach (CustomerAssignedAutomaticDeliveryConditionItem acd in source.CustomerAssignedAutomaticDeliveryConditions)
            {
                // Automatic delivery conditions are copied by key, the same way signs are copied
                // by id.
                CustomerAssignedAutomaticDeliveryConditions.AddKey(acd.Key);
            }
            
        }

        [RunLocal]
        protected void DataPortal_Create(CreateFromSupplierParameter parameter)
        {
            using (this.BypassPropertyChecks)
            {
                // Loads the supplier first, then runs the normal create defaults, then fills in
                // the supplier's data. Credit, debitor number, agent and the other fields the fill
                // does not touch keep the defaults.
                Supplier sourceCourtomer = Supplier.GetSupplier(parameter.SupplierId);
                this.DataPortal_Create();
                this.FillWithSupplierData(sourceCourtomer);
            }
            base.DataPortal_Create();
        }

        /// <summary>
        /// Takes over the supplier's name, language, currency, notes, dispatch type, contact
        /// details, addresses and contact persons. The supplier's sales tax value moves into the
        /// customer's invoice address at the end.
        /// </summary>
        private void FillWithSupplierData(Supplier sourceSupplier)
        {
            using (this.BypassPropertyChecks)
            {
                CurrencyId = sourceSupplier.CurrencyId;
                Language = sourceSupplier.LanguageId;
                Name = sourceSupplier.Name;
                NameAffex = sourceSupplier.NameAffex;
                Warning = sourceSupplier.Warning;
                Notice = sourceSupplier.Notice;
                SelfDefined1 = sourceSupplier.SelfDefined1;
                SelfDefined2 = sourceSupplier.SelfDefined2;
                SelfDefined3 = sourceSupplier.SelfDefined3;
                DispatchTypeId = sourceSupplier.DispatchTypeId;
                PhoneNumber = sourceSupplier.PhoneNumber;
                EMailAddress = sourceSupplier.EMailAddress;
                FaxNumber = sourceSupplier.FaxNumber;
                HomePage = sourceSupplier.HomePage;
                SkypeName = sourceSupplier.SkypeName;
            }
            this.MainPostAddress.SetContent(sourceSupplier.MainPostAddress);
            // The main invoice address is filled from the supplier's post address, not from a
            // supplier invoice address.
            this.MainInvoiceAddress.SetContent(sourceSupplier.MainPostAddress);
            this.MainVisitAddress.SetContent(sourceSupplier.MainVisitAddress);
            this.MainDispatchAddress.SetContent(sourceSupplier.MainDispatchAddress);
            foreach (RootAddress details in sourceSupplier.Addresses)
            {

                this.Addresses.Add(details.CreateCopy());
            }
            this.ContactPersons.Clear();

            this._suppressContactPersonDataCopy = true;
            foreach (ContactPerson details in sourceSupplier.ContactPersons)
            {
                // Each supplier contact person is copied, and any of this customer's addresses
                // whose ContactPersonId equals the source contact's id is pointed at the copy's
                // id. If supplier contact 7 is copied as a contact with id X, every address
                // holding 7, main addresses included, now holds X.
                ContactPerson cp = details.CreateCopy();
                this.ContactPersons.Add(cp);

                foreach (RootAddress address in this.AllAddresses)
                {
                    if (address.ContactPersonId != null && address.ContactPersonId == details.ContactPersonId)
                    {
                        address.ContactPersonId = cp.ContactPersonId;
                    }
                } 
            }
            this._suppressContactPersonDataCopy = false;

            // Moves the sales tax value from the supplier's dispatch address into the customer's
            // invoice address, then clears it on the in-memory supplier object that was passed in.
            this.MainInvoiceAddress.SalesTax = sourceSupplier.MainDispatchAddress.SalesTax;
            sourceSupplier.MainDispatchAddress.SalesTax = string.Empty;
        }
		
		/// <summary>
		/// SqlException is turned into DataLayerException carrying the same message. PostFetch runs
		/// after the connection manager is disposed, so it works only on data already loaded.
		/// </summary>
		protected void DataPortal_Fetch(GetByIdCriteria criteria)
		{
            try
            {
                using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
                {
                    this.ExecuteFetch(cn.Connection, criteria);
                }
                this.PostFetch();
            }
            catch (SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
        }

        /// <summary>
        /// Handles SqlException the same way as the fetch by id. A debitor number with no matching
        /// row ends in DataNotFoundException from ExecuteFetch.
        /// </summary>
        protected void DataPortal_Fetch(GetByDebitorNumberCriteria criteria)
        {
            try
            {
                using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
                {
                    this.ExecuteFetch(cn.Connection, criteria);
                }
                this.PostFetch();
            }
            catch (SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
        }
		
		/// <summary>
		/// This overload has no SqlException handler, so database errors arrive as the raw
		/// SqlException.
		/// </summary>
		protected void DataPortal_Fetch(GetByGuidCriteria criteria)
		{
                using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
                {
                    this.ExecuteFetch(cn.Connection, criteria);
                }
                this.PostFetch();
        }

        private void PostFetch()
        {
            // The file system id was captured in FetchObject. An empty guid means no file system
            // is loaded.
            if (fileSystemId != Guid.Empty)
            {
                this.LoadProperty(FileSystemProperty, CustomerFileSystem.FetchCustomerFileSystem(fileSystemId, this));
            }
            // When the company can use the InvoicingExport right, SaleTaxFree is forced to false.
            // This goes through the setter after MarkOld, so a customer stored as tax-free comes
            // back with false as a pending change.
            if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.InvoicingExport))
            {
                this.SaleTaxFree = false;
            }
        }


        /// <summary>
        /// Runs the prepared details procedure with the customer id and reads its first row.
        /// FetchChildren then continues on the same reader with the later result sets.
        /// </summary>
        private void ExecuteFetch(SqlConnection cn, GetByIdCriteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLCustomer.GetById.PrepareSqlCommand(cm);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Customer_GetDetailsByIdParameter.CustomerId), criteria.PrimaryId);
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    dr.Read();
                    this.FetchObject(dr);
                    this.FetchChildren(dr);
                }
            }
        }

        private void ExecuteFetch(SqlConnection cn, GetByDebitorNumberCriteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                // Looks up the customer id for the debitor number in CustomerListView, then runs
                // the same details procedure. The result sets therefore have the same shape as the
                // fetch by id, and FetchObject and FetchChildren read them unchanged.
                cm.CommandText = @"
DECLARE @CustomerId BIGINT
SELECT @CustomerId = [CustomerListView].[CustomerId] FROM [CustomerListView] WHERE [CustomerListView].[DebitorNumber] = @DebitorNumber
EXEC [CSLA_Customer_GetDetailsById] @CustomerId";
                cm.Parameters.Add("@DebitorNumber", SqlType.BigInt).Value = criteria.DebitorNumber;
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // A debitor number without a customer gives no first row, and that becomes
                    // DataNotFoundException, which GetCustomerByDebitorNumber turns into null.
                    if (dr.Read() == false)
                        throw new DataNotFoundException();
                    this.FetchObject(dr);
                    this.FetchChildren(dr);
                }
            }
        }
        
        private void ExecuteFetch(SqlConnection cn, GetByGuidCriteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                // Looks up the customer id through the CustomerIdentifier column, then runs the
                // same details procedure as the other two fetches.
                cm.CommandText = @"
DECLARE @CustomerId BIGINT
SELECT @CustomerId = [CustomerId] FROM [Customer] WHERE [Customer].[CustomerIdentifier] = @Identifier
EXEC [CSLA_Customer_GetDetailsById] @CustomerId";
                cm.Parameters.Add("@Identifier", SqlType.UniqueIdentifier).Value = criteria.Identifier;
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    if (dr.Read() == false)
                        throw new DataNotFoundException();
                    this.FetchObject(dr);
                    this.FetchChildren(dr);
                }
            }
        }

        
		/// <summary>
		/// Captured from the first row in FetchObject and used only in PostFetch to load the file
		/// system.
		/// </summary>
		private Guid fileSystemId;

		/// <summary>
		/// Reads the details procedure's first result set by column position, so any change in that
		/// procedure's column order must be mirrored here. Notice comes from ordinal 7 and Warning
		/// from ordinal 8. Some values are assigned through setters, such as ImportSource, AgentId
		/// and the bank fields. The dirty state this causes is cleared by MarkOld at the end of
		/// FetchChildren.
		/// </summary>
		private void FetchObject(SafeDataReader dr)
		{
			using (this.BypassPropertyChecks)
			{
					this.LoadProperty(CustomerIdProperty, dr.GetInt64(0));
                    this.LoadProperty(DebitorNumberProperty, dr.GetInt64(1));
					this.LoadProperty(NameProperty, dr.GetString(2));
					this.LoadProperty(NameAffexProperty, dr.GetString(3));
					this.LoadProperty(SupplierNumberProperty, dr.GetString(4));
					this.LoadProperty(CreditTotalProperty, dr.GetInt32(5));
					this.LoadProperty(CreditUsedProperty, dr.GetDecimal(6));
					this.LoadProperty(WarningProperty, dr.GetString(8));
					this.LoadProperty(NoticeProperty, dr.GetString(7));
					this.LoadProperty(UpdateTimeProperty, dr.GetSmartDate(9));
					this.LoadProperty(DateInsertProperty, dr.GetSmartDate(10));
					this.LoadProperty(IsActiveProperty, dr.GetBoolean(11));
					this.LoadProperty(SelfDefined1Property, dr.GetString(12));
					this.LoadProperty(SelfDefined2Property, dr.GetString(13));
					this.LoadProperty(SelfDefined3Property, dr.GetString(14));
					this.LoadProperty(InvoiceCopyCountProperty, dr.GetByte(15));
					this.LoadProperty(CurrencyIdProperty, dr.GetInt32(16)); 
					// The stored language is a string code, which is turned into a Language object
					// through Language.GetLanguage.
					this.LoadProperty(LanguageIdProperty, Language.GetLanguage(dr.GetString(18)));
					this.LoadProperty(IsTempProperty, dr.GetBoolean(19)); 
                    this.LoadProperty(UstIdCheckDateTimeProperty, dr.GetSmartDate(22));
                    this.LoadProperty(IsStatemailSendingAllowedProperty, dr.GetBoolean(23));
                    this.LoadProperty(IsNewsletterSendingAllowedProperty, dr.GetBoolean(24));
                    this.LoadProperty(SaleTaxFreeProperty, dr.GetBoolean(25));
                    // SafeDataReader.GetValue gives null for a database NULL, so a missing
                    // administrative user loads as a null long?. The same holds for ordinals 30,
                    // 31 and 38 below.
                    this.LoadProperty(AdministrativUserIdProperty, dr.GetValue(26));
                    // The raw row version bytes, which AddUpdateParameters sends back on the next
                    // update.
                    this.timestamp = (byte[])dr[27];
                    this.fileSystemId = dr.GetGuid(28);
                    this.LoadProperty(TaxIdProperty, dr.GetString(29));
                    LoadProperty(DispatchTypeIdProperty, dr.GetValueOrDefault<long?>(32));
                    LoadProperty(DeliveryTermIdProperty, dr.GetValueOrDefault<long?>(33));
                    // Taken after the debitor number is loaded. From then on it gates the
                    // DebitorNumber setter, and the save code compares against it to decide
                    // whether to run UpdateDebitNumber.
                    this.debitorNumberOld = this.ReadProperty(DebitorNumberProperty);
                    this.LoadProperty(CollectiveInvoiceIdProperty, dr.GetValue(30));
                    this.LoadProperty(AlternatePaymentDebitorNumberProperty, dr.GetValue(31));
                    // Built from the import source id at ordinal 35 and the extern id string at
                    // ordinal 34.
                    this.ImportSource = ImportInformation.Fetch(dr.GetInt32(35), dr.GetString(34));
                    this.AgentId = dr.GetInt64(36);
                    this.CustomerIdentifier = dr.GetGuid(37);
                    this.NumberRangeId = (Guid?)dr.GetValue(38);
                    AccountingNumber = dr.GetString(39);
                    BankAccountOwner = dr.GetString(40);
                    BankAccountIBAN = dr.GetString(41);
                    BankAccountBIC = dr.GetString(42);
			}
		}

		/// <summary>
		/// Each NextResult moves to the next result set of the details procedure. The order below
		/// must match that procedure: main addresses, other addresses, contact details, customer
		/// signs, branches, discounts, catalogs, payment modes, secondary signs, selectable infos,
		/// automatic delivery conditions, price group signs, contact persons.
		/// </summary>
		private void FetchChildren(SafeDataReader dr)
		{
			//Addresses
            dr.NextResult();
            // The first child result set holds the main addresses. For each of the four types, the
            // one carrying the main flag true is picked out of it.
            RootAddressList addressList = RootAddressList.FetchList(dr);
            LoadProperty(MainDispatchAddresseProperty, addressList.GetAddress(AddressType.DispatchAddress, true));
            LoadProperty(MainPostAddresseProperty, addressList.GetAddress(AddressType.PostAddress, true));
            LoadProperty(MainVisitAddresseProperty, addressList.GetAddress(AddressType.VisitAddress, true));
            LoadProperty(MainInvoiceAddresseProperty, addressList.GetAddress(AddressType.InvoiceAddress, true));
            dr.NextResult();
            // The next result set holds the addresses that are not main addresses.
            this.LoadProperty(AddressesProperty, RootAddressList.FetchList(dr));
            //ContactDetails
            dr.NextResult();
            this.LoadProperty(ContactDetailsProperty, ContactDetailList.GetContactDetailList(dr));
            //Signs
            dr.NextResult();
            this.LoadProperty(CustomerAssignedCustomerSignsProperty, ShowDescriptionAssignedList.FetchList(dr, ShowDescriptionSourceEnum.CustomerSign));
            dr.NextResult(); //Branches
            this.LoadProperty(CustomerAssignedBranchsProperty, ShowDescriptionAssignedList.FetchList(dr, ShowDescriptionSourceEnum.Branch));
            //Discounts
            dr.NextResult();
            this.LoadProperty(DiscountsProperty, DiscountList.GetChildList(PrimaryReferenceType.Customer, dr));
            //CustomerCatalogs
            dr.NextResult();
            LoadProperty(CustomerCatalogsProperty, CustomerCatalogList.GetCustomerCatalogList(this.ReadProperty(CustomerIdProperty), PrimaryReferenceType.Customer, dr));
            dr.NextResult(); //PaymentModes
            this.LoadProperty(PaymentModesProperty, PaymentModeRelationCollection.Load(dr));
            //CustomerAssignedSecondaryCustomerSigns
            dr.NextResult();
            this.LoadProperty(CustomerAssignedSecondaryCustomerSignsProperty, ShowDescriptionAssignedList.FetchList(dr, ShowDescriptionSourceEnum.SecondaryCustomerSign));
            //CustomerAssignedCustomerSelectableInfos
            dr.NextResult();
            this.LoadProperty(CustomerAssignedCustomerSelectableInfosProperty, ShowDescriptionAssignedList.FetchList(dr, ShowDescriptionSourceEnum.CustomerSelectableInfo));
            //CustomerAssignedAutomatciDeliveryConditions
            dr.NextResult();
            this.LoadProperty(CustomerAssignedAutomaticDeliveryConditionsProperty, CustomerAssignedAutomaticDeliveryConditionList.FetchList(dr));
            //CustomerAssignedPriceGroupSigns
            dr.NextResult();
            this.LoadProperty(CustomerAssignedPriceGroupSignsProperty, ShowDescriptionAssignedList.FetchList(dr, ShowDescriptionSourceEnum.PriceGroupSign));
            //ContactPersons
            dr.NextResult();
            this.LoadProperty(ContactPersonsProperty, ContactPersonList.GetContactPersonList(dr));
            
			// Marks the whole object as not new and not dirty after everything is loaded. This
			// also undoes the dirty state caused by the setters called in FetchObject.
			MarkOld();

		}


		/// <summary>
		/// All three steps run in one TransactionScope: the customer row, then the children, which
		/// need the new CustomerId, then the debitor number. A failure in any of them rolls back
		/// the whole insert.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
            try
            {
                using(this.BypassPropertyChecks)
                using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
                {
                    this.ExecuteInsert(cn.Connection);
                    this.UpdateChildren(cn.Connection);
                    // debitorNumberOld is 0 for a new customer, so this runs whenever a number was
                    // assigned before the first save. If DebitorNumber is 5000, then 5000 differs
                    // from 0 and UpdateDebitNumber runs with it.
                    if (debitorNumberOld != this.ReadProperty(DebitorNumberProperty))
                    {
                        try
                        {
                            using(SqlCommand cm = cn.Connection.CreateCommand())
                            {
                                SQLCustomer.UpdateDebitNumber.PrepareSqlCommand(cm);
                                cm.Parameters.Add("CustomerId", SqlType.BigInt).Value = this.ReadProperty(CustomerIdProperty);
                                cm.Parameters.Add("DebitorNumber", SqlType.BigInt).Value = this.ReadProperty(DebitorNumberProperty);
                                cm.ExecuteNonQuery();
                            }
                        }
                        catch (SqlException ex)
                        {
                            // A SqlException whose message contains "60001" becomes
                            // DebitorNumberAlreadyExistsException, with the number formatted in
                            // the invariant culture. Any other SqlException is rethrown, and the
                            // outer catch wraps it in DataLayerException.
                            if (ex.Message.Contains("60001"))
                                throw new DebitorNumberAlreadyExistsException(this.ReadProperty(DebitorNumberProperty).ToString(CultureInfo.InvariantCulture));
                            else
                                throw;
                        }
                        catch (InvalidOperationException ex)
                        {
                            // InvalidOperationException is checked for the same message text. When
                            // the text is absent it propagates unchanged, because the outer catch
                            // handles only SqlException.
                            if (ex.Message.Contains("60001"))
                                throw new DebitorNumberAlreadyExistsException(this.ReadProperty(DebitorNumberProperty).ToString(CultureInfo.InvariantCulture));
                            else
                                throw;
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
		}


        private void ExecuteInsert(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLCustomer.CreateNew.PrepareSqlCommand(cm);
                this.AddInsertParameters(cm);
                cm.ExecuteNonQuery();
                // Both outputs are read after ExecuteNonQuery. The parameter names must match the
                // output parameters declared in AddInsertParameters.
                this.timestamp = (byte[])cm.Parameters["Timestamp"].Value;
                this.LoadProperty(CustomerIdProperty, (Int64)cm.Parameters["CustomerId"].Value);
                // The created event is published right after the row insert, before the children
                // and debitor number are saved, while the transaction is still open.
                CustomerCreatedEvent evt = ServiceBusEventFactory.CreateEvent<CustomerCreatedEvent>();
                evt.CustomerId = this.CustomerId;
                ServiceBusHelper.Publish(evt);
            }
        }

        private void AddInsertParameters(SqlCommand cm)
		{
            using (this.BypassPropertyChecks)
            {
				// Values are read with ReadProperty, and nullable ids are mapped to DBNull.Value,
				// so a null property is sent as a database null.
				cm.Parameters.Add("Name", SqlType.VarChar).Value = this.ReadProperty(NameProperty);
				cm.Parameters.Add("LanguageId", SqlType.VarChar, 15).Value = this.ReadProperty(LanguageIdProperty);
				cm.Parameters.Add("IsTemp", SqlType.Bit).Value = this.ReadProperty(IsTempProperty);
				cm.Parameters.Add("CurrencyId", SqlType.BigInt).Value = this.ReadProperty(CurrencyIdProperty);
                cm.Parameters.Add("NameAffex", SqlType.VarChar).Value = this.ReadProperty(NameAffexProperty);
                cm.Parameters.Add("SupplierNumber", SqlType.VarChar).Value = this.ReadProperty(SupplierNumberProperty);
                cm.Parameters.Add("Notice", SqlType.VarChar).Value = this.ReadProperty(NoticeProperty);
                cm.Parameters.Add("Warning", SqlType.VarChar).Value = this.ReadProperty(WarningProperty);
                cm.Parameters.Add("SelfDefined1", SqlType.VarChar).Value = this.ReadProperty(SelfDefined1Property);
                cm.Parameters.Add("SelfDefined2", SqlType.VarChar).Value = this.ReadProperty(SelfDefined2Property);
                cm.Parameters.Add("SelfDefined3", SqlType.VarChar).Value = this.ReadProperty(SelfDefined3Property);
                cm.Parameters.Add("CreditTotal", SqlType.Int).Value = this.ReadProperty(CreditTotalProperty);
                cm.Parameters.Add("InvoiceCopyCount", SqlType.Int).Value = this.ReadProperty(InvoiceCopyCountProperty);
                cm.Parameters.Add("IsActive", SqlType.Bit).Value = this.ReadProperty(IsActiveProperty);
                cm.Parameters.Add("IsStatemailSendingAllowed", SqlType.Bit).Value = this.ReadProperty(IsStatemailSendingAllowedProperty);
                cm.Parameters.Add("IsNewsletterSendingAllowed", SqlType.Bit).Value = this.ReadProperty(IsNewsletterSendingAllowedProperty);
                cm.Parameters.Add("SaleTaxFree", SqlType.Bit).Value = this.ReadProperty(SaleTaxFreeProperty);
                cm.Parameters.Add("AdministrativUserId", SqlType.BigInt).Value = (object)AdministrativUserId ?? DBNull.Value;
                cm.Parameters.Add("AgentId", SqlType.BigInt).Value = this.ReadProperty(AgentIdProperty);
                cm.Parameters.Add("DeliveryTermId", SqlType.BigInt).Value = (object)this.DeliveryTermId ?? DBNull.Value;
                cm.Parameters.Add("DispatchTypeId", SqlType.BigInt).Value = (object)this.DispatchTypeId ?? DBNull.Value;
                cm.Parameters.Add("UstIdCheckDateTime", SqlType.DateTime).Value = this.ReadProperty(UstIdCheckDateTimeProperty).DBValue;
                cm.Parameters.Add("TaxId", SqlType.VarChar).Value = this.TaxId;
                cm.Parameters.Add("CollectiveInvoiceId", SqlType.Int).Value = (object)this.CollectiveInvoiceId ?? DBNull.Value;
                cm.Parameters.Add("AlternatePaymentDebitorNumber", SqlType.BigInt).Value = (object)AlternatePaymentDebitorNumber ?? DBNull.Value;
                POSettings oSetting = POSettings.GetSettingObject(false);
                // The flag is true only when the setting is on and no debitor number is set. With
                // the setting on and DebitorNumber 0 it is true; if the user entered 5000 it is
                // false, and DataPortal_Insert sets 5000 through UpdateDebitNumber instead.
                cm.Parameters.Add("CreateDebitorNumber", SqlType.Bit).Value = oSetting.GetSettingBool("DefaultValues", "CustomerNumberOnCreate") && this.DebitorNumber == 0;
                // Extern id and import source id come from the ImportSource child, which
                // DataPortal_Create always creates.
                cm.Parameters.Add("ExternId", SqlType.NVarChar, 75).Value = this.ImportSource.ExternId;
                cm.Parameters.Add("ImportSourceId", SqlType.Int).Value = this.ImportSource.ImportSourceId;
                cm.Parameters.Add("NumberRangeId", SqlType.UniqueIdentifier).Value = (object)NumberRangeId ?? DBNull.Value;
                cm.Parameters.Add("AccountingNumber", SqlType.VarChar,255).Value = AccountingNumber;
                cm.Parameters.Add("BankAccountOwner", SqlType.VarChar,255).Value = BankAccountOwner;
                cm.Parameters.Add("BankAccountIBAN", SqlType.VarChar,34).Value = BankAccountIBAN;
                cm.Parameters.Add("BankAccountBIC", SqlType.VarChar,11).Value = BankAccountBIC;
                
                // The names "Timestamp" and "CustomerId" must match what ExecuteInsert reads back
                // after execution.
                cm.Parameters.Add("Timestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
                cm.Parameters.Add("CustomerId", SqlType.BigInt).Direction = ParameterDirection.Output;
            }
		}
		
		/// <summary>
		/// Uses one TransactionScope for the row update, the children and the debitor number
		/// change.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
            try
            {
                using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
                {
                    // In CSLA, IsDirty also counts dirty children, so a change that touches only a
                    // child still resends the customer row and gets a new timestamp.
                    if (this.IsDirty)
                    {
                        this.ExecuteUpdate(cn.Connection);
                    }
                    // Children are passed on every update. Each child update decides for itself
                    // whether it has anything to write.
                    this.UpdateChildren(cn.Connection);
                    try
                    {
                        if (debitorNumberOld != this.ReadProperty(DebitorNumberProperty))
                        {
                            using (SqlCommand cm = cn.CreateCommand())
                            {
                                SQLCustomer.UpdateDebitNumber.PrepareSqlCommand(cm);
                                cm.Parameters.Add("CustomerId", SqlType.BigInt).Value = this.ReadProperty(CustomerIdProperty);
                                cm.Parameters.Add("DebitorNumber", SqlType.BigInt).Value = this.ReadProperty(DebitorNumberProperty);
                                cm.ExecuteNonQuery();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch takes any exception from the debitor number step. A message
                        // containing "60001" becomes DebitorNumberAlreadyExistsException, and
                        // everything else is wrapped in POExceptionBase with key
                        // "DebitnumberAlreadySet". A SqlException raised here therefore never
                        // reaches the outer DataLayerException catch.
                        if (ex.Message.Contains("60001"))
                            throw new DebitorNumberAlreadyExistsException(this.ReadProperty(DebitorNumberProperty).ToString(CultureInfo.InvariantCulture));
                        else
                            throw new POExceptionBase("DebitnumberAlreadySet", ex);
                    }
                }
            }
            catch (SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
        }

		private void ExecuteUpdate(SqlConnection cn)
		{
			using (SqlCommand cm = cn.CreateCommand())
			{
                SQLCustomer.Update.PrepareSqlCommand(cm);
                this.AddUpdateParameters(cm);
				cm.ExecuteNonQuery();
                // The returned timestamp replaces the one that was sent, so the next update sends
                // the current row version. The id is reloaded from NewCustomerId.
                this.timestamp = (byte[])cm.Parameters["NewTimestamp"].Value;
                this.LoadProperty(CustomerIdProperty, (Int64)cm.Parameters["NewCustomerId"].Value);
                CustomerUpdatedEvent evt = ServiceBusEventFactory.CreateEvent<CustomerUpdatedEvent>();
                evt.CustomerId = this.CustomerId;
                ServiceBusHelper.Publish(evt);
			}
		}
		
		private void AddUpdateParameters(SqlCommand cm)
		{
            using (this.BypassPropertyChecks)
            {
                cm.Parameters.Add("CustomerId", SqlType.BigInt).Value = this.ReadProperty(CustomerIdProperty);
                // The row version from the last fetch or save.
                cm.Parameters.Add("timestamp", SqlType.Timestamp).Value = timestamp;
                cm.Parameters.Add("Name", SqlType.VarChar).Value = this.ReadProperty(NameProperty);
                cm.Parameters.Add("LanguageId", SqlType.VarChar, 15).Value = this.ReadProperty(LanguageIdProperty);
                cm.Parameters.Add("IsTemp", SqlType.Bit).Value = this.ReadProperty(IsTempProperty);
                cm.Parameters.Add("CurrencyId", SqlType.Int).Value = this.ReadProperty(CurrencyIdProperty);
                cm.Parameters.Add("NameAffex", SqlType.VarChar).Value = this.ReadProperty(NameAffexProperty);
                cm.Parameters.Add("SupplierNumber", SqlType.VarChar).Value = this.ReadProperty(SupplierNumberProperty);
                cm.Parameters.Add("Notice", SqlType.VarChar).Value = this.ReadProperty(NoticeProperty);
                cm.Parameters.Add("Warning", SqlType.VarChar).Value = this.ReadProperty(WarningProperty);
                cm.Parameters.Add("SelfDefined1", SqlType.VarChar).Value = this.ReadProperty(SelfDefined1Property);
                cm.Parameters.Add("SelfDefined2", SqlType.VarChar).Value = this.ReadProperty(SelfDefined2Property);
                cm.Parameters.Add("SelfDefined3", SqlType.VarChar).Value = this.ReadProperty(SelfDefined3Property);
                cm.Parameters.Add("CreditTotal", SqlType.Int).Value = this.ReadProperty(CreditTotalProperty);
                cm.Parameters.Add("InvoiceCopyCount", SqlType.Int).Value = this.ReadProperty(InvoiceCopyCountProperty);
                cm.Parameters.Add("IsActive", SqlType.Bit).Value = this.ReadProperty(IsActiveProperty);
                cm.Parameters.Add("IsStatemailSendingAllowed", SqlType.Bit).Value = this.ReadProperty(IsStatemailSendingAllowedProperty);
                cm.Parameters.Add("IsNewsletterSendingAllowed", SqlType.Bit).Value = this.ReadProperty(IsNewsletterSendingAllowedProperty);
                cm.Parameters.Add("SaleTaxFree", SqlType.Bit).Value = this.ReadProperty(SaleTaxFreeProperty);
                cm.Parameters.Add("AdministrativUserId", SqlType.BigInt).Value = (object)AdministrativUserId ?? DBNull.Value;
                cm.Parameters.Add("UstIdCheckDateTime", SqlType.DateTime).Value = this.ReadProperty(UstIdCheckDateTimeProperty).DBValue;
                // The value returned by Check is written back through the setter. That setter
                // throws for zero or less, so Check must return null or a positive id, and the
                // property itself can change during a save.
                this.DispatchTypeId = DispatchType.Check(DispatchTypeId);
                cm.Parameters.Add("DispatchTypeId", SqlType.BigInt).Value = (object)this.DispatchTypeId ?? DBNull.Value;
                this.DeliveryTermId = DeliveryTerm.Check(DeliveryTermId);
                cm.Parameters.Add("DeliveryTermId", SqlType.BigInt).Value = (object)this.DeliveryTermId ?? DBNull.Value;
                cm.Parameters.Add("TaxId", SqlType.VarChar).Value = this.TaxId;
                cm.Parameters.Add("CollectiveInvoiceId", SqlType.Int).Value = (object)this.CollectiveInvoiceId ?? DBNull.Value;
                cm.Parameters.Add("AlternatePaymentDebitorNumber", SqlType.BigInt).Value = (object)AlternatePaymentDebitorNumber ?? DBNull.Value;
                cm.Parameters.Add("AgentId", SqlType.BigInt).Value = this.ReadProperty(AgentIdProperty);
                cm.Parameters.Add("NumberRangeId", SqlType.UniqueIdentifier).Value = (object)NumberRangeId ?? DBNull.Value;
                cm.Parameters.Add("AccountingNumber", SqlType.VarChar, 255).Value = AccountingNumber;
                cm.Parameters.Add("BankAccountOwner", SqlType.VarChar, 255).Value = BankAccountOwner;
                cm.Parameters.Add("BankAccountIBAN", SqlType.VarChar, 34).Value = BankAccountIBAN;
                cm.Parameters.Add("BankAccountBIC", SqlType.VarChar, 11).Value = BankAccountBIC;
                
                // Output parameters read back in ExecuteUpdate under these exact names.
                cm.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
                cm.Parameters.Add("NewCustomerId", SqlType.BigInt).Direction = ParameterDirection.Output;
            }
		}

        /// <summary>
        /// The order matters. Contact persons must be saved before
        /// UpdateContactPersonIdsInAddresses rewrites address references, and that must happen
        /// before FieldManager.UpdateChildren saves the addresses.
        /// </summary>
        private void UpdateChildren(SqlConnection cn)
        {
            this.ImportSource.MarkAsOld();
            DataPortal.UpdateChild(this.ContactDetails, cn, this);
            DataPortal.UpdateChild(this.Discounts, cn, this);
            DataPortal.UpdateChild(this.CustomerCatalogs, cn, this);
            // The parent is passed before the connection here, while the other explicit child
            // updates pass the connection first.
            DataPortal.UpdateChild(this.PaymentModes, this, cn);
            // Guarantees at least one contact person on save. AddNew raises ItemAdded, so
            // OnChildChanged copies phone, fax and e-mail into the new contact person, and its
            // language is then set from the customer.
            if (this.ContactPersons.Count == 0)
            {
                ContactPerson cp = this.ContactPersons.AddNew();
                cp.LanguageId = this.ReadProperty(LanguageIdProperty);
            }
            DataPortal.UpdateChild(this.ContactPersons, cn, this);
            // Runs after contact persons are saved, so that each address's ContactPersonId is
            // mapped from the contact person's earlier id to its saved one.
            this.UpdateContactPersonIdsInAddresses();
            
            // Passes the connection and the customer to the remaining child fields, such as the
            // main addresses, the address list and the assigned sign, branch and condition lists.
            this.FieldManager.UpdateChildren(new object[] { cn, this });
        }

        private void UpdateContactPersonIdsInAddresses()
        {
            // Covers the main addresses as well as the others, through the combined AllAddresses
            // list.
            foreach (RootAddress address in this.AllAddresses)
            {
                this.UpdateContactPersonIdsInAddress(address);
            }
        }

        private void UpdateContactPersonIdsInAddress(RootAddress address)
        {
            // Addresses without a contact person are left as they are. For the others,
            // GetContactPersonIdOldNumber supplies the id to store.
            if (address.ContactPersonId != null)
            {
                address.ContactPersonId =  this.ContactPersons.GetContactPersonIdOldNumber((long)address.ContactPersonId);
            }
        }

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_DeleteSelf()
		{
            // Deletes by the current CustomerId through the same path as the static
            // DeleteCustomer.
            DataPortal_Delete(new CustomerDeleteCriteria(this.ReadProperty(CustomerIdProperty)));
		}
		
		[Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(CustomerDeleteCriteria criteria)
		{
            // Any SqlException from the delete becomes DataLayerException with the same message.
            try
            {
                using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
                {
                    this.ExecuteDelete(cn.Connection, criteria);
                }
            }
            catch (SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
		}
		
        protected void ExecuteDelete(SqlConnection cn, CustomerDeleteCriteria criteria)
		{
			using (SqlCommand cm = cn.CreateCommand())
			{
                SQLCustomer.Delete.PrepareSqlCommand(cm);
                cm.Parameters.Add("CustomerId", SqlType.BigInt).Value = criteria.CustomerId;
				cm.ExecuteNonQuery();
			}
		}

        /// <summary>
        /// Holds the debitor number as read from the database, or 0 for a new customer. It decides
        /// whether the DebitorNumber setter accepts a value and whether a save runs
        /// UpdateDebitNumber.
        /// </summary>
        private long debitorNumberOld;
		#endregion

		#region FieldManagers
		public string PhoneNumber
		{
			// Contact details are not registered properties; the value lives in the ContactDetails
			// entry of the matching type. Each setter writes and raises PropertyChanged only when
			// the value really differs.
			get { return this.ContactDetails.GetContactDetail(ContactDetailType.Phone).Value; }
			set 
			{
                if (this.ContactDetails.GetContactDetail(ContactDetailType.Phone).Value != value)
                {
                    this.ContactDetails.GetContactDetail(ContactDetailType.Phone).Value = value;
                    this.OnPropertyChanged("PhoneNumber");
                }
			}
		}

		public string FaxNumber
		{
			get { return this.ContactDetails.GetContactDetail(ContactDetailType.Fax).Value; }
			set 
			{
                if (this.ContactDetails.GetContactDetail(ContactDetailType.Fax).Value != value)
                {
                    this.ContactDetails.GetContactDetail(ContactDetailType.Fax).Value = value;
                    this.OnPropertyChanged("FaxNumber");
                }
			}
		}

        public string SkypeName
        {
            get { return this.ContactDetails.GetContactDetail(ContactDetailType.Skype).Value; }
            set
            {
                if (this.ContactDetails.GetContactDetail(ContactDetailType.Skype).Value != value)
                {
                    this.ContactDetails.GetContactDetail(ContactDetailType.Skype).Value = value;
                    this.OnPropertyChanged("SkypeName");
                }
            }
        }

		public string EMailAddress
		{
			get { return this.ContactDetails.GetContactDetail(ContactDetailType.EMail).Value; }
			set 
			{
                if (this.ContactDetails.GetContactDetail(ContactDetailType.EMail).Value != value)
                {
                    this.ContactDetails.GetContactDetail(ContactDetailType.EMail).Value = value;
                    this.OnPropertyChanged("EMailAddress");
                    if (this.HomePage == String.Empty && value.Contains("@"))
                    {
                        this.HomePage = "www." + value.Split('@')[1];
                    }
                }
			}
		}

		public string HomePage
		{
            get { return this.ContactDetails.GetContactDetail(ContactDetailType.Homepage).Value; }
            set {
                if (this.ContactDetails.GetContactDetail(ContactDetailType.Homepage).Value != value)
                {
                    this.ContactDetails.GetContactDetail(ContactDetailType.Homepage).Value = value;
                    this.OnPropertyChanged("HomePage");
                }
            }
		}
        public string MobilePhone
        {
            // Mobil is not among the five detail types that DataPortal_Create adds.
            get { return this.ContactDetails.GetContactDetail(ContactDetailType.Mobil).Value; }
            set
            {
                if (this.ContactDetails.GetContactDetail(ContactDetailType.Mobil).Value != value)
                {
                    this.ContactDetails.GetContactDetail(ContactDetailType.Mobil).Value = value;
                    this.OnPropertyChanged("MobilePhone");
                }
            }
        }

		#endregion

        #region Public Functions

        public static void DeleteCustomer(long customerId)
        {
            // Deletes by id without fetching the customer first.
            DataPortal.Delete<Customer>(new CustomerDeleteCriteria(customerId));
        }
        public static Customer Copy(long customerId)
        {
            try
            {
                // Goes through the CopyCustomerParameter overload, which fetches the source and
                // copies it into a new unsaved customer.
                return DataPortal.Create<Customer>(new CopyCustomerParameter(customerId));
            }
            catch (DataPortalException)
            {
                throw;
            }
        }

        public static Customer CreateFromSupplier(long customerId)
        {
            try
            {
                // The id is passed on as the supplier id, and the new customer is filled from that
                // supplier.
                return DataPortal.Create<Customer>(new CreateFromSupplierParameter(customerId));
            }
            catch (DataPortalException)
            {
                throw;
            }
        }

        public static void CalculateCreditLimit(long customerId)
        {
            // The calculation runs inside CalculateCreditLimitCommand and does not touch any
            // loaded Customer instance.
            DataPortal.Execute<CalculateCreditLimitCommand>(new CalculateCreditLimitCommand(customerId));
        }

        #endregion

        #region Observing Changes

        protected override void OnPropertyChanged(Csla.Core.IPropertyInfo propertyInfo)
        {
            base.OnPropertyChanged(propertyInfo);
            // A change to ImportSource explicitly marks the customer dirty. PropertyHasChanged in
            // OnChildChanged is what raises this for edits inside the ImportInformation child.
            if (propertyInfo == ImportSourceProperty)
            {
                this.MarkDirty();
            }
        }

        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            // Child notifications about state flags such as IsDirty or IsValid return early, so
            // only real data changes reach base.OnChildChanged and the handling below.
            if (e.PropertyChangedArgs != null && new List<string>() { "IsSelfValid", "IsValid", "IsSavable", "IsNew", "IsSelfDirty", "IsDirty" }.Contains(e.PropertyChangedArgs.PropertyName))
            {
                return;
            }
            
            base.OnChildChanged(e);
            if (e.ListChangedArgs != null)
            {
                // Any list change in the assigned customer signs reruns the discount pruning.
                if (e.ChildObject == this.CustomerAssignedCustomerSigns)
                {
                    this.CustomerAssignedCustomerSigns_ListChanged(e.ChildObject, e.ListChangedArgs);
                }

                // Only added items are handled, and only while copying is not suppressed. The new
                // contact person takes the customer's phone, fax, e-mail and language.
                if (e.ChildObject == this.ContactPersons && !_suppressContactPersonDataCopy)
                {
                    if (e.ListChangedArgs.ListChangedType == ListChangedType.ItemAdded)
                    {
                        ContactPersonList list = e.ChildObject as ContactPersonList;
                        if (list != null)
                        {
                            ContactPerson contact = list[e.ListChangedArgs.NewIndex];
                            contact.PhoneNumber = this.PhoneNumber;
                            contact.FaxNumber = this.FaxNumber;
                            contact.EMailAddress = this.EMailAddress;
                            contact.LanguageId = this.ReadProperty(LanguageIdProperty);
                        }
                    }
                }
            }
            // An edit inside ImportInformation is reported as a change of ImportSourceProperty. In
            // CSLA this reruns that property's rules, and OnPropertyChanged then marks the
            // customer dirty.
            if (e.ChildObject is ImportInformation)
            {
                this.PropertyHasChanged(ImportSourceProperty);
            }
        }

        private void CustomerAssignedCustomerSigns_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Discounts are collected into a separate list first and removed afterwards, so
            // Discounts is not changed while it is being enumerated. With assigned signs {3}, a
            // discount for sign 3 stays, a discount for sign 5 is removed, and a discount without
            // a SignId is always kept.
            DiscountList removeDiscount = DiscountList.CreateList(PrimaryReferenceType.Customer);
            foreach (Discount discount in this.Discounts)
            {
                if (discount.SignId != null)
                {
                    if (!this.CustomerAssignedCustomerSigns.Contains((long)discount.SignId))
                    {
                        removeDiscount.Add(discount);
                    }
                }
            }

            foreach (Discount discount in removeDiscount)
            {
                this.Discounts.Remove(discount);
            }
        }
        #endregion

        #region FieldManager

        protected override void Dispose(bool disposing)
        {
            // Reading Discounts, CustomerCatalogs and ContactPersons creates them if they were
            // never loaded, so disposing may first create an empty list.
            if (disposing)
            {
                if (this.Discounts != null)
                    this.Discounts.Dispose();
                if (this.CustomerCatalogs != null)
                    this.CustomerCatalogs.Dispose();
                this.ContactPersons.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        public static bool IsCustomerActivByIndentId(long indentId)
        {
            try
            {
                // Runs IsCustomerActiveCommand for the given id and returns its Result. A
                // DataPortalException is replaced by the business exception it carries.
                IsCustomerActiveCommand command = new IsCustomerActiveCommand(indentId);
                command = DataPortal.Execute<IsCustomerActiveCommand>(command);
                return command.Result;
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        #region ITreeNodeOwner Members

        IDirectoryInfo ITreeNodeOwner.FileSystem
        {
            // Gives the interface the same file system object as the public property, which is set
            // only by PostFetch.
            get { return this.FileSystem; }
        }

        #endregion

        #region BankAccountProperties
        
        /// <summary>
        /// The four bank account values are loaded from ordinals 39 to 42 in FetchObject and sent
        /// with fixed lengths on insert and update. CopyCustomer copies the three bank fields but
        /// not AccountingNumber.
        /// </summary>
        public string AccountingNumber
        {
            get { return GetProperty(AccountingNumberProperty); }
            set { SetProperty(AccountingNumberProperty, value); }
        }

        public string BankAccountOwner
        {
            get { return GetProperty(BankAccountOwnerProperty); }
            set { SetProperty(BankAccountOwnerProperty, value); }
        }

        public string BankAccountIBAN
        {
            get { return GetProperty(BankAccountIBANProperty); }
            set { SetProperty(BankAccountIBANProperty, value); }
        }

        public string BankAccountBIC
        {
            get { return GetProperty(BankAccountBICProperty); }
            set { SetProperty(BankAccountBICProperty, value); }
        }
        
        #endregion
        
        #region IHasPaymentModes Members
        public PaymentModeRelation AddPaymentMode(IPaymentMode paymentMode)
        {
            // Adding a mode that is already present does not add a second relation. The existing
            // relation is returned, so calling this twice with the same mode gives the same object
            // both times.
            Guard.IsNotNull(paymentMode, "paymentMode");
            if (this.PaymentModes.Contains(paymentMode) == false)
            {
                PaymentModeRelation relation = PaymentModeRelation.Create(paymentMode);
                this.PaymentModes.Add(relation);
                return relation;
            }
            else
            {
                return Guard.IsNotNull(this.PaymentModes.GetRelation(paymentMode));
            }
        }

        public void RemovePaymentMode(PaymentMode row)
        {
            // Removing a mode that has no relation does nothing.
            PaymentModeRelation relation = this.PaymentModes.GetRelation(row);
            if (relation != null)
            {
                this.PaymentModes.Remove(relation);
            }
        }
        #endregion

        #region Public Static Methods

        public static Dictionary<long, CustomerPriceItem> GetCustomerPriceList(long customerId)
        {
            // Builds the price dictionary through GetCustomerPriceListCommand, without loading a
            // Customer instance.
            return GetCustomerPriceListCommand.Execute(customerId);
        }

        public static long GetCustomerByImportData(IImportSource importSource, string externId)
        {
            // Returns the id that GetIdByImportDataCommand finds for the import source and extern
            // id, searching customer data only.
            return GetIdByImportDataCommand.Search(importSource, externId, ImportDataTypes.Customer);
        }

        public static void SetImportSource(long customerId, string importSource, string externalId)
        {
            // Changes the stored import source and external id directly through a command, without
            // loading or saving a Customer instance.
            SetImportSourceCommand.ChangeCustomerImportSource(customerId, importSource, externalId);
        }

        public static SpecialPriceForCustomerDialogObject GetSpecialPriceForCustomerDialogObject(List<long> customerIdList)
        {
            // Builds the dialog object for the given customer ids through a command.
            return GetSpecialPriceForCustomerDialogObjectCommand.Execute(customerIdList);
        }

        public Address GetMainAddress(AddressType addressType)
        {
            RootAddress mainAddress = null;
            // Picks the main address for the requested type. Reading these properties creates the
            // address if it was not loaded.
            switch (addressType)
            {
                case AddressType.DispatchAddress:
                    mainAddress = this.MainDispatchAddress;
                    break;
                case AddressType.InvoiceAddress:
                    mainAddress = this.MainInvoiceAddress;
                    break;
                case AddressType.PostAddress:
                    mainAddress = this.MainPostAddress;
                    break;
                case AddressType.VisitAddress:
                    mainAddress = this.MainVisitAddress;
                    break;
            }

            // Address types outside the four handled cases leave mainAddress null, and the method
            // returns null.
            if (mainAddress == null)
                return null;
            
            // The contact person referenced by the address is preferred. If there is none, or it
            // is not found, GetMainOrOtherContactPerson picks one from the list.
            ContactPerson contactPerson = null;
            if (mainAddress.ContactPersonId != null)
                contactPerson = this.ContactPersons.GetContactPerson((long)mainAddress.ContactPersonId);
            if (contactPerson == null)
                contactPerson = this.ContactPersons.GetMainOrOtherContactPerson();
            
            return Address.CreateNewObject(mainAddress, contactPerson);
        }

        public static void MoveEventsToDate(List<long> idList, DateTime targetDate)
        {
            // Moves the events of all listed customers through one command call.
            MoveCustomerEventsToDateCommand.Execute(idList, targetDate);
        }
        #endregion
    }
}
