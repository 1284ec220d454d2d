using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using ExternalReferenceId = System.Int64;
using SafeDataReader = Csla.Data.SafeDataReader;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.FileManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using static Beldelin.PromotionalOffice.Library.BusinessRules.ImportRules;
using Beldelin.PromotionalOffice.Library.Commands.PersonManagement;

using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;
using Beldelin.PromotionalOffice.Servicebus.Messages;

using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Module.Report;
using Beldelin.PromotionalOffice.Module.PostSharp;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    #region " Business Methods "
    /// <summary>
    /// Type: Supplier<br/>
    /// Primary Table: Supplier<br/>
    /// Primary Stored Procedure: Supplier
    /// </summary>
    [Serializable()]
    [DataObject(true)]
    [ReportType(ReportType.Supplier)]
    public class Supplier : Person<Supplier>, IOwnerReference, ITreeNodeOwner, IHasContactDetails, ISupplier, IHasPaymentModes
    {
        #region " Properties "

        /// <summary>
        /// Property metadata for <see cref="FileSystem"/>.
        /// </summary>
        private static readonly PropertyInfo<SupplierFileSystem> FileSystemProperty = RegisterProperty<SupplierFileSystem>(p => p.FileSystem, "File System", RelationshipTypes.Child | RelationshipTypes.LazyLoad);

        /// <summary>
        /// Property metadata for <see cref="IsProductionSupplier"/>.
        /// </summary>
        private static readonly PropertyInfo<bool> IsProductionSupplierProperty = RegisterProperty<bool>(p => p.IsProductionSupplier, "Is Production Supplier");

        /// <summary>
        /// Property metadata for <see cref="UseOwnDeliveryCorrectionDaysForOrder"/>.
        /// </summary>
        private static readonly PropertyInfo<bool> UseOwnDeliveryCorrectionDaysForOrderProperty = RegisterProperty<bool>(p => p.UseOwnDeliveryCorrectionDaysForOrder);

        /// <summary>
        /// Property metadata for <see cref="DeliveryCorrectionDaysForOrder"/>.
        /// </summary>
        private static readonly PropertyInfo<int> DeliveryCorrectionDaysForOrderProperty = RegisterProperty<int>(p => p.DeliveryCorrectionDaysForOrder);

        /// <summary>
        /// Property metadata for <see cref="CurrencyId"/>.
        /// </summary>
        public static readonly PropertyInfo<long> CurrencyIdProperty = RegisterProperty<long>(p => p.CurrencyId);

        /// <summary>
        /// Property metadata for <see cref="Addresses"/>.
        /// </summary>
        private static readonly PropertyInfo<RootAddressList> AddressesProperty = RegisterProperty<RootAddressList>(p => p.Addresses, RelationshipTypes.Child);

        /// <summary>
        /// Property metadata for <see cref="MainDispatchAddress"/>.
        /// </summary>
        private static readonly PropertyInfo<RootAddress> MainDispatchAddresseProperty = RegisterProperty<RootAddress>(p => p.MainDispatchAddress, RelationshipTypes.Child);

        /// <summary>
        /// Property metadata for <see cref="MainPostAddress"/>.
        /// </summary>
        private static readonly PropertyInfo<RootAddress> MainPostAddresseProperty = RegisterProperty<RootAddress>(p => p.MainPostAddress, RelationshipTypes.Child);

        /// <summary>
        /// Property metadata for <see cref="MainVisitAddress"/>.
        /// </summary>
        private static readonly PropertyInfo<RootAddress> MainVisitAddresseProperty = RegisterProperty<RootAddress>(p => p.MainVisitAddress, RelationshipTypes.Child);

        /// <summary>
        /// Property metadata for <see cref="ContactPersons"/>.
        /// </summary>
        private static readonly PropertyInfo<ContactPersonList> ContactPersonsProperty = RegisterProperty<ContactPersonList>(p => p.ContactPersons);

        /// <summary>
        /// Property metadata for <see cref="SupplierId"/>.
        /// </summary>
        private static readonly PropertyInfo<long> SupplierIdProperty = RegisterProperty<long>(p => p.SupplierId);

        /// <summary>
        /// Property metadata for <see cref="CreditorNumber"/>.
        /// </summary>
        private static readonly PropertyInfo<long> CreditorNumberProperty = RegisterProperty<long>(p => p.CreditorNumber);

        /// <summary>
        /// Property metadata for <see cref="Name"/>.
        /// </summary>
        private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);

        /// <summary>
        /// Property metadata for <see cref="ANumber"/>.
        /// </summary>
        private static readonly PropertyInfo<string> ANumberProperty = RegisterProperty<string>(p => p.ANumber);

        /// <summary>
        /// Property metadata for <see cref="WebCompanyLogin"/>.
        /// </summary>
        private static readonly PropertyInfo<string> WebCompanyLoginProperty = RegisterProperty<string>(p => p.WebCompanyLogin);

        /// <summary>
        /// Property metadata for <see cref="ImportSource"/>.
        /// </summary>
        public static PropertyInfo<ImportInformation> ImportSourceProperty = RegisterProperty<ImportInformation>(p => p.ImportSource, RelationshipTypes.Child);

        /// <summary>
        /// Property metadata for <see cref="WebUserName"/>.
        /// </summary>
        private static readonly PropertyInfo<string> WebUserNameProperty = RegisterProperty<string>(p => p.WebUserName);

        /// <summary>
        /// Property metadata for <see cref="WebKeyword"/>.
        /// </summary>
        private static readonly PropertyInfo<string> WebKeywordProperty = RegisterProperty<string>(p => p.WebKeyword);

        /// <summary>
        /// Property metadata for <see cref="WebBrowserId"/>.
        /// </summary>
        private static readonly PropertyInfo<long> WebBrowserIdProperty = RegisterProperty<long>(p => p.WebBrowserId);

        /// <summary>
        /// Property metadata for <see cref="NameAffex"/>.
        /// </summary>
        private static readonly PropertyInfo<string> NameAffexProperty = RegisterProperty<string>(p => p.NameAffex);

        /// <summary>
        /// Property metadata for <see cref="CustomerNumber"/>.
        /// </summary>
        private static readonly PropertyInfo<string> CustomerNumberProperty = RegisterProperty<string>(p => p.CustomerNumber);

        /// <summary>
        /// Property metadata for <see cref="Notice"/>.
        /// </summary>
        private static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);

        /// <summary>
        /// Property metadata for <see cref="Warning"/>.
        /// </summary>
        private static readonly PropertyInfo<string> WarningProperty = RegisterProperty<string>(p => p.Warning);

        /// <summary>
        /// Property metadata for <see cref="UpdateTime"/>.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<SmartDate>(p => p.UpdateTime, "UpdateTime", new SmartDate(DateTime.Now, true));

        /// <summary>
        /// Property metadata for <see cref="DateInsert"/>.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> DateInsertProperty = RegisterProperty<SmartDate>(p => p.DateInsert, "DateInsert", new SmartDate(DateTime.Now, true));

        /// <summary>
        /// Property metadata for <see cref="IsPrintPrice"/>.
        /// </summary>
        private static readonly PropertyInfo<bool> IsPrintPriceProperty = RegisterProperty<bool>(p => p.IsPrintPrice);

        /// <summary>
        /// Property metadata for <see cref="ShowWarning"/>.
        /// </summary>
        private static readonly PropertyInfo<bool> ShowWarningProperty = RegisterProperty<bool>(p => p.ShowWarning);

        /// <summary>
        /// Property metadata for <see cref="IsActive"/>.
        /// </summary>
        private static readonly PropertyInfo<bool> IsActiveProperty = RegisterProperty<bool>(p => p.IsActive);

        /// <summary>
        /// Property metadata for <see cref="ArticleInfo"/>.
        /// </summary>
        private static readonly PropertyInfo<string> ArticleInfoProperty = RegisterProperty<string>(p => p.ArticleInfo);

        /// <summary>
        /// Property metadata for <see cref="SelfDefined1"/>.
        /// </summary>
        private static readonly PropertyInfo<string> SelfDefined1Property = RegisterProperty<string>(p => p.SelfDefined1);

        /// <summary>
        /// Property metadata for <see cref="SelfDefined2"/>.
        /// </summary>
        private static readonly PropertyInfo<string> SelfDefined2Property = RegisterProperty<string>(p => p.SelfDefined2);

        /// <summary>
        /// Property metadata for <see cref="SelfDefined3"/>.
        /// </summary>
        private static readonly PropertyInfo<string> SelfDefined3Property = RegisterProperty<string>(p => p.SelfDefined3);

        /// <summary>
        /// Property metadata for <see cref="MarginValue"/>.
        /// </summary>
        private static readonly PropertyInfo<int> MarginValueProperty = RegisterProperty<int>(p => p.MarginValue);

        /// <summary>
        /// Property metadata for <see cref="LanguageId"/>.
        /// </summary>
        private static readonly PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(p => p.LanguageId);

        /// <summary>
        /// Property metadata for <see cref="DispatchTypeId"/>.
        /// </summary>
        public static readonly PropertyInfo<long?> DispatchTypeIdProperty = RegisterProperty<long?>(p => p.DispatchTypeId);

        /// <summary>
        /// Property metadata for <see cref="ContactDetails"/>.
        /// </summary>
        public static PropertyInfo<ContactDetailList> ContactDetailsProperty = RegisterProperty<ContactDetailList>(p => p.ContactDetails);

        /// <summary>
        /// Property metadata for <see cref="SupplierAssignedSupplierSigns"/>.
        /// </summary>
        private static readonly PropertyInfo<ShowDescriptionAssignedList> SupplierAssignedSupplierSignsProperty = RegisterProperty<ShowDescriptionAssignedList>(p => p.SupplierAssignedSupplierSigns, RelationshipTypes.Child);

        /// <summary>
        /// Property metadata for <see cref="CustomerCatalogs"/>.
        /// </summary>
        private static readonly PropertyInfo<CustomerCatalogList> CustomerCatalogsProperty = RegisterProperty<CustomerCatalogList>(p => p.CustomerCatalogs, RelationshipTypes.Child);

        /// <summary>
        /// Property metadata for <see cref="PaymentModes"/>.
        /// </summary>
        public static readonly PropertyInfo<PaymentModeRelationCollection> PaymentModesProperty = RegisterProperty<PaymentModeRelationCollection>(p => p.PaymentModes, RelationshipTypes.Child);

        /// <summary>
        /// Creditor number as last loaded. It is 0 for a new supplier, or when no number is stored
        /// yet.
        /// </summary>
        private long creditorNumberOld;

        /// <summary>
        /// Tree node id of the supplier's file system directory, set on fetch.
        /// </summary>
        private Guid fileSystemId;

        /// <summary>
        /// Property metadata for <see cref="HadToBeSaved"/>.
        /// </summary>
        private static readonly PropertyInfo<bool> HadToBeSavedProperty = RegisterProperty<bool>(p => p.HadToBeSaved);

        /// <summary>
        ///     Gets the file system.
        /// </summary>
        /// <value></value>
        /// <returns>Returns a <see cref="IDirectoryInfo" /> object.</returns>
        public IDirectoryInfo FileSystem
        {
            get
            {
                if (!FieldManager.FieldExists(FileSystemProperty))
                {
                    // On first access the directory is created synchronously by blocking on the
                    // task result, and then cached in the field.
                    LoadProperty(FileSystemProperty, SupplierFileSystemCreator.GetAddressListCreator(this.fileSystemId, this).Result);
                }

                return GetProperty(FileSystemProperty);
            }
        }

        /// <summary>
        /// Gets or sets the IsProductionSupplier property.
        /// </summary>
        /// <value></value>
        /// <returns>Returns a <see cref="bool" /> value.</returns>
        public bool IsProductionSupplier
        {
            get
            {
                return GetProperty(IsProductionSupplierProperty);
            }
            set
            {
                SetProperty(IsProductionSupplierProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the UseOwnDeliveryCorrectionDaysForOrder property.
        /// </summary>
        /// <value></value>
        /// <returns>Returns a <see cref="bool" /> value.</returns>
        public bool UseOwnDeliveryCorrectionDaysForOrder
        {
            get
            {
                return GetProperty(UseOwnDeliveryCorrectionDaysForOrderProperty);
            }
            set
            {
                SetProperty(UseOwnDeliveryCorrectionDaysForOrderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the DeliveryCorrectionDaysForOrder property.
        /// </summary>
        /// <value></value>
        /// <returns>Returns a <see cref="int" /> value.</returns>
        public int DeliveryCorrectionDaysForOrder
        {
            get
            {
                return GetProperty(DeliveryCorrectionDaysForOrderProperty);
            }
            set
            {
                SetProperty(DeliveryCorrectionDaysForOrderProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the currency id.
        /// </summary>
        /// <value>The currency id.</value>
        public long CurrencyId
        {
            get { return GetProperty(CurrencyIdProperty); }
            set { SetProperty(CurrencyIdProperty, value); }
        }

        /// <summary>
        ///     Gets all addresses belonging to the supplier.
        /// </summary>
        /// <value>The addresses.</value>
        /// <remarks>
        /// buckle your car belt and welcome to the mess that is supplier address handling :-)
        /// </remarks>
        public RootAddressList Addresses
        {
            get
            {
                // Lazily creates an empty list on first access, so the property never returns
                // null.
                if (!FieldManager.FieldExists(AddressesProperty))
                {
                    LoadProperty(AddressesProperty, RootAddressList.Create());
                }

                return GetProperty(AddressesProperty);
            }
        }

        /// <summary>
        ///     Gets the main dispatch address.
        /// </summary>
        /// <value>The main dispatch address.</value>
        public RootAddress MainDispatchAddress
        {
            get
            {
                // Before a fetch or create has loaded one, a default main address is created
                // without settings. SetDefaultValues replaces it with one built from settings.
                if (!FieldManager.FieldExists(MainDispatchAddresseProperty))
                {
                    LoadProperty(MainDispatchAddresseProperty,
                                 RootAddress.Create(AddressType.DispatchAddress, true, null));
                }

                return GetProperty(MainDispatchAddresseProperty);
            }
        }

        /// <summary>
        ///     Gets the main post address.
        /// </summary>
        /// <value>The main post address.</value>
        public RootAddress MainPostAddress
        {
            get
            {
                if (!FieldManager.FieldExists(MainPostAddresseProperty))
                {
                    LoadProperty(MainPostAddresseProperty,
                                 RootAddress.Create(AddressType.PostAddress, true, null));
                }

                return GetProperty(MainPostAddresseProperty);
            }
        }

        /// <summary>
        ///     Gets the main visit address.
        /// </summary>
        /// <value>The main visit address.</value>
        public RootAddress MainVisitAddress
        {
            get
            {
                if (!FieldManager.FieldExists(MainVisitAddresseProperty))
                {
                    LoadProperty(MainVisitAddresseProperty,
                                 RootAddress.Create(AddressType.VisitAddress, true, null));
                }

                return GetProperty(MainVisitAddresseProperty);
            }
        }

        /// <summary>
        ///     Gets the contact people.
        /// </summary>
        /// <value>The contact people.</value>
        public ContactPersonList ContactPersons
        {
            get
            {
                if (!FieldManager.FieldExists(ContactPersonsProperty))
                {
                    LoadProperty(ContactPersonsProperty, ContactPersonList.NewContactPersonList());
                }

                return GetProperty(ContactPersonsProperty);
            }
        }

        /// <summary>
        ///     Money do talk... even better this is the financial id of the object :-)
        ///     The supplier.
        /// </summary>
        /// <value></value>
        [AlwaysLog, EditorBrowsable(EditorBrowsableState.Never), Description("Money do talk... even better this is the financial id of the object :-)")]
        public long SupplierId
        {
            get
            {
                return this.GetProperty(SupplierIdProperty);
            }
            private set
            {
                this.SetProperty(SupplierIdProperty, value);
            }
        }

        /// <summary>
        /// Stores or sets the debitor number.
        /// </summary>
        [AlwaysLog, Description("The Debitor number")]
        public long CreditorNumber
        {
            get { return GetProperty(CreditorNumberProperty); }
            set
            {
                // property can only be set while beeing new
                if (IsNew || creditorNumberOld == 0)
                    SetProperty(CreditorNumberProperty, value);
            }
        }

        private string NameBeforeChange { get; set; }

        /// <summary>
        /// Gets or sets the name contains the fullname.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("The FullName of the supplier")]
        public string Name
        {
            get { return GetProperty(NameProperty); }
            set
            {
                // Keeps the previous name so NameChangedRule can find main addresses that still
                // show the old name.
                NameBeforeChange = Name;
                SetProperty(NameProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the A number.
        /// </summary>
        /// <value>The A number.</value>
        [AlwaysLog,
         Description("A number increasing each time a collection of bag has been edited, i.e. from a webimport")]
        public string ANumber
        {
            get { return GetProperty(ANumberProperty); }
            set { SetProperty(ANumberProperty, value); }
        }

        /// <summary>
        /// Stores the web company login intended for Silvasearch
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("Company login for the Silvasearch search engine")]
        public string WebCompanyLogin
        {
            get { return GetProperty(WebCompanyLoginProperty); }
            set { SetProperty(WebCompanyLoginProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the import source.
        /// </summary>
        /// <value>The import source.</value>
        [AlwaysLog, Description("Keeps track of the last import source name")]
        public ImportInformation ImportSource
        {
            get { return GetProperty(ImportSourceProperty); }
            private set { SetProperty(ImportSourceProperty, value); }
        }

        /// <summary>
        /// Stores the web user name intended for Silvasearch.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("The supplier's user name for the Silvasearch search engine")]
        public string WebUserName
        {
            get { return GetProperty(WebUserNameProperty); }
            set { SetProperty(WebUserNameProperty, value); }
        }

        /// <summary>
        /// Stores or gets the web keyword intended for Silvasearch.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("The supplier's key word for the Silvasearch search engine")]
        public string WebKeyword
        {
            get { return GetProperty(WebKeywordProperty); }
            set { SetProperty(WebKeywordProperty, value); }
        }

        /// <summary>
        /// Gets or sets the web preset.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("The supplier's preset for the Silvasearch search engine")]
        public long WebBrowserId
        {
            get { return GetProperty(WebBrowserIdProperty); }
            set { SetProperty(WebBrowserIdProperty, value); }
        }

        private string NameAffexBeforeChange { get; set; }

        /// <summary>
        /// Gets or sets the name affex.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("An optional prefix to the supplier's company name, that will be printed if set")]
        public string NameAffex
        {
            get { return GetProperty(NameAffexProperty); }
            set
            {
                // Keeps the previous affix so NameAffexChangedRule can find main addresses that
                // still show the old affix.
                NameAffexBeforeChange = NameAffex;
                SetProperty(NameAffexProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the customer number.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("The produder's customer identification number, which the supplier has given ")]
        public string CustomerNumber
        {
            get { return GetProperty(CustomerNumberProperty); }
            set { SetProperty(CustomerNumberProperty, value); }
        }

        /// <summary>
        /// Gets or sets the notice.
        /// </summary>
        /// <value></value>
        [AlwaysLog,
         Description(
             "Notes regarding dispatch and delivery of catalogue orders to the supplier. This field might for instance hold instructions about spliting the order onto several shipments.")]
        public string Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the warning.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("If set, this warning will be printed on the item detail page of the catalogue")]
        public string Warning
        {
            get { return GetProperty(WarningProperty); }
            set { SetProperty(WarningProperty, value); }
        }

        /// <summary>
        /// Stores the update time.
        /// </summary>
        /// <value></value>
        [AlwaysLog,
         EditorBrowsable(EditorBrowsableState.Never),
         Description(
             "Immutable. Date time value indicating the time when the supplier record was last updated/modified. The value is maintained automatically")
        ]
        public SmartDate UpdateTime
        {
            get { return GetProperty(UpdateTimeProperty); }
            private set { SetProperty(UpdateTimeProperty, value); }
        }

        /// <summary>
        /// Detailes about the time and date when a the supplier created.
        /// </summary>
        /// <value></value>
        [AlwaysLog,
         EditorBrowsable(EditorBrowsableState.Never),
         Description(
             "Immutable. Date time value indicating the time when the supplier record was created. The value is maintained automatically")
        ]
        public SmartDate DateInsert
        {
            get { return GetProperty(DateInsertProperty); }
            private set { SetProperty(DateInsertProperty, value); }
        }

        /// <summary>
        /// If true, then the price must be printed with this supplier's catalogue. Do not set this if the supplier requires not to be quoted.
        /// </summary>
        /// <value></value>
        [AlwaysLog,
         EditorBrowsable(EditorBrowsableState.Never),
         Description("If true, then the price must be printed")
        ]
        public bool IsPrintPrice
        {
            get { return GetProperty(IsPrintPriceProperty); }
            set { SetProperty(IsPrintPriceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the show warning.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("If true, warning shows with this suppliers catalogue")]
        public bool ShowWarning
        {
            get { return GetProperty(ShowWarningProperty); }
            set { SetProperty(ShowWarningProperty, value); }
        }

        /// <summary>
        /// Gets or sets the is active.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("Indicates whether a supplier is active or not.")]
        public bool IsActive
        {
            get { return GetProperty(IsActiveProperty); }
            set { SetProperty(IsActiveProperty, value); }
        }

        /// <summary>
        /// Gets or sets the article info.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("A text inserted into each item detail page if an item is available for this supplier")]
        public string ArticleInfo
        {
            get { return GetProperty(ArticleInfoProperty); }
            set { SetProperty(ArticleInfoProperty, value); }
        }

        /// <summary>
        /// Gets or sets the self defined 1.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("May contain a self defined value")]
        public string SelfDefined1
        {
            get { return GetProperty(SelfDefined1Property); }
            set { SetProperty(SelfDefined1Property, value); }
        }

        /// <summary>
        /// Gets or sets the self defined 2.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("May contain a self defined value")]
        public string SelfDefined2
        {
            get { return GetProperty(SelfDefined2Property); }
            set { SetProperty(SelfDefined2Property, value); }
        }

        /// <summary>
        /// Gets or sets the self defined 3.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("May contain a self defined value")]
        public string SelfDefined3
        {
            get { return GetProperty(SelfDefined3Property); }
            set { SetProperty(SelfDefined3Property, value); }
        }

        /// <summary>
        /// Gets or sets the margin value.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("The suppliers mark-up in percentage points ranging from 0% to 100%.")]
        public int MarginValue
        {
            get { return GetProperty(MarginValueProperty); }
            set { SetProperty(MarginValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the language id.
        /// </summary>
        /// <value></value>
        [AlwaysLog, Description("The language id. For instance dan-DK, eng-GB, deu-DE")]
        public Language LanguageId
        {
            get { return GetProperty(LanguageProperty); }
            set { SetProperty(LanguageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the dispatch type id.
        /// </summary>
        /// <value>The dispatch type id.</value>
        public long? DispatchTypeId
        {
            get { return GetProperty(DispatchTypeIdProperty); }
            set
            {
                // Null means no dispatch type. Otherwise only positive ids are accepted, and 0 or
                // negative values throw.
                if (value != null && value <= 0)
                    throw new ArgumentOutOfRangeException("value", value, "Invalid Value");
                SetProperty(DispatchTypeIdProperty, value);
            }
        }

        /// <summary>
        /// Gets the contact details object
        /// </summary>
        public ContactDetailList ContactDetails
        {
            get
            {
                if (!FieldManager.FieldExists(ContactDetailsProperty))
                {
                    LoadProperty(ContactDetailsProperty, ContactDetailList.NewContactDetailList());
                }

                return GetProperty(ContactDetailsProperty);
            }
        }

        /// <summary>
        ///     Gets the used suppliersigns.
        /// </summary>
        /// <value>The used suppliersigns.</value>
        public ShowDescriptionAssignedList SupplierAssignedSupplierSigns
        {
            get
            {
                if (!FieldManager.FieldExists(SupplierAssignedSupplierSignsProperty))
                {
                    LoadProperty<ShowDescriptionAssignedList>(
                        SupplierAssignedSupplierSignsProperty,
                        ShowDescriptionAssignedList.Create(ShowDescriptionSourceEnum.SupplierSign));
                }

                return GetProperty(SupplierAssignedSupplierSignsProperty);
            }
        }

        /// <summary>
        /// Gets the customer catalogs.
        /// </summary>
        /// <value>The customer catalogs.</value>
        public CustomerCatalogList CustomerCatalogs
        {
            get
            {
                if (!FieldManager.FieldExists(CustomerCatalogsProperty))
                {
                    // The catalog list is created with the SupplierId known at that moment.
                    // Catalogs added later get the current SupplierId through OnChildChanged.
                    LoadProperty(CustomerCatalogsProperty,
                                 CustomerCatalogList.NewCustomerCatalogList(
                                     ReadProperty(SupplierIdProperty),
                                     PromotionalOffice.Common.PrimaryReferenceType.Customer));
                }

                return GetProperty(CustomerCatalogsProperty);
            }
        }

        /// <summary>
        /// Get the payment modes.
        /// </summary>
        public PaymentModeRelationCollection PaymentModes
        {
            get
            {
                if (!FieldManager.FieldExists(PaymentModesProperty))
                {
                    LoadProperty(PaymentModesProperty, PaymentModeRelationCollection.CreateNew());
                }
                return GetProperty(PaymentModesProperty);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [had to be saved].
        /// </summary>
        /// <value><c>true</c> if [had to be saved]; otherwise, <c>false</c>.</value>
        public bool HadToBeSaved
        {
            get { return GetProperty(HadToBeSavedProperty); }
            set { SetProperty(HadToBeSavedProperty, value); }
        }

        /// <summary>
        ///     Return the update time as a string
        /// </summary>
        /// <value>The update time string.</value>
        public string UpdateTimeString
        {
            get { return this.UpdateTime.Text; }
        }

        /// <summary>
        ///     Return the insert time as a string
        /// </summary>
        /// <value>The datetime string.</value>
        public string DateInsertString
        {
            get { return this.DateInsert.Text; }
        }

        /// <summary>
        ///     Gets all addresses, attaching the supplier's three main addresses to the rest.
        /// </summary>
        /// <value>The all addresses.</value>
        public RootAddressList AllAddresses
        {
            get
            {
                // Builds a new list on each call: first the non-main addresses, then post,
                // dispatch and visit. Changes to this list itself do not affect Addresses, but the
                // address objects in it are shared.
                var all = RootAddressList.Create();
                foreach (RootAddress address in Addresses)
                {
                    all.Add(address);
                }
                all.Add(MainPostAddress);
                all.Add(MainDispatchAddress);
                all.Add(MainVisitAddress);

                return all;
            }
        }

        /// <summary>
        ///     Child list's object must tell us what is the right primary reference Supplier
        /// </summary>
        /// <value>The type of the primary reference.</value>
        public override PrimaryReferenceType PrimaryReferenceType
        {
            get { return PrimaryReferenceType.Supplier; }
        }



        /// <summary>
        ///     Gets or sets the sales tax number.
        /// </summary>
        /// <value>The sales tax number.</value>
        public string SalesTaxNumber
        {
            // The sales tax number is stored on the main dispatch address, not on the supplier
            // row.
            get { return MainDispatchAddress.SalesTax; }
            set { MainDispatchAddress.SalesTax = value; }
        }

        /// <summary>
        ///     Gets or sets the dispatch tip.
        /// </summary>
        /// <value>The dispatch tip.</value>
        public string DispatchTip
        {
            // The dispatch tip is stored on the main dispatch address.
            get { return MainDispatchAddress.DispatchTip; }
            set { MainDispatchAddress.DispatchTip = value; }
        }

        /// <summary>
        ///     Gets the file system directory.
        /// </summary>
        /// <value></value>
        /// <returns>Returns a <see cref="IDirectoryInfo" /> object.</returns>
        public IDirectoryInfo FileSystemDirectory
        {
            // Unlike FileSystem, this property never triggers loading. It returns whatever
            // FileSystem has already loaded.
            get { return this.GetProperty(FileSystemProperty); }
        }

        #endregion

        #region " Business Rules "

        /// <summary>
        ///     Adds the business rules
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new Required(NameProperty));
            BusinessRules.AddRule(new POMaxLength(NameProperty, 80));
            // Every supplier must have a language. SetDefaultValues fills one in from settings
            // when a supplier is created.
            BusinessRules.AddRule(new LanguageRequiredRule(LanguageProperty));
            BusinessRules.AddRule(new POMaxLength(NameAffexProperty, 80));
            BusinessRules.AddRule(new POMaxLength(CustomerNumberProperty, 20));
            BusinessRules.AddRule(new POMaxLength(SelfDefined1Property, 100));
            BusinessRules.AddRule(new POMaxLength(SelfDefined2Property, 100));
            BusinessRules.AddRule(new POMaxLength(SelfDefined3Property, 100));
            // CurrencyId 0 counts as "no currency selected" and fails validation with the
            // "PleaseSelect" message.
            BusinessRules.AddRule(new NotZeroRule(CurrencyIdProperty, "PleaseSelect"));


            // Priority 0 runs before 1, so the import values are validated before they are checked
            // for uniqueness.
            BusinessRules.AddRule(new CheckImportValuesRule(ImportSourceProperty) { Priority = 0 });
            BusinessRules.AddRule(new ImportValuesAreUniqueRule(ImportSourceProperty) { Priority = 1 });
            BusinessRules.AddRule(new CheckCreditorNumberRule(CreditorNumberProperty));
            BusinessRules.AddRule(new NameChangedRule(NameProperty));
            BusinessRules.AddRule(new NameAffexChangedRule(NameAffexProperty));
        }

        /// <summary>
        /// Row version of the supplier record, used on update. It starts as 8 zero bytes until a
        /// fetch or an insert sets it.
        /// </summary>
        private byte[] timestamp = new byte[8];
        #endregion

        #region " Factory Methods "

        /// <summary>
        /// Prevents a default instance of the <see cref="Supplier"/> class from being created.
        /// </summary>
        private Supplier()
        {
        }

        /// <summary>
        /// Create a new contact
        /// </summary>
        /// <returns></returns>
        public new static Supplier NewSupplier()
        {
            try
            {
                return DataPortal.Create<Supplier>();
            }
            catch (DataPortalException ex)
            {
                // Unwraps the data portal wrapper so callers see the business exception itself.
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Gets the supplier.
        /// </summary>
        /// <param name="supplierId">The supplier id.</param>
        /// <returns></returns>
        public static Supplier GetSupplier(long supplierId)
        {
            try
            {
                return
                    DataPortal.Fetch<Supplier>(new Criteria(supplierId));
            }
            catch (DataPortalException ex)
            {
                // A missing supplier is reported as null. Any other data portal failure is
                // rethrown unchanged.
                if (ex.BusinessException is SupplierNotFoundException)
                {
                    return null;
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the a Supplier with the matching SupplierIdentifier
        /// </summary>
        /// <param name="customerIdentifier"></param>
        /// <returns></returns>
        public static Supplier GetSupplier(Guid customerIdentifier)
        {
            try
            {
                var criteria = new GetByGuidCriteria(customerIdentifier);
                return DataPortal.Fetch<Supplier>(criteria);
            }
            catch (Csla.DataPortalException dataPortalException)
            {
                // Only DataNotFoundException becomes null. Other failures are unwrapped to the
                // business exception.
                if (dataPortalException.BusinessException is Beldelin.PromotionalOffice.DataLayer.DataNotFoundException)
                    return null;
                throw dataPortalException.BusinessException;
            }
        }

        /// <summary>
        /// Gets the supplier.
        /// </summary>
        /// <param name="debitorNumber">The debitor number.</param>
        /// <returns></returns>
        public static Supplier GetSupplierByCreditorNumber(long debitorNumber)
        {
            try
            {
                var criteria = new GetByCreditorNumberCriteria(debitorNumber);
                return DataPortal.Fetch<Supplier>(criteria);
            }
            catch (Csla.DataPortalException dataPortalException)
            {
                // Only DataNotFoundException becomes null. Other failures are unwrapped to the
                // business exception.
                if (dataPortalException.BusinessException is DataNotFoundException)
                    return null;
                throw dataPortalException.BusinessException;
            }
        }

        /// <summary>
        /// Gets the supplier on server.
        /// </summary>
        /// <param name="supplierId">The supplier id.</param>
        /// <returns></returns>
        internal static Supplier GetSupplierOnServer(long supplierId)
        {
            // Fetches directly, without the data portal, for code that already runs on the server.
            // Rules are checked and the object is marked old, as the data portal would do after a
            // fetch.
            var supplier = new Supplier();
            supplier.DataPortal_Fetch(new Criteria(supplierId));
            supplier.BusinessRules.CheckRules();
            supplier.MarkOld();
            return supplier;
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns></returns>
        public new Supplier Save()
        {
            try
            {
                Supplier supplier = base.Save();
                // Save reloads the supplier by id after saving. Callers get a freshly fetched
                // instance with database-generated values, not the object that was saved. The
                // result is null if the supplier cannot be found again.
                return GetSupplier(supplier.SupplierId);
            }
            catch (Csla.DataPortalException dataPortalException)
            {
                throw dataPortalException.BusinessException;
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Supplier" /> class.
        /// </summary>
        /// <remarks>Is called when new is called.</remarks>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Defaults are set while property checks are bypassed, so a blank new object does not
            // fail validation during setup.
            using (BypassPropertyChecks)
            {
                this.SetDefaultValues();
                ImportSource = ImportInformation.Create();
                var primaryContactPerson = ContactPerson.NewContactPersonChild();
                primaryContactPerson.IsMain = true;

                // add a default social media fields
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.EMail, true));
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Fax, true));
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Homepage, true));
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Mobil, true));
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Phone, true));
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Skype, true));

                ContactPersons.Add(primaryContactPerson);
                // A default currency id of 1 keeps a new supplier from failing NotZeroRule until a
                // currency is chosen.
                CurrencyId = 1;
                IsActive = true;
            }

            base.DataPortal_Create();
        }


        /// <summary>
        /// set defaulvalue for language, and adds new address, since new supplier is entered a lot of time in extern process, and its a error source if languageId is not inserted.
        /// </summary>
        private void SetDefaultValues()
        {
            // get defaulvalue for language, and adds new address, since new supplier is entered a lot of time in extern process, and its a error source if languageId is not inserted.
            POSettings settings = POSettings.GetSettingObject(false);
            // The language comes from the company default setting so that suppliers created by
            // outside processes are not left without a language.
            this.LanguageId = settings.GetLanugage("DefaultValues", "DefaultCompanyLanguage");


            // The main addresses are replaced with ones built from settings, so the lazy getters
            // never create their settings-free defaults.
            this.LoadProperty(Supplier.MainDispatchAddresseProperty,
                    RootAddress.Create(AddressType.DispatchAddress, true, settings));
            this.LoadProperty(Supplier.MainPostAddresseProperty,
                    RootAddress.Create(AddressType.PostAddress, true, settings));
            this.LoadProperty(Supplier.MainVisitAddresseProperty,
                RootAddress.Create(AddressType.VisitAddress, true, settings));
        }

        /// <summary>
        /// Create a Supplier.
        /// </summary>
        /// <param name="parameter">CreateFromCustomerParameter which are used to create supplier from customer.</param>
        /// <remarks>Is called when new is called.</remarks>
        [RunLocal]
        protected void DataPortal_Create(CreateFromCustomerParameter parameter)
        {
            using (BypassPropertyChecks)
            {
                var sourceCustomer = Customer.GetCustomer(parameter.CustomerId);
                this.DataPortal_Create();
                FillWithCustomerData(sourceCustomer);
            }
            base.DataPortal_Create();
        }

        /// <summary>
        /// Fills the supplier based on the sourcecustomer.
        /// </summary>
        /// <param name="sourceCustomer">The sourcecustomer.</param>
        private void FillWithCustomerData(Customer sourceCustomer)
        {
            using (BypassPropertyChecks)
            {
                this.CurrencyId = sourceCustomer.CurrencyId;
                this.LanguageId = sourceCustomer.Language;
                this.Name = sourceCustomer.Name;
                this.NameAffex = sourceCustomer.NameAffex;
                this.Warning = sourceCustomer.Warning;
                this.Notice = sourceCustomer.Notice;
                this.SelfDefined1 = sourceCustomer.SelfDefined1;
                this.SelfDefined2 = sourceCustomer.SelfDefined2;
                this.SelfDefined3 = sourceCustomer.SelfDefined3;
                this.DispatchTypeId = sourceCustomer.DispatchTypeId;
                this.PhoneNumber = sourceCustomer.PhoneNumber;
                this.EMailAddress = sourceCustomer.EMailAddress;
                this.FaxNumber = sourceCustomer.FaxNumber;
                this.HomePage = sourceCustomer.HomePage;
                this.SkypeName = sourceCustomer.SkypeName;
                
            }
            // The customer's main addresses are copied into this supplier's existing main address
            // objects rather than replacing them.
            MainPostAddress.SetContent(sourceCustomer.MainPostAddress);
            MainVisitAddress.SetContent(sourceCustomer.MainVisitAddress);
            MainDispatchAddress.SetContent(sourceCustomer.MainDispatchAddress);
            foreach (RootAddress rootAddress in sourceCustomer.Addresses)
            {
                this.Addresses.Add(rootAddress.CreateCopy());
            }

            // Removes the default primary contact person added on create, so that only the
            // source's contact persons remain.
            this.ContactPersons.Clear();
            foreach (var cp in sourceCustomer.ContactPersons)
            {
                var newCp = cp.CreateCopy();
                this.ContactPersons.Add(newCp);
                // A copied contact person gets a new id. Every address that pointed to the source
                // person is redirected to the copy. Addresses with no contact person are left
                // alone.
                foreach (RootAddress adr in AllAddresses)
                {
                    if (adr.ContactPersonId == cp.ContactPersonId && adr.ContactPersonId != null)
                    {
                        adr.ContactPersonId = newCp.ContactPersonId;
                    }
                }
            }

            // The customer's sales tax number comes from its main invoice address and lands on
            // this supplier's main dispatch address, where SalesTaxNumber reads it.
            this.MainDispatchAddress.SalesTax = sourceCustomer.MainInvoiceAddress.SalesTax;
            sourceCustomer.MainInvoiceAddress.SalesTax = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Supplier"/> class.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        [RunLocal]
        protected void DataPortal_Create(CopySupplierParameter parameter)
        {
            using (BypassPropertyChecks)
            {
                var sourceSupplier = GetSupplier(parameter.SupplierId);
                this.DataPortal_Create();
                CopySupplier(sourceSupplier);
            }
            base.DataPortal_Create();
        }

        /// <summary>
        /// Copies the specified source supplier.
        /// </summary>
        /// <param name="sourceSupplier">The source supplier.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void CopySupplier(Supplier sourceSupplier)
        {
            using (BypassPropertyChecks)
            {
                this.CurrencyId = sourceSupplier.CurrencyId;
                this.LanguageId = sourceSupplier.LanguageId;
                this.Name = sourceSupplier.Name;
                this.NameAffex = sourceSupplier.NameAffex;
                this.Warning = sourceSupplier.Warning;
                this.Notice = sourceSupplier.Notice;
                this.SelfDefined1 = sourceSupplier.SelfDefined1;
                this.SelfDefined2 = sourceSupplier.SelfDefined2;
                this.SelfDefined3 = sourceSupplier.SelfDefined3;
                this.DispatchTypeId = sourceSupplier.DispatchTypeId;
                this.ArticleInfo = sourceSupplier.ArticleInfo;
                this.IsPrintPrice = sourceSupplier.IsPrintPrice;
                this.ShowWarning = sourceSupplier.ShowWarning;
                this.DeliveryCorrectionDaysForOrder = sourceSupplier.DeliveryCorrectionDaysForOrder;
                this.UseOwnDeliveryCorrectionDaysForOrder = sourceSupplier.UseOwnDeliveryCorrectionDaysForOrder;
                this.MarginValue = sourceSupplier.MarginValue;
                this.DispatchTypeId = sourceSupplier.DispatchTypeId;
                this.PhoneNumber = sourceSupplier.PhoneNumber;
                this.EMailAddress = sourceSupplier.EMailAddress;
                this.FaxNumber = sourceSupplier.FaxNumber;
                this.HomePage = sourceSupplier.HomePage;
                this.SkypeName = sourceSupplier.SkypeName;
                this.CustomerNumber = sourceSupplier.CustomerNumber;
                this.IsProductionSupplier = sourceSupplier.IsProductionSupplier;
            }

            MainPostAddress.SetContent(sourceSupplier.MainPostAddress);
            MainVisitAddress.SetContent(sourceSupplier.MainVisitAddress);
            MainDispatchAddress.SetContent(sourceSupplier.MainDispatchAddress);
            foreach (RootAddress rootAddress in sourceSupplier.Addresses)
            {
                this.Addresses.Add(rootAddress.CreateCopy());
            }

            // Removes the default primary contact person added on create, so that only the source
            // supplier's contact persons remain.
            this.ContactPersons.Clear();
            // Stops OnChildChanged from overwriting each copied contact person's phone, fax,
            // e-mail, language and gender with the supplier's values. The flag must be reset after
            // the loop, or later additions would no longer get defaults.
            _suppressContactPersonDataCopy = true;
            foreach (var cp in sourceSupplier.ContactPersons)
            {
                var newCp = cp.CreateCopy();
                this.ContactPersons.Add(newCp);
                foreach (RootAddress adr in AllAddresses)
                {
                    // The null test stops addresses without a contact person from being matched
                    // against a source person whose id is also null.
                    if (adr.ContactPersonId == cp.ContactPersonId && adr.ContactPersonId != null)
                    {
                        adr.ContactPersonId = newCp.ContactPersonId;
                    }
                }
            }
            _suppressContactPersonDataCopy = false;

            foreach (ShowDescriptionAssignedItem item in sourceSupplier.SupplierAssignedSupplierSigns)
            {
                // Sign assignments are copied by id only.
                this.SupplierAssignedSupplierSigns.AddId(item.Id);
            }

            foreach (CustomerCatalog customerCatalog in sourceSupplier.CustomerCatalogs)
            {
                // Each catalog is copied. OnChildChanged then points its TargetId at this
                // supplier.
                this.CustomerCatalogs.Add(customerCatalog.CreateCopy());
            }

            foreach (PaymentModeRelation paymentModeRelation in sourceSupplier.PaymentModes)
            {
                // New relations are created from the source relations, so the two suppliers do not
                // share relation objects.
                this.PaymentModes.Add(PaymentModeRelation.Create(paymentModeRelation));
            } 
        }

        /// <summary>
        /// Loads a Supplier object from the database.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Fetch(Criteria criteria)
        {
            try
            {
                DoFetch(criteria);
            }
            catch (Devart.Data.SqlServer.SqlException exp)
            {
                // Database errors are rethrown as DataLayerException, which carries only the
                // message.
                throw new DataLayerException(exp.Message);
            }
        }

        /// <summary>
        /// Fetches the specified criteria.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        protected void DataPortal_Fetch(GetByCreditorNumberCriteria criteria)
        {
            try
            {
                using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
                {
                    ExecuteFetch(cm.Connection, criteria);
                }
            }
            catch (Devart.Data.SqlServer.SqlException exp)
            {
                // Database errors are rethrown as DataLayerException, which carries only the
                // message.
                throw new DataLayerException(exp.Message);
            }
        }

        /// <summary>
        /// Fetches the by guid.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        protected void DataPortal_Fetch(GetByGuidCriteria criteria)
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                ExecuteFetch(cm.Connection, criteria);
            }
        }

        /// <summary>
        /// Executes the fetch.
        /// </summary>
        /// <param name="cn">The cn.</param>
        /// <param name="criteria">The criteria.</param>
        private void ExecuteFetch(SqlConnection cn, GetByCreditorNumberCriteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                // Looks up the id through the list view, then loads the full details with the same
                // procedure used by the other fetches, so FetchChildren can read the same result
                // set layout.
                cm.CommandText = @"
DECLARE @SupplierId BIGINT
SELECT @SupplierId = [SupplierListView].[SupplierId] FROM [SupplierListView] WHERE [SupplierListView].[CreditorNumber] = @CreditorNumber
EXEC [CSLA_Supplier_GetDetailsById] @SupplierId";
                cm.Parameters.Add("@CreditorNumber", SqlType.BigInt).Value = criteria.CreditorNumber;
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // No row in the first result set means no supplier matched the creditor
                    // number.
                    if (!dr.Read())
                        throw new DataNotFoundException();
                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// Executes the fetch.
        /// </summary>
        /// <param name="cn">The cn.</param>
        /// <param name="criteria">The criteria.</param>
        private void ExecuteFetch(SqlConnection cn, GetByGuidCriteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {

                cm.CommandType = CommandType.Text;
                // Looks up the id through the list view by the supplier identifier, then loads the
                // full details with the same procedure as the other fetches.
                cm.CommandText =
     @"
DECLARE @SupplierId BIGINT
SELECT @SupplierId = [SupplierListView].[SupplierId] FROM [SupplierListView] WHERE [SupplierListView].[SupplierIdentifier] = @Identifier
EXEC [CSLA_Supplier_GetDetailsById] @SupplierId";
                cm.Parameters.Add("@Identifier", SqlType.UniqueIdentifier).Value = criteria.Identifier;
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // No row in the first result set means no supplier matched the identifier.
                    if (!dr.Read())
                        throw new DataNotFoundException();
                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// Executes the fetch.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        private void DoFetch(Criteria criteria)
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand command = cm.CreateCommand())
                {
                    SQLSupplier.GetById.PrepareSqlCommand(command);
                    command.Parameters.AddWithValue("@" + SupplierColumns.SupplierId, criteria.SupplierId);

                    using (var dr = new SafeDataReader(command.ExecuteReader()))
                    {
                        // No row means the id does not exist. GetSupplier(long) turns this
                        // exception into null.
                        if (!dr.Read())
                            throw new SupplierNotFoundException(string.Format("SupplierNotFound (Id:{0})", criteria.SupplierId));
                        FetchObject(dr);
                        FetchChildren(dr);
                    }
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                this.SupplierId = dr.GetInt64(SupplierColumns.SupplierId.ToString());
                this.CreditorNumber = dr.GetInt64(SupplierColumns.CreditorNumber.ToString());
                // Remembers the creditor number as loaded. The setter, the creditor number rule
                // and the save methods compare against this value to tell whether a number is
                // being assigned for the first time.
                this.creditorNumberOld = CreditorNumber;
                this.Name = dr.GetString(SupplierColumns.Name.ToString());
                this.NameAffex = dr.GetString(SupplierColumns.NameAffex.ToString());
                this.CustomerNumber = dr.GetString(SupplierColumns.CustomerNumber.ToString());
                this.Notice = dr.GetString("Notice");
                this.Warning = dr.GetString("Warning");
                this.UpdateTime = dr.GetSmartDate(SupplierColumns.UpdateTime.ToString(), UpdateTime.EmptyIsMin);
                this.DateInsert = dr.GetSmartDate(SupplierColumns.DateInsert.ToString(), DateInsert.EmptyIsMin);
                this.IsActive = dr.GetBoolean(SupplierColumns.IsActive.ToString());
                this.SelfDefined1 = dr.GetString(SupplierColumns.SelfDefined1.ToString());
                this.SelfDefined2 = dr.GetString(SupplierColumns.SelfDefined2.ToString());
                this.SelfDefined3 = dr.GetString(SupplierColumns.SelfDefined3.ToString());
                // The column is read as a 32-bit integer and widened into the long CurrencyId.
                this.CurrencyId = dr.GetInt32("CurrencyId");
                this.MarginValue = dr.GetInt32(SupplierColumns.MarginValue.ToString());
                this.IsPrintPrice = dr.GetBoolean(SupplierColumns.IsPrintPrice.ToString());
                this.ShowWarning = dr.GetBoolean(SupplierColumns.ShowWarning.ToString());
                this.ArticleInfo = dr.GetString(SupplierColumns.ArticleInfo.ToString());
                this.LanguageId = Language.GetLanguage(dr.GetString(SupplierColumns.Language.ToString()));
                // The row version read here is sent back as @TIMESTAMP on update. It has to stay
                // current after every insert and update.
                this.timestamp = (byte[])dr[SupplierColumns.TIMESTAMP.ToString()];
                this.WebBrowserId = dr.GetInt64(SupplierColumns.WebBrowserId.ToString());
                this.WebKeyword = dr.GetString(SupplierColumns.WebKeyword.ToString());
                this.WebCompanyLogin = dr.GetString(SupplierColumns.WebCompanyLogin.ToString());
                this.WebUserName = dr.GetString(SupplierColumns.WebUserName.ToString());
                // The import information is rebuilt from its source id and external id columns.
                ImportSource = ImportInformation.Fetch(dr.GetInt32("ImportSourceId"), dr.GetString("ExternId"));
                // The tree node id is kept so that FileSystem can be loaded lazily later.
                fileSystemId = dr.GetGuid(SupplierColumns.TreeNodeId.ToString());
                // The raw value is cast to a nullable long, so a database null becomes a null
                // DispatchTypeId.
                DispatchTypeId = (long?)dr.GetValue("DispatchTypeId");


                // These three are loaded directly rather than through their setters, so no rules
                // run and no change is recorded while fetching.
                LoadProperty(IsProductionSupplierProperty, dr.GetBoolean(SupplierColumns.IsProductionSupplier.ToString()));
                LoadProperty(DeliveryCorrectionDaysForOrderProperty, dr.GetInt32(SupplierColumns.DeliveryCorrectionDaysForOrder.ToString()));
                LoadProperty(UseOwnDeliveryCorrectionDaysForOrderProperty, dr.GetBoolean(SupplierColumns.UseOwnDeliveryCorrectionDaysForOrder.ToString()));

            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                // The detail query returns its result sets in a fixed order: supplier row, main
                // addresses, other addresses, contact details, supplier signs, customer catalogs,
                // payment modes, contact persons. Each NextResult moves one set forward, so these
                // steps must stay in this order and in step with the query.
                dr.NextResult();
                // The second result set holds only the main addresses. The three main slots are
                // taken from it by type, and it is not kept as Addresses.
                var addressList = RootAddressList.FetchList(dr);
                LoadProperty(MainDispatchAddresseProperty, addressList.GetAddress(AddressType.DispatchAddress, true));
                LoadProperty(MainPostAddresseProperty, addressList.GetAddress(AddressType.PostAddress, true));
                LoadProperty(MainVisitAddresseProperty, addressList.GetAddress(AddressType.VisitAddress, true));

                dr.NextResult();
                // The third result set holds the non-main addresses. It becomes Addresses, which
                // is why AllAddresses has to add the main ones back.
                LoadProperty(AddressesProperty, RootAddressList.FetchList(dr));
                dr.NextResult();
                LoadProperty(ContactDetailsProperty, ContactDetailList.GetContactDetailList(dr));
                dr.NextResult();
                LoadProperty(SupplierAssignedSupplierSignsProperty,
                             ShowDescriptionAssignedList.FetchList(dr, ShowDescriptionSourceEnum.SupplierSign));

                dr.NextResult();
                LoadProperty(CustomerCatalogsProperty,
                             CustomerCatalogList.GetCustomerCatalogList(SupplierId, PrimaryReferenceType.Supplier, dr));

                dr.NextResult();
                LoadProperty(PaymentModesProperty,
                    PaymentModeRelationCollection.Load(dr));
                
                dr.NextResult();
                LoadProperty(ContactPersonsProperty, ContactPersonList.GetContactPersonList(dr));
            }
        }

        /// <summary>
        /// Inserts a new Supplier object in the database.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                ExecuteInsert(cm.Connection);
                UpdateChildren(cm.Connection);
                try
                {
                    // update Creditor Number
                    if (creditorNumberOld != CreditorNumber)
                    {
                        using (SqlCommand command = cm.CreateCommand())
                        {
                            SQLSupplier.UpdateCreditNumber.PrepareSqlCommand(command);
                            command.Parameters.AddWithValue(SQLParams.CreateParamString(SupplierColumns.SupplierId),
                                                            SupplierId);
                            command.Parameters.AddWithValue(SQLParams.CreateParamString(SupplierColumns.CreditorNumber),
                                                            CreditorNumber);
                            command.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception)
                {
                    throw new CreditorNumberAlreadyExistsException(
                        CreditorNumber.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Executes the insert.
        /// </summary>
        /// <param name="cn">The cn.</param>
        private void ExecuteInsert(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLSupplier.CreateNew.PrepareSqlCommand(cm);

                AddInsertParameters(cm);
                cm.ExecuteNonQuery();

                // The insert returns the new row version and SupplierId through output parameters.
                // Both must be read before the children are saved, because the children are given
                // this supplier and SupplierId.
                this.timestamp = (byte[])cm.Parameters["@TIMESTAMP"].Value;
                this.SupplierId = (long)cm.Parameters["@SupplierId"].Value;
                // The created event is published inside ExecuteInsert, before the children and the
                // creditor number are saved.
                SupplierCreatedEvent createdEvent = ServiceBusEventFactory.CreateEvent<SupplierCreatedEvent>();
                createdEvent.SupplierId = this.SupplierId;
                ServiceBusHelper.Publish(createdEvent);
            }
        }

        /// <summary>
        /// Adds the insert parameters.
        /// </summary>
        /// <param name="cm">The cm.</param>
        private void AddInsertParameters(SqlCommand cm)
        {
            cm.Parameters.Add("@Name", SqlType.VarChar).Value = this.Name;
            cm.Parameters.Add("@LanguageId", SqlType.VarChar, 15).Value = this.LanguageId;
            cm.Parameters.Add("@CurrencyId", SqlType.BigInt).Value = this.CurrencyId;
            cm.Parameters.Add("@NameAffex", SqlType.VarChar).Value = this.NameAffex;
            cm.Parameters.Add("@CustomerNumber", SqlType.VarChar).Value = this.CustomerNumber;
            cm.Parameters.Add("@Notice", SqlType.VarChar).Value = this.Notice;
            cm.Parameters.Add("@Warning", SqlType.VarChar).Value = this.Warning;
            cm.Parameters.Add("@SelfDefined1", SqlType.VarChar).Value = this.SelfDefined1;
            cm.Parameters.Add("@SelfDefined2", SqlType.VarChar).Value = this.SelfDefined2;
            cm.Parameters.Add("@SelfDefined3", SqlType.VarChar).Value = this.SelfDefined3;
            cm.Parameters.Add("@IsActive", SqlType.Bit).Value = this.IsActive;
            cm.Parameters.Add("@ArticleInfo", SqlType.VarChar).Value = this.ArticleInfo;
            cm.Parameters.Add("@IsPrintPrice", SqlType.Bit).Value = this.IsPrintPrice;
            cm.Parameters.Add("@ShowWarning", SqlType.Bit).Value = this.ShowWarning;
            // A null dispatch type is sent as DBNull, because a parameter value of null is not
            // sent as a database null.
            cm.Parameters.Add("@DispatchTypeId", SqlType.BigInt).Value = (object)this.DispatchTypeId ?? DBNull.Value;
            cm.Parameters.Add("@promotionalContentANumber", SqlType.VarChar, 5).Value = this.ANumber;
            cm.Parameters.Add("@MarginValue", SqlType.Int).Value = this.MarginValue;
            cm.Parameters.Add("@WebCompanyLogin", SqlType.VarChar).Value = this.WebCompanyLogin;
            cm.Parameters.Add("@WebUserName", SqlType.VarChar).Value = this.WebUserName;
            cm.Parameters.Add("@WebKeyword", SqlType.VarChar).Value = this.WebKeyword;
            cm.Parameters.Add("@WebBrowserId", SqlType.BigInt).Value = this.WebBrowserId;
            cm.Parameters.Add("@ExternId", SqlType.VarChar, 75).Value =
                ImportSource.ExternId;
            cm.Parameters.Add("@ImportSourceId", SqlType.Int).Value = ImportSource.ImportSourceId;
            cm.Parameters.Add("@IsProductionSupplier", SqlType.Bit).Value = ReadProperty(IsProductionSupplierProperty);
            cm.Parameters.Add("@UseOwnDeliveryCorrectionDaysForOrder", SqlType.Bit).Value = ReadProperty(UseOwnDeliveryCorrectionDaysForOrderProperty);
            cm.Parameters.Add("@DeliveryCorrectionDaysForOrder", SqlType.Int).Value = ReadProperty(DeliveryCorrectionDaysForOrderProperty);

            // These output parameters are filled by the insert command and read back in
            // ExecuteInsert.
            cm.Parameters.Add("@SupplierId", SqlType.BigInt).Direction = ParameterDirection.Output;
            cm.Parameters.Add("@TIMESTAMP", SqlType.Timestamp).Direction = ParameterDirection.Output;
        }


        /// <summary>
        /// Updates in the database all changes made to the Supplier object.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                // The supplier row is written only when something is dirty, but children and the
                // creditor number are still processed on every update.
                if (IsDirty)
                {
                    ExecuteUpdate(cm.Connection);
                }
                UpdateChildren(cm.Connection);
                try
                {
                    // update Creditor Number
                    if (creditorNumberOld != CreditorNumber)
                    {
                        using (SqlCommand command = cm.CreateCommand())
                        {
                            SQLSupplier.UpdateCreditNumber.PrepareSqlCommand(command);
                            command.Parameters.AddWithValue(SQLParams.CreateParamString(SupplierColumns.SupplierId),
                                                            SupplierId);
                            command.Parameters.AddWithValue(SQLParams.CreateParamString(SupplierColumns.CreditorNumber),
                                                            CreditorNumber);
                            command.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception)
                {
                    throw new CreditorNumberAlreadyExistsException(
                        CreditorNumber.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        ///     Executes the update.
        /// </summary>
        /// <param name="cn">The cn.</param>
        private void ExecuteUpdate(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLSupplier.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);

                cm.ExecuteNonQuery();

                // The update returns a new row version and a supplier id. Both replace the current
                // values, so the next update sends the current row version.
                this.timestamp = (byte[])cm.Parameters["@NewTIMESTAMP"].Value;
                this.SupplierId = (long)cm.Parameters["@NewSupplierId"].Value;
                SupplierUpdatedEvent updatedEvent = ServiceBusEventFactory.CreateEvent<SupplierUpdatedEvent>();
                updatedEvent.SupplierId = this.SupplierId;
                ServiceBusHelper.Publish(updatedEvent);
            }
        }

        /// <summary>
        ///     Adds the update parameters.
        /// </summary>
        /// <param name="cm">The cm.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void AddUpdateParameters(SqlCommand cm)
        {
            cm.Parameters.Add("@SupplierId", SqlType.BigInt).Value = this.SupplierId;
            cm.Parameters.Add("@Name", SqlType.VarChar).Value = this.Name;
            cm.Parameters.Add("@LanguageId", SqlType.VarChar, 15).Value = this.LanguageId;
            cm.Parameters.Add("@CurrencyId", SqlType.BigInt).Value = this.CurrencyId;
            cm.Parameters.Add("@NameAffex", SqlType.VarChar).Value = this.NameAffex;
            cm.Parameters.Add("@CustomerNumber", SqlType.VarChar).Value = this.CustomerNumber;
            cm.Parameters.Add("@Notice", SqlType.VarChar).Value = this.Notice;
            cm.Parameters.Add("@Warning", SqlType.VarChar).Value = this.Warning;
            cm.Parameters.Add("@SelfDefined1", SqlType.VarChar).Value = this.SelfDefined1;
            cm.Parameters.Add("@SelfDefined2", SqlType.VarChar).Value = this.SelfDefined2;
            cm.Parameters.Add("@SelfDefined3", SqlType.VarChar).Value = this.SelfDefined3;
            cm.Parameters.Add("@IsActive", SqlType.Bit).Value = this.IsActive;
            cm.Parameters.Add("@ArticleInfo", SqlType.VarChar).Value = this.ArticleInfo;
            cm.Parameters.Add("@IsPrintPrice", SqlType.Bit).Value = this.IsPrintPrice;
            cm.Parameters.Add("@ShowWarning", SqlType.Bit).Value = this.ShowWarning;
            // Sends the row version read at fetch or at the last save.
            cm.Parameters.Add("@TIMESTAMP", SqlType.Timestamp).Value = timestamp;
            cm.Parameters.Add("@promotionalContentANumber", SqlType.VarChar, 5).Value = this.ANumber;
            cm.Parameters.Add("@MarginValue", SqlType.Int).Value = this.MarginValue;
            cm.Parameters.Add("@WebCompanyLogin", SqlType.VarChar).Value = this.WebCompanyLogin;
            cm.Parameters.Add("@WebUserName", SqlType.VarChar).Value = this.WebUserName;
            cm.Parameters.Add("@WebKeyword", SqlType.VarChar).Value = this.WebKeyword;
            cm.Parameters.Add("@WebBrowserId", SqlType.BigInt).Value = this.WebBrowserId;
            cm.Parameters.Add("@ExternId", SqlType.VarChar, 75).Value =
                ImportSource.ExternId;
            cm.Parameters.Add("@ImportSourceId", SqlType.Int).Value = ImportSource.ImportSourceId;
            cm.Parameters.Add("@IsProductionSupplier", SqlType.Bit).Value = ReadProperty(IsProductionSupplierProperty);
            cm.Parameters.Add("@UseOwnDeliveryCorrectionDaysForOrder", SqlType.Bit).Value = ReadProperty(UseOwnDeliveryCorrectionDaysForOrderProperty);
            cm.Parameters.Add("@DeliveryCorrectionDaysForOrder", SqlType.Int).Value = ReadProperty(DeliveryCorrectionDaysForOrderProperty);
            // DispatchTypeId is passed through DispatchType.Check before it is written. The
            // checked value is also stored back on the object.
            DispatchTypeId = DispatchType.Check(DispatchTypeId);
            cm.Parameters.Add("DispatchTypeId", SqlType.BigInt).Value = (object)this.DispatchTypeId ?? DBNull.Value;


            // For update
            cm.Parameters.Add("@NewSupplierId", SqlType.BigInt).Direction = ParameterDirection.Output;
            cm.Parameters.Add("@NewTIMESTAMP", SqlType.Timestamp).Direction = ParameterDirection.Output;
        }


        /// <summary>
        /// Updates the children.
        /// </summary>
        /// <param name="cn">The cn.</param>
        private void UpdateChildren(SqlConnection cn)
        {
            // Marks the import information as old so the child update that follows treats it as
            // existing rather than inserting it again.
            this.ImportSource.MarkAsOld();
            DataPortal.UpdateChild(ContactDetails, cn, this);
            DataPortal.UpdateChild(CustomerCatalogs, cn, this);
            DataPortal.UpdateChild(PaymentModes, this, cn);
            // Contact persons are saved before the addresses because the addresses refer to them
            // by id. Saving them gives new persons their database ids.
            DataPortal.UpdateChild(ContactPersons, this, cn);
            // This must run after the contact persons are saved and before
            // FieldManager.UpdateChildren writes the addresses. Otherwise the addresses would
            // still carry the ids the persons had before saving.
            UpdateContactPersonIdsInAddresses();
            // Saves the remaining child fields through the field manager, which includes the
            // address properties.
            FieldManager.UpdateChildren(this, cn);
        }

        /// <summary>
        ///     Synchronise 3.old contactperson ids from 4. with all address ids.
        /// </summary>
        private void UpdateContactPersonIdsInAddresses()
        {
            foreach (RootAddress address in AllAddresses)
            {
                this.UpdateContactPersonIdsInAddress(address);
            }
        }

        /// <summary>
        ///     Synchronise 3.old contactperson ids from 4. with all address id.
        /// </summary>
        /// <param name="address">The address.</param>
        private void UpdateContactPersonIdsInAddress(RootAddress address)
        {
            if (address.ContactPersonId != null)
            {
                // Looks up the address's contact person id in ContactPersons through
                // GetContactPersonIdOldNumber and stores the result on the address. The result may
                // be null, which clears the reference.
                long? oldPersonId = this.ContactPersons.GetContactPersonIdOldNumber(address.ContactPersonId.Value);
                address.ContactPersonId = oldPersonId;
            }
        }


        /// <summary>
        /// Self deletes the Supplier object from database.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_DeleteSelf()
        {
            // Deleting itself goes through the same command that deletes by id list.
            DataPortal_Delete(new Criteria(SupplierId));
        }

        /// <summary>
        /// Deletes the specified criteria.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected void DataPortal_Delete(Criteria criteria)
        {
            var supplierIds = new List<long> { criteria.SupplierId };
            SupplierDeleteCommand.Execute(supplierIds);
        }

        #endregion

        #region " Criterias "

        /// <summary>
        ///     Service containing criteria class not shared with the client
        /// </summary>
        [Serializable]
        protected class GetByCreditorNumberCriteria
        {
            /// <summary>Gets the creditor number.</summary>
            /// <value>The creditor number.</value>
            public long CreditorNumber { get; private set; }

            #region " constructor "

            /// <summary>
            /// Initializes a new instance of the <see cref="GetByCreditorNumberCriteria"/> class.
            /// </summary>
            private GetByCreditorNumberCriteria()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="GetByCreditorNumberCriteria"/> class.
            /// </summary>
            public GetByCreditorNumberCriteria(long creditorNumber)
            {
                CreditorNumber = creditorNumber;
            }

            #endregion
        }

        /// <summary>
        /// The criteria class used to fetch supplier.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            /// <summary>
            /// The customer id.
            /// </summary>
            public readonly long SupplierId;

            /// <summary>
            /// Initializes a new instance of the <see cref="Supplier.Criteria"/> class.
            /// </summary>
            /// <param name="customerId">The customer id.</param>
            public Criteria(long customerId)
            {
                this.SupplierId = customerId;
            }
        }

        /// <summary>
        /// The CreateFromCustomerParameter class used to hold parameter used to create a supplier based on a customer.
        /// </summary>
        [Serializable]
        protected class CreateFromCustomerParameter
        {
            /// <summary>
            /// Prevents a default instance of the <see cref="Supplier.CreateFromCustomerParameter"/> class from being created.
            /// </summary>
            private CreateFromCustomerParameter()
            {

            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Supplier.CreateFromCustomerParameter"/> class.
            /// </summary>
            /// <param name="customerId">The customer id.</param>
            public CreateFromCustomerParameter(long customerId)
            {
                CustomerId = customerId;
            }

            /// <summary>
            /// The id of the customer to use for creating the supplier.
            /// </summary>
            public long CustomerId { get; set; }
        }

        /// <summary>
        /// The CopySupplierParameter is used to hold the parameter when copying one supplier to a new one.
        /// </summary>
        [Serializable]
        protected class CopySupplierParameter
        {
            /// <summary>
            /// Prevents a default instance of the <see cref="Supplier.CopySupplierParameter"/> class from being created.
            /// </summary>
            private CopySupplierParameter()
            {

            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Supplier.CopySupplierParameter"/> class.
            /// </summary>
            /// <param name="supplierId">The supplier id.</param>
            public CopySupplierParameter(long supplierId)
            {
                SupplierId = supplierId;
            }

            /// <summary>
            /// Gets or sets the supplier id.
            /// </summary>
            public long SupplierId { get; set; }
        }

        #endregion

        #region IHasContactDetails

        /// <summary>
        /// Gets or sets the phone number property from ContactDetailList
        /// </summary>
        public string PhoneNumber
        {
            // Assumes a contact detail of each type exists. A new supplier gets all of them in
            // DataPortal_Create.
            get { return this.ContactDetails.GetContactDetail(ContactDetailType.Phone).Value; }
            set { this.ContactDetails.GetContactDetail(ContactDetailType.Phone).Value = value; }
        }

        /// <summary>
        /// Gets or sets the fax number property from ContactDetailList
        /// </summary>
        public string FaxNumber
        {
            get { return this.ContactDetails.GetContactDetail(ContactDetailType.Fax).Value; }
            set { this.ContactDetails.GetContactDetail(ContactDetailType.Fax).Value = value; }
        }

        /// <summary>
        /// Gets or sets the skype name property from ContactDetailList
        /// </summary>
        public string SkypeName
        {
            get { return this.ContactDetails.GetContactDetail(ContactDetailType.Skype).Value; }
            set { this.ContactDetails.GetContactDetail(ContactDetailType.Skype).Value = value; }
        }

        /// <summary>
        /// Gets or sets the EMail address property from ContactDetailList
        /// </summary>
        public string EMailAddress
        {
            get
            {
                return this.ContactDetails.GetContactDetail(ContactDetailType.EMail).Value;
            }
            set
            {
                this.ContactDetails.GetContactDetail(ContactDetailType.EMail).Value = value;
                if (this.HomePage == string.Empty && value.Contains("@"))
                {
                    var split = value.Split('@');
                    this.HomePage = "www." + split[1];
                }
            }
        }

        /// <summary>
        /// Gets or sets the homepage property from ContactDetailList
        /// </summary>
        public string HomePage
        {
            get { return this.ContactDetails.GetContactDetail(ContactDetailType.Homepage).Value; }
            set { this.ContactDetails.GetContactDetail(ContactDetailType.Homepage).Value = value; }
        }

        /// <summary>
        /// Gets or sets the mobile phone number property from ContactDetailList
        /// </summary>
        public string MobilePhone
        {
            get { return this.ContactDetails.GetContactDetail(ContactDetailType.Mobil).Value; }
            set { this.ContactDetails.GetContactDetail(ContactDetailType.Mobil).Value = value; }
        }

        #endregion
        /// <summary>
        /// Deletes the supplier.
        /// </summary>
        /// <param name="supplierIds">The supplier id array.</param>
        /// <returns>
        /// Returns the supplier id.
        /// </returns>
        /// <remarks>
        /// If we hav throw an Exception from GetSuppliers
        /// then there where one or more problems deleting a supplier
        /// but those which was not "in use" has been deletet anyway :-/
        /// </remarks>
        public static long DeleteSupplier(List<long> supplierIds)
        {
            // Suppliers that are still in use may fail while the rest are deleted. The result is
            // whatever SupplierDeleteCommand returns.
            return SupplierDeleteCommand.Execute(supplierIds);
        }

        /// <summary>
        /// Copies the supplier.
        /// </summary>
        public static Supplier Copy(long supplierId)
        {
            try
            {
                return DataPortal.Create<Supplier>(new CopySupplierParameter(supplierId));
            }
            catch (DataPortalException ex)
            {
                throw;
            }
        }

        #region IOwnerReference Members
        /// <summary>
        /// Gets the owner reference.
        /// </summary>
        /// <value></value>
        /// <returns>The owner reference.</returns>
        public int OwnerReferenceType
        {
            // Reports the supplier reference type as an int, for the IOwnerReference contract.
            get { return (int)PrimaryReferenceType.Supplier; }
        }

        /// <summary>
        /// Gets the owner id.
        /// </summary>
        /// <value></value>
        /// <returns>The owner Id.</returns>
        public override long OwnerId
        {
            get { return SupplierId; }
        }

        #endregion

        /// <summary>
        /// Initializes items that have been added to the child lists.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            if (e.ListChangedArgs != null)
            {
                // Only items added to this supplier's own ContactPersons list receive defaults.
                // The same rule applies to catalogs and addresses below.
                if (ReferenceEquals(e.ChildObject, ContactPersons) && e.ListChangedArgs.ListChangedType == ListChangedType.ItemAdded)
                {
                    var contactPersons = e.ChildObject as ContactPersonList;
                    // A contact person added by hand inherits the supplier's phone, fax, e-mail
                    // and language, and gets GenderType.Male. This is skipped while a copy is in
                    // progress.
                    if (contactPersons != null && !_suppressContactPersonDataCopy)
                    {
                        ContactPerson contactPerson = contactPersons[e.ListChangedArgs.NewIndex];
                        contactPerson.PhoneNumber = PhoneNumber;
                        contactPerson.FaxNumber = FaxNumber;
                        contactPerson.EMailAddress = EMailAddress;
                        // ReadProperty is used so that no authorization check runs inside the
                        // event handler.
                        contactPerson.LanguageId = ReadProperty(LanguageProperty);
                        contactPerson.Gender = GenderType.Male;
                    }
                }

                if (ReferenceEquals(e.ChildObject, CustomerCatalogs) && e.ListChangedArgs.ListChangedType == ListChangedType.ItemAdded)
                {
                    var customerCatalogs = e.ChildObject as CustomerCatalogList;
                    CustomerCatalog customerCatalog = customerCatalogs[e.ListChangedArgs.NewIndex];
                    // Ties a newly added catalog to this supplier. For a new supplier SupplierId
                    // is still 0 at that point.
                    customerCatalog.TargetId = SupplierId;
                }

                if (ReferenceEquals(e.ChildObject, Addresses) && e.ListChangedArgs.ListChangedType == ListChangedType.ItemAdded)
                {
                    var addresses = e.ChildObject as RootAddressList;
                    RootAddress address = addresses[e.ListChangedArgs.NewIndex];
                    // A newly added address is given its defaults as soon as it enters the list.
                    address.LoadDefaults();
                }
            }
        }

        #region " Custom Rule "

        /// <summary>
        /// Checks the CreditorNumber rule.
        /// </summary>
        private class CheckCreditorNumberRule : BusinessRule
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CheckCreditorNumberRule"/> class.
            /// </summary>
            /// <param name="primaryProperty">The primary property.</param>
            public CheckCreditorNumberRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // The creditor number is the only input the rule reads from the property values.
                this.InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            /// <summary>
            ///     Executes the business rule method.
            /// </summary>
            /// <param name="context">
            ///     The <see cref="RuleContext"/> object passed by
            ///     the caller.
            /// </param>
            protected override void Execute(RuleContext context)
            {
                var supplier = context.Target as Supplier;
                if (supplier == null)
                {
                    return;
                }
                long value = supplier.CreditorNumber;
                // The duplicate check runs only when a number is being assigned for the first
                // time: the value is non-zero and the loaded value is 0. An already stored number
                // is never re-checked.
                if (value != 0 && supplier.creditorNumberOld == 0)
                {
                    // The existence check queries the database on every rule run that meets the
                    // condition above.
                    if (CreditorNumberCommands.CreditorNumberExists(value))
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

                        string message = translator.GetLanguageString("DuplicateCreditorNumber");

                        context.AddErrorResult(PrimaryProperty, message);
                    }
                }
            }
        }

        private class NameChangedRule : BusinessRule
        {
            public NameChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                this.InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var supplier = context.Target as Supplier;
                if (supplier == null)
                    return;
                
                // A main address follows a name change only if it still held the old name. An
                // address renamed by the user keeps its own name. For example, renaming "Acme" to
                // "Acme Ltd" updates only the main addresses whose Name is still "Acme".
                if (supplier.MainDispatchAddress.Name == supplier.NameBeforeChange)
                    supplier.MainDispatchAddress.Name = supplier.Name;

                if (supplier.MainPostAddress.Name == supplier.NameBeforeChange)
                    supplier.MainPostAddress.Name = supplier.Name;

                if (supplier.MainVisitAddress.Name == supplier.NameBeforeChange)
                    supplier.MainVisitAddress.Name = supplier.Name;
                
            }
        }
                
        private class NameAffexChangedRule : BusinessRule
        {
            public NameAffexChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                this.InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var supplier = context.Target as Supplier;
                if (supplier == null)
                    return;

                // A main address follows an affix change only if it still held the previous affix.
                // Custom affixes on an address are kept.
                if (supplier.MainDispatchAddress.NameAffex == supplier.NameAffexBeforeChange)
                    supplier.MainDispatchAddress.NameAffex = supplier.NameAffex;

                if (supplier.MainPostAddress.NameAffex == supplier.NameAffexBeforeChange)
                    supplier.MainPostAddress.NameAffex = supplier.NameAffex;

                if (supplier.MainVisitAddress.NameAffex == supplier.NameAffexBeforeChange)
                    supplier.MainVisitAddress.NameAffex = supplier.NameAffex;

            }
        }

        #endregion


        /// <summary>
        /// Sets the a-number of a supplier
        /// </summary>
        public static void SetANumber(long id, string number)
        {
            DataPortal.Execute(new SetANumberCommand(id, number));
        }

        /// <summary>
        /// Gets the supplier by import data.
        /// </summary>
        /// <param name="importSource">The import source.</param>
        /// <param name="externId">The extern id.</param>
        /// <returns></returns>
        public static ExternalReferenceId GetSupplierByImportData(IImportSource importSource, string externId)
        {
            return GetIdByImportDataCommand.Search(importSource, externId, ImportDataTypes.Supplier);
        }

        public PrimaryReferenceType ReferenceType
        {
            get { return PrimaryReferenceType.Supplier; }
        }

        /// <summary>
        /// Gets a value indicating whether [has been printed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [has been printed]; otherwise, <c>false</c>.
        /// </value>
        public bool HasBeenPrinted
        {
            get { return _HasBeenPrinted; }
            set { _HasBeenPrinted = value; }
        }
         
        /// <summary>
        /// Returns true if the supplier has been imported
        /// </summary>
        public bool IsImported
        {
            get { return ImportSource.ImportSourceId != 0; }
        }

        /// <summary>
        /// Updates the source of the import.
        /// </summary>
        /// <param name="supplierId">The supplier id.</param>
        /// <param name="importSource">The import source.</param>
        /// <param name="externId">The extern id.</param>
        public static void SetSupplierImportData(long supplierId, IImportSource importSource, string externId)
        {
            // A null external id is rejected before the command runs.
            if (externId == null)
                throw new ArgumentNullException("externId");
            SetSupplierImportDataCommand.SetImportData(supplierId, importSource, externId);
        }

        /// <summary>
        /// Adds a payment mode.
        /// </summary>
        /// <param name="paymentMode">The payment mode.</param>
        /// <returns></returns>
        public PaymentModeRelation AddPaymentMode(IPaymentMode paymentMode)
        {
            Guard.IsNotNull(paymentMode, "paymentMode");
            if (!PaymentModes.Contains(paymentMode))
            {
                var relation = PaymentModeRelation.Create(paymentMode);
                PaymentModes.Add(relation);
                return relation;
            }
            // When the mode is already assigned, the existing relation is returned instead of a
            // second one, so each payment mode appears at most once in PaymentModes.
            return Guard.IsNotNull(PaymentModes.GetRelation(paymentMode));
        }

        public void RemovePaymentMode(IPaymentMode row)
        {
            PaymentModeRelation relation = PaymentModes.GetRelation(row);
            // Removing a payment mode that is not assigned does nothing.
            if (relation != null)
            {
                PaymentModes.Remove(relation);
            }
        }

          /// <summary>
        /// Gets a supplier based on a customer.
        /// </summary>
        /// <param name="customerId">The id of the customer.</param>
        public static Supplier CreateFromCustomer(long customerId)
        {
            try
            {
                return DataPortal.Create<Supplier>(new CreateFromCustomerParameter(customerId));
            }
            catch (DataPortalException ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns a boolean value indicating whether a specified supplier has been added to the list of known production suppliers.
        /// </summary>
        /// <param name="supplierId">The id of the supplier to verify.</param>
        public static bool IsSupplierProductionSupplier(long supplierId)
        {
            var productionSupplierIds = Beldelin.PromotionalOffice.Library.SearchModels.SearchCommand.GetProductionSupplierIdCommand.Execute();
            // Membership is checked against the full list of production supplier ids, which is
            // fetched on each call.
            if (productionSupplierIds.Contains(supplierId))
                return true;

            return false;
        }

        /// <summary>
        ///     Gets a single address.
        /// </summary>
        /// <param name="addressType">Type of the address.</param>
        /// <returns>An <see cref="Address"/> object containing the combined information.</returns>
        public Address GetMainAddress(AddressType addressType)
        {
            RootAddress mainAddress = null;
            switch (addressType)
            {
                case AddressType.DispatchAddress:
                    mainAddress = this.MainDispatchAddress;
                    break;
                case AddressType.PostAddress:
                    mainAddress = this.MainPostAddress;
                    break;
                case AddressType.VisitAddress:
                    mainAddress = this.MainVisitAddress;
                    break;
            }

            // Address types other than dispatch, post and visit have no main address and give
            // null.
            if (mainAddress == null)
                return null;

            ContactPerson chiefContactPerson = null;
            if (mainAddress.ContactPersonId != null)
            {
                chiefContactPerson = this.ContactPersons.GetContactPerson(mainAddress.ContactPersonId.Value);
            }

            // If the address names no contact person, or the named person is not in the list, the
            // main contact person or another one is used instead.
            if (chiefContactPerson == null)
            {
                chiefContactPerson = ContactPersons.GetMainOrOtherContactPerson();
            }

            return
                Address.CreateNewObject(mainAddress,
                                       chiefContactPerson);
        }

        private Boolean _HasBeenPrinted;
        #region " Members "

        private bool _suppressContactPersonDataCopy;
        #endregion
    }

    #endregion " Business Methods "
}
