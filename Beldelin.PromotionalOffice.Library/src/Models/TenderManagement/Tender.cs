using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using Csla;
using Csla.Core;
using Csla.Rules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Commands;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.FileManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SelectionLists;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Security;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Servicebus.Messages;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// Tender root object registered for the quotation and tender summary reports. Besides its own
    /// data it implements the tree-node owner, owner and XML creator roles. Several members near
    /// the end (automatic delivery conditions, package count, weight, volume) throw
    /// InvalidOperationException because they have no meaning for a tender.
    /// </summary>
    [Serializable]
    [Beldelin.PromotionalOffice.Module.Report.ReportType(Module.Report.ReportType.QuotationReport)]
    [Beldelin.PromotionalOffice.Module.Report.ReportType(Module.Report.ReportType.TenderSummary)]
    // ReSharper disable once InconsistentNaming
    public class Tender : POTenderIndentBase<Tender>, ITreeNodeOwner, IOwner, IXmlTenderIndentCreator
    {
        #region Properties

        /// <summary>
        /// Registered with an explicit name and, unlike the other child lists, without
        /// RelationshipTypes.Child. DataPortal_Create fills it from the default category,
        /// FetchChildren loads it from the eighth result set after the header, Copy replaces it,
        /// and the getter near the end of the class creates an empty list when nothing was loaded
        /// yet.
        /// </summary>
        internal static readonly PropertyInfo<TenderAssignedCustomEventList> TenderAssignedCustomEventsProperty = RegisterProperty<TenderAssignedCustomEventList>(p => p.TenderAssignedCustomEvents, "TenderAssignedCustomEvents");

        /// <summary>
        /// Gets or sets the file system.
        /// </summary>
        /// <value>The file system.</value>
        public TenderFileSystem FileSystem
        {
            get { return GetProperty(FileSystemProperty); }
            internal set { SetProperty(FileSystemProperty, value); }
        }

        /// <summary>
        /// Loaded only in PostFetch, and only when the fetched file-system id is not Guid.Empty.
        /// Copy and ConvertIndentToTender set it to null, so a derived tender does not keep the
        /// source's file system; files of the source are instead copied in PostInsert through the
        /// convert data.
        /// </summary>
        private static readonly PropertyInfo<TenderFileSystem> FileSystemProperty = RegisterProperty<TenderFileSystem>(p => p.FileSystem, "File System");

        private static readonly PropertyInfo<TenderPaymentModeList> TenderPaymentModesProperty = RegisterProperty<TenderPaymentModeList>(p => p.TenderPaymentModes);
        /// <summary>
        /// Gets the payment modes.
        /// </summary>
        public TenderPaymentModeList TenderPaymentModes
        {
            get
            {
                // Lazy creation: on the first read without a loaded field, an empty list is
                // registered, so callers never get null. FetchChildren, SetCustomer and
                // ConvertIndentToTender later replace or refill this list.
                if (!FieldManager.FieldExists(TenderPaymentModesProperty))
                {
                    LoadProperty(TenderPaymentModesProperty, AssignedPaymentModeList<TenderPaymentModeList, TenderPaymentMode>.NewAssignedPaymentModeList());
                }
                return GetProperty(TenderPaymentModesProperty);
            }
        }

        /// <summary>
        /// Filled from columns 69 and 70 on fetch, and overwritten with the current user only by
        /// Copy. TenderPositions_ListChanged updates the Creator names on each recalculation but
        /// never these, so they keep the name of whoever first created the tender.
        /// </summary>
        private static readonly PropertyInfo<string> FirstCreatorFirstNameProperty = RegisterProperty<string>(p => p.FirstCreatorFirstName);
        /// <summary>
        /// Firstname of first Creator
        /// </summary>
        public string FirstCreatorFirstName
        {
            get { return GetProperty(FirstCreatorFirstNameProperty); }
            private set { SetProperty(FirstCreatorFirstNameProperty, value); }
        }

        private static readonly PropertyInfo<string> FirstCreatorLastNameProperty = RegisterProperty<string>(p => p.FirstCreatorLastName);
        /// <summary>
        /// Lastname of first Creator
        /// </summary>
        public string FirstCreatorLastName
        {
            get { return GetProperty(FirstCreatorLastNameProperty); }
            private set { SetProperty(FirstCreatorLastNameProperty, value); }
        }

        /// <summary>
        /// Child list created lazily like the other lists. Its id list is pushed into every
        /// position that is added, replaced or loaded as PriceGroupSignIdList, so a change of
        /// customer in SetCustomer affects the pricing of positions added afterwards.
        /// </summary>
        private static readonly PropertyInfo<AssignedPriceGroupSignList> PriceGroupsProperty = RegisterProperty<AssignedPriceGroupSignList>(p => p.PriceGroups, RelationshipTypes.Child);
        public AssignedPriceGroupSignList PriceGroups
        {
            get
            {
                if (!FieldManager.FieldExists(PriceGroupsProperty))
                {
                    LoadProperty(PriceGroupsProperty, AssignedPriceGroupSignList.NewAssignedPriceGroupSignList());
                }
                return GetProperty(PriceGroupsProperty);
            }
        }

        /// <summary>
        /// Written by CloseTender and cleared by OpenTender and Copy. When it has no value it is
        /// sent to the database as DBNull.
        /// </summary>
        private static readonly PropertyInfo<long?> RejectionReasonIdProperty = RegisterProperty<long?>(p => p.RejectionReasonId);
        /// <summary>
        /// The Id of the choosen RejectionReason
        /// </summary>
        public long? RejectionReasonId
        {
            get { return GetProperty(RejectionReasonIdProperty); }
            set { SetProperty(RejectionReasonIdProperty, value); }
        }

        /// <summary>
        /// Limited to 255 characters by a POMaxLength rule in AddCustomRules, which matches the
        /// VarChar(255) parameter used on insert and update.
        /// </summary>
        private static readonly PropertyInfo<string> RejectionReasonNoticeProperty = RegisterProperty<string>(p => p.RejectionReasonNotice);
        /// <summary>
        /// A notice added to the choosen rejection Reason
        /// </summary>
        public string RejectionReasonNotice
        {
            get { return GetProperty(RejectionReasonNoticeProperty); }
            set { SetProperty(RejectionReasonNoticeProperty, value); }
        }

        private static readonly PropertyInfo<int?> IndentProbabilityProperty = RegisterProperty<int?>(p => p.IndentProbability);
        /// <summary>
        /// Indicates the chance in %
        /// </summary>
        public int? IndentProbability
        {
            get { return GetProperty(IndentProbabilityProperty); }
            set
            {
                // Assignments are silently ignored whenever the assigned custom events yield a
                // probability. In that case the value only changes through
                // UpdateIndentProbability, which writes the field with LoadProperty and so
                // bypasses this check. Example: if the events yield 60, assigning 30 leaves 60.
                if (TenderAssignedCustomEvents.GetIndentProbability().HasValue)
                {
                    return;
                }

                SetProperty(IndentProbabilityProperty, value);
            }
        }

        /// <summary>
        /// Set from the TenderValidityDays setting on create and on copy; IsExpired compares its
        /// date part against today.
        /// </summary>
        private static readonly PropertyInfo<PODate> ValidUpToProperty = RegisterProperty<PODate>(p => p.ValidUpTo);
        /// <summary>
        /// Sets or gets the valid to date
        /// </summary>
        public PODate ValidUpTo
        {
            get { return GetProperty(ValidUpToProperty); }
            set { SetProperty(ValidUpToProperty, value); }
        }
        public DateTime? ValidUpToDateTime
        {
            // Passes the value through the conversions between PODate and DateTime? that PODate
            // provides, so callers that work with plain nullable dates can read and write the same
            // field.
            get { return ValidUpTo; }
            set { ValidUpTo = value; }
        }

        /// <summary>
        /// At most 30 characters (rule and VarChar(30) parameter). Because its name is in the list
        /// in OnPropertyChanged, changing it calls MarkAsNew, so the next save inserts a new
        /// record.
        /// </summary>
        private static readonly PropertyInfo<string> TenderNumberPrefixProperty = RegisterProperty<string>(p => p.TenderNumberPrefix);
        /// <summary>
        /// The prefix of the tender number
        /// </summary>
        public string TenderNumberPrefix
        {
            get { return GetProperty(TenderNumberPrefixProperty); }
            set { SetProperty(TenderNumberPrefixProperty, value); }
        }

        /// <summary>
        /// Zero means the tender has no number yet. In that case TenderNumberString and
        /// TenderNumberFull show a translated "Preview", and PrepareInsert skips its concurrency
        /// check. Copy and CombineTenders reset it to 0; only fetch and those methods write it,
        /// because the setter is private.
        /// </summary>
        private static readonly PropertyInfo<long> TenderNumberProperty = RegisterProperty<long>(p => p.TenderNumber);
        /// <summary>
        /// The tender number
        /// </summary>
        public long TenderNumber
        {
            get { return GetProperty(TenderNumberProperty); }
            private set { SetProperty(TenderNumberProperty, value); }
        }

        /// <summary>
        /// At most 30 characters; changing it marks the tender as new, as with the prefix.
        /// </summary>
        private static readonly PropertyInfo<string> TenderNumberSuffixProperty = RegisterProperty<string>(p => p.TenderNumberSuffix);
        /// <summary>
        /// The suffix of the tender number
        /// </summary>
        public string TenderNumberSuffix
        {
            get { return GetProperty(TenderNumberSuffixProperty); }
            set { SetProperty(TenderNumberSuffixProperty, value); }
        }

        /// <summary>
        /// HasBeenPrinted is true only for the value 2. OpenTender writes 1, Copy writes 0, and
        /// CloseTender writes whatever state id the caller passes. The value is sent on update as
        /// well as on insert.
        /// </summary>
        private static readonly PropertyInfo<long> TenderGeneralStatusIdProperty = RegisterProperty<long>(p => p.TenderGeneralStatusId);
        /// <summary>
        /// The Id of the tender general staus. 1 == not sended, 2 == sended
        /// </summary>
        public long TenderGeneralStatusId
        {
            get { return GetProperty(TenderGeneralStatusIdProperty); }
            set { SetProperty(TenderGeneralStatusIdProperty, value); }
        }

        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);
        /// <summary>
        /// The storage location of the whole tender, 0 = use positionbased storage location
        /// </summary>
        public override int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set
            {
                // A closed tender keeps its storage location: the assignment is dropped without an
                // error. This is why FetchObject uses LoadProperty for this field, because
                // IsClosed is already read from column 9 before column 16, and going through this
                // setter would drop the stored value of a closed tender.
                if (!IsAllowedToChange)
                {
                    return;
                }
                SetProperty(StorageLocationIdProperty, value);
            }
        }

        /// <summary>
        /// Sent only with the insert command; PrepareUpdate does not include it.
        /// </summary>
        private static readonly PropertyInfo<long> TargetIdProperty = RegisterProperty<long>(p => p.TargetId);
        /// <summary>
        /// Intern target id selected by the user
        /// </summary>
        public long TargetId
        {
            get { return GetProperty(TargetIdProperty); }
            set { SetProperty(TargetIdProperty, value); }
        }

        private static readonly PropertyInfo<long> ProjectIdProperty = RegisterProperty<long>(p => p.ProjectId);
        /// <summary>
        /// Intern project id selected by the user
        /// </summary>
        public long ProjectId
        {
            get { return GetProperty(ProjectIdProperty); }
            set { SetProperty(ProjectIdProperty, value); }
        }

        /// <summary>
        /// Central child list. IsValid requires at least one valid entry in it, and the header
        /// selling and buying prices, tax list and latest delivery date are all derived from it.
        /// </summary>
        private static readonly PropertyInfo<TenderPositionList> TenderPositionsProperty = RegisterProperty<TenderPositionList>(p => p.TenderPositions, RelationshipTypes.Child);
        /// <summary>
        /// Contains all tender positions
        /// </summary>
        public TenderPositionList TenderPositions
        {
            get
            {
                // Same lazy creation as the other child lists, so reading the property on a fresh
                // object yields an empty list rather than null.
                if (!FieldManager.FieldExists(TenderPositionsProperty))
                {
                    LoadProperty(TenderPositionsProperty, TenderPositionList.GetNewList());
                }
                return GetProperty(TenderPositionsProperty);
            }
        }

        /// <summary>
        /// Each position or betterment that is added or replaced adds the article groups of its
        /// article here and also links them on itself.
        /// </summary>
        private static readonly PropertyInfo<TenderArticleGroupList> TenderArticleGroupsProperty = RegisterProperty<TenderArticleGroupList>(p => p.TenderArticleGroups, RelationshipTypes.Child);
        /// <summary>
        /// Contains all the Tender article group
        /// </summary>
        public TenderArticleGroupList TenderArticleGroups
        {
            get
            {
                if (!FieldManager.FieldExists(TenderArticleGroupsProperty))
                {
                    LoadProperty(TenderArticleGroupsProperty, TenderArticleGroupList.NewTenderArticleGroupList());
                }
                return GetProperty(TenderArticleGroupsProperty);
            }
        }

        /// <summary>
        /// Replaced from the customer's assigned branches whenever SetCustomer runs.
        /// </summary>
        private static readonly PropertyInfo<TenderBranchList> TenderBranchesProperty = RegisterProperty<TenderBranchList>(p => p.TenderBranches, RelationshipTypes.Child);
        /// <summary>
        /// Contains all assigned branches
        /// </summary>
        public TenderBranchList TenderBranches
        {
            get
            {
                if (!FieldManager.FieldExists(TenderBranchesProperty))
                {
                    LoadProperty(TenderBranchesProperty, TenderBranchList.NewTenderBranchList());
                }
                return GetProperty(TenderBranchesProperty);
            }
        }

        /// <summary>
        /// Replaced from the customer's assigned signs whenever SetCustomer runs.
        /// </summary>
        private static readonly PropertyInfo<TenderSignList> TenderSignsProperty = RegisterProperty<TenderSignList>(p => p.TenderSigns, RelationshipTypes.Child);
        /// <summary>
        /// Contains all assigned signs
        /// </summary>
        public TenderSignList TenderSigns
        {
            get
            {
                if (!FieldManager.FieldExists(TenderSignsProperty))
                {
                    LoadProperty(TenderSignsProperty, TenderSignList.NewTenderSignList());
                }
                return GetProperty(TenderSignsProperty);
            }
        }

        /// <summary>
        /// Built in SetCustomer from the customer's discounts valid at DateInsert. Every new
        /// position or betterment receives them through SetDiscount.
        /// </summary>
        private static readonly PropertyInfo<TenderDiscountList> TenderDiscountsProperty = RegisterProperty<TenderDiscountList>(p => p.TenderDiscounts, RelationshipTypes.Child);
        /// <summary>
        /// Contains all assigned discounts
        /// </summary>
        public TenderDiscountList TenderDiscounts
        {
            get
            {
                if (!FieldManager.FieldExists(TenderDiscountsProperty))
                {
                    LoadProperty(TenderDiscountsProperty, TenderDiscountList.NewTenderDiscountList());
                }
                return GetProperty(TenderDiscountsProperty);
            }
        }

        /// <summary>
        /// Guarded by a NotZeroRule and defaulted from the DefaultTenderCategorie setting on
        /// create. Every change triggers UpdateAssignedCustomEventList through OnPropertyChanged,
        /// which adds and removes custom events to match the category's event definitions.
        /// </summary>
        private static readonly PropertyInfo<int> TenderCategoriesIdProperty = RegisterProperty<int>(p => p.TenderCategoriesId);
        /// <summary>
        /// The Id of the TenderCategorie
        /// </summary>
        public int TenderCategoriesId
        {
            get { return GetProperty(TenderCategoriesIdProperty); }
            set { SetProperty(TenderCategoriesIdProperty, value); }
        }

        /// <summary>
        /// The third RegisterProperty argument makes the default true. SetCustomer throws when it
        /// is false, and it is written only by SetCustomer, which sets it back to true.
        /// </summary>
        private static readonly PropertyInfo<bool> AllowChangeCustomerProperty = RegisterProperty<bool>(p => p.AllowChangeCustomer, "AllowChangeCustomer", true);
        /// <summary>
        /// Indicates if the customer has been already set.
        /// </summary>
        public bool AllowChangeCustomer
        {
            get { return GetProperty(AllowChangeCustomerProperty); }
            private set { SetProperty(AllowChangeCustomerProperty, value); }
        }

        private static readonly PropertyInfo<bool> AllowAddTenderPositionProperty = RegisterProperty<bool>(p => p.AllowAddTenderPosition);
        /// <summary>
        /// Indicates if the customer and a storage location has been already set.
        /// </summary>
        public bool AllowAddTenderPosition
        {
            get { return GetProperty(AllowAddTenderPositionProperty); }
            private set
            {
                // The assigned value is ignored; the stored value is recomputed from the current
                // customer and storage location. Example: with CustomerId 17 and StorageLocationId
                // 0, assigning true still stores false. Callers therefore assign it only after
                // both ids are set, as FetchObject does after reading columns 16 and 20.
                if (CustomerId > 0 && StorageLocationId > 0)
                {
                    value = true;
                }
                else
                {
                    value = false;
                }
                SetProperty(AllowAddTenderPositionProperty, value);
            }
        }

        /// <summary>
        /// Sent as decimal(16,4) on both insert and update.
        /// </summary>
        private static readonly PropertyInfo<decimal> ExpectedIndentValueProperty = RegisterProperty<decimal>(p => p.ExpectedIndentValue);
        /// <summary>
        /// Expected Indent value
        /// </summary>
        public decimal ExpectedIndentValue
        {
            get { return GetProperty(ExpectedIndentValueProperty); }
            set { SetProperty(ExpectedIndentValueProperty, value); }
        }

        private static readonly PropertyInfo<LinkList> LinksProperty = RegisterProperty<LinkList>(p => p.Links, RelationshipTypes.Child);
        /// <summary>
        /// Property to get a Collection with custom links
        /// </summary>
        public LinkList Links
        {
            get
            {
                // Unlike the other lists there is no lazy creation here. The field stays empty
                // until DataPortal_Create or FetchChildren loads it, so reading Links on an object
                // built by other means can give null.
                return GetProperty(LinksProperty);
            }
        }

        /// <summary>
        /// Taken from the customer in SetCustomer or from the indent in ConvertIndentToTender.
        /// Changing it marks the tender as new through OnPropertyChanged.
        /// </summary>
        private static readonly PropertyInfo<long?> TenderAdministrativeUserIdProperty = RegisterProperty<long?>(p => p.TenderAdministrativeUserId);
        /// <summary>
        /// The Id of the administrative user
        /// </summary>
        public long? TenderAdministrativeUserId
        {
            get { return GetProperty(TenderAdministrativeUserIdProperty); }
            set { SetProperty(TenderAdministrativeUserIdProperty, value); }
        }

        /// <summary>
        /// The tender id
        /// </summary>
        [DataObjectField(true)]
        public long TenderId { get { return PrimaryId; } }

        /// <summary>
        /// Indicates if the tender has been already printed, or has been sent via email.
        /// </summary>
        public bool HasBeenPrinted
        {
            // Only status 2 counts as printed or sent; statuses 0, 1 and any others read as not
            // printed.
            get { return TenderGeneralStatusId == 2; }
        }

        /// <summary>
        /// Gets a displayable tender number.
        /// </summary>
        public string TenderNumberString
        {
            get
            {
                // An unnumbered tender shows the translated word "Preview" in the dispatch address
                // language. Otherwise prefix, number and suffix are concatenated with no
                // separator, for example "AN-" + 1234 + "/B" gives "AN-1234/B".
                if (TenderNumber == 0)
                {
                    return TranslatorClass.GetLanguageString("Preview", TenderIndentAddress.DispatchAddress.Language);
                }
                return string.Format("{0}{1}{2}", TenderNumberPrefix, TenderNumber, TenderNumberSuffix);
            }
        }

        /// <summary>
        /// Margin with 2 decimal places
        /// </summary>
        public decimal Margin
        {
            // Computed by the Calculation helper from the header SellingPrice and BuyingPrice,
            // which CalculateSellingPrice and CalculateBuyingPrice keep current whenever positions
            // change.
            get { return Calculation.GetMarginWith2Decimals(SellingPrice, BuyingPrice); }
        }
        
        /// <summary>
        /// Margin in euro
        /// </summary>
        public decimal MarginEuro
        {
            // Plain difference of the header prices, for example a selling price of 120.00 and a
            // buying price of 80.00 give 40.00.
            get { return SellingPrice - BuyingPrice; }
        }
        
        /// <summary>
        /// Margin in percent
        /// </summary>
        public decimal MarginPercent
        {
            get { return Calculation.GetMarginPercent(SellingPrice, BuyingPrice); }
        }

        /// <summary>
        /// Gets a description of the tender payment modes.
        /// </summary>
        public string TenderPaymentModeString
        {
            get { return TenderPaymentModes.ToString(); }
        }
        public override bool IsValid
        {
            get
            {
                // An otherwise valid tender with no positions is invalid, so it cannot be saved
                // through normal CSLA validation until at least one position exists.
                return base.IsValid && TenderPositions.IsValid && TenderPositions.Count > 0;
            }
        }

        /// <summary>
        /// Gets the price.
        /// </summary>
        /// <value>
        /// The price.
        /// </value>
        public decimal GetPrice
        {
            get
            {
                // Reads the unrounded total from the position list, unlike the header
                // SellingPrice, which CalculateSellingPrice rounds to two decimal places.
                return TenderPositions.SellingPrice;
            }
        }

        /// <summary>
        /// Hides the inherited IsNew only to add the Bindable and Browsable attributes for data
        /// binding; the value itself is the base one.
        /// </summary>
        [Bindable(true), Browsable(true)]
        public bool IsNew
        {
            get { return base.IsNew; }
        }

        [Bindable(BindableSupport.Yes)]
        public SaleTaxValueList SaleTaxValueList
        {
            get
            {
                // A new list is built on every read, so a bound control sees the current positions
                // without any caching.
                return GetSaleSaleTaxValueList();
            }
        }

        public bool IsAllowedToChange
        {
            get
            {
                // Closed tenders refuse changes to the storage location through this flag.
                return !IsClosed;
            }
        }

        /// <summary>
        /// Set from column 50 in FetchObject and consumed in PostFetch to load the file system.
        /// </summary>
        private Guid fileSystemId;
        /// <summary>
        /// Read from the OrderStockArticleWithIndentOrdering setting on create and again in
        /// PostFetch, and copied into each position that is loaded or added.
        /// </summary>
        private bool _orderingStockArticlesAllowed;

        /// <summary>
        /// Counts calls of GetCustomerActualInformations so that, unless a new check is requested,
        /// the customer check runs only once. SetCustomer resets it to 0 before checking a newly
        /// chosen customer.
        /// </summary>
        private int callCounterGetCustomerActualInformations = 0;
        private int CallCounterGetCustomerActualInformations
        {
            get { return callCounterGetCustomerActualInformations; }
            set { callCounterGetCustomerActualInformations = value; }
        }

        /// <summary>
        /// Gets the selling price + the sale tax value
        /// </summary>
        public decimal SellingPriceWithTax
        {
            get
            {
                // Tax amounts per rate are summed and then rounded once. Example: 19% of 100.00
                // gives 19.00 and 7% of 50.00 gives 3.50; the sum 22.50 is added to a selling
                // price of 150.00, giving 172.50.
                var taxes = GetSaleSaleTaxValueList();
                var taxValue = 0m;
                foreach (var taxItem in taxes)
                {
                    taxValue += taxItem.Value;
                }
                taxValue = Math.Round(taxValue, 2, MidpointRounding.AwayFromZero);
                return SellingPrice + taxValue;
            }
        }

        public decimal SellingPriceWithTaxInCustomerCurrency
        {
            get
            {
                // Converts the gross price with the customer currency factor and rounds half away
                // from zero, for example 172.50 × 1.085 = 187.1625, which becomes 187.16.
                return Math.Round(SellingPriceWithTax * CustomerCurrencyFactor, 2, MidpointRounding.AwayFromZero);
            }
        }

        IDirectoryInfo ITreeNodeOwner.FileSystem
        {
            // Explicit interface member; it returns the same object as the public FileSystem
            // property, which is null when no file system was loaded.
            get { return FileSystem; }
        }

        /// <summary>
        /// Full name of the first creator
        /// </summary>
        public string FirstCreatorFullName
        {
            // Combines the names read on fetch or written by Copy through the shared StringHelper.
            get { return StringHelper.CreateFullName(FirstCreatorFirstName, FirstCreatorLastName); }
        }

        /// <summary>
        /// Full name of the first creator without comma
        /// </summary>
        public string FirstCreatorFullNameWithoutComma
        {
            get { return StringHelper.CreateFullNameWithoutComma(FirstCreatorFirstName, FirstCreatorLastName); }
        }

        /// <summary>
        /// Payment target of the first payment mode
        /// </summary>
        public int PaymentModeDays
        {
            // Only the first payment mode counts; an empty list gives 0 days.
            get
            {
                if (TenderPaymentModes.Count > 0)
                {
                    return TenderPaymentModes[0].PaymentTarget;
                }
                return 0;
            }
        }

        /// <summary>
        /// Skonto of the first payment mode
        /// </summary>
        public int PaymentModePercent
        {
            // Same rule as PaymentModeDays, returning the first mode's skonto or 0.
            get
            {
                if (TenderPaymentModes.Count > 0)
                {
                    return TenderPaymentModes[0].Skonto;
                }
                return 0;
            }
        }

        /// <summary>
        /// Number, Prefix and Suffix expose the tender numbering under neutral names. Prefix and
        /// Suffix write through to the numbered properties, so they also trigger MarkAsNew.
        /// </summary>
        public long Number
        {
            get { return TenderNumber; }
        }

        public string Prefix
        {
            get { return TenderNumberPrefix; }
            set { TenderNumberPrefix = value; }
        }

        public string Suffix
        {
            get { return TenderNumberSuffix; }
            set { TenderNumberSuffix = value; }
        }

        /// <summary>
        /// For dispatch, post and invoice alike the target is the customer; the owner, in contrast,
        /// is the tender itself.
        /// </summary>
        public PrimaryReferenceType DispatchPrimaryReferenceType
        {
            get { return PrimaryReferenceType.Customer; }
        }

        public long DispatchTargetId
        {
            get { return CustomerId; }
        }

        public PrimaryReferenceType PostPrimaryReferenceType
        {
            get { return PrimaryReferenceType.Customer; }
        }

        public long PostTargetId
        {
            get { return CustomerId; }
        }

        public PrimaryReferenceType OwnerType
        {
            get { return PrimaryReferenceType.Tender; }
        }

        public long OwnerId
        {
            get { return TenderId; }
        }

        #endregion

        #region Business Methods and Rules

        /// <summary>
        /// Adds the shared common rules first and then the tender-specific ones. The dispatch type,
        /// storage location and category must be non-zero, the prefix and suffix may have at most
        /// 30 characters, the rejection notice at most 255, and a number range must be chosen. The
        /// position rule checks order quantities.
        /// </summary>
        protected override void AddCustomRules()
        {
            AddCommonRules();
            BusinessRules.AddRule(new NotZeroRule(DispatchTypeIdProperty, "PleaseSelectDispatchType"));

            BusinessRules.AddRule(new NotZeroRule(StorageLocationIdProperty, "PleaseSelectAStorageLocation"));

            BusinessRules.AddRule(new NotZeroRule(TenderCategoriesIdProperty, "PleaseSelectATenderCategorie"));

            BusinessRules.AddRule(new POMaxLength(TenderNumberPrefixProperty, 30));

            BusinessRules.AddRule(new POMaxLength(TenderNumberSuffixProperty, 30));

            BusinessRules.AddRule(new POMaxLength(RejectionReasonNoticeProperty, 255));

            // Runs the quantity check against minimum and base purchase order quantities whenever
            // TenderPositions is re-evaluated.
            BusinessRules.AddRule(new CheckTenderPositionsRule(TenderPositionsProperty));

            // Checks that a number range is chosen. The default number range comes from
            // DefaultNumberRangeId on create.
            BusinessRules.AddRule(new NotEmptyGuidRule(NumberRangeIdProperty, "PleaseSelectANumberRange"));
        }

        /// <summary>
        /// Re-entry guard for TenderPositions_ListChanged. Recalculation itself changes properties
        /// that raise child change notifications, and without this flag those notifications would
        /// call the method again while it is still running.
        /// </summary>
        private bool tenderPositionsListChangedRunning;

        /// <summary>
        /// CSLA rule that forwards to CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity.
        /// All results, whether error or warning, are attached to the TenderPositions property.
        /// </summary>
        private class CheckTenderPositionsRule : BusinessRule
        {
            public CheckTenderPositionsRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Declares the primary property as an input so the rule engine hands it to
                // Execute.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }
            protected override void Execute(RuleContext context)
            {
                // The rule does nothing when it is attached to anything other than a Tender.
                var tender = context.Target as Tender;
                if (tender == null)
                {
                    return;
                }

                CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity(tender, context);
            }
        }

        /// <summary>
        /// Groups positions by article and direct-dispatch flag, sums their quantities, and checks
        /// each group first against the minimum purchase order quantity and, only if that is met,
        /// against the purchase order base quantity. All messages are collected into one text that
        /// becomes either an error or a warning on the rule context.
        /// </summary>
        private static bool CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity(Tender tender, RuleContext context)
        {
            // Deleted or closed tenders are not checked, so their saves are never blocked by
            // quantity problems.
            if (tender.IsDeleted || tender.IsClosed)
            {
                return true;
            }
            var result = true;

            // Groups are keyed by article id and direct-dispatch flag, for example "4711-True".
            // Positions of one article that are dispatched directly and positions that are not are
            // therefore checked separately.
            var dictionary = new Dictionary<string, QuantityCheckHelper>();
            foreach (var position in tender.TenderPositions)
            {
                // Positions without a quantity, production articles and expenses take no part in
                // the check.
                if (position.Quantity == null)
                {
                    continue;
                }
                if (position.IsProductionArticle || position.IsExpense)
                {
                    continue;
                }
                var key = string.Format("{0}-{1}", position.ArticleId, position.DirectDispatch);

                if (dictionary.ContainsKey(key))
                {
                    // Later positions only add their quantity. Minimum, base quantity and name
                    // come from the first position of the group that was met.
                    dictionary[key].Quantity = Quantity.SaveSum(dictionary[key].Quantity, position.Quantity);
                }
                else
                {
                    var helper = new QuantityCheckHelper();
                    helper.ArticleId = position.ArticleId;
                    helper.Quantity = position.Quantity;
                    helper.MinimumPurchaseOrderQuantity = position.MinimumPurchaseOrderQuantity;
                    helper.PurchaseOrderBaseQuantity = position.PurchaseOrderBaseQuantity;
                    helper.ArticleName = position.ArticleText1;
                    helper.DirectDispatch = position.DirectDispatch;

                    dictionary.Add(key, helper);
                }
            }
            // blockSaving records whether any failing group uses direct dispatch. The translator
            // service is fetched once from the rule context for all messages.
            var blockSaving = false;
            var tempText = new System.Text.StringBuilder();
            var translatorModule = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
            foreach (var item in dictionary.Values)
            {
                // Example: a minimum of 100 with two positions of 60 and 30 gives a sum of 90,
                // which produces the minimum message. A group that fails here never gets the
                // base-quantity message as well.
                if (item.Quantity < item.MinimumPurchaseOrderQuantity)
                {
                    result = false;

                    if (item.DirectDispatch)
                    {
                        tempText.AppendLine(translatorModule.GetLanguageStringFormat("MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_WithDirectDispatch", item.MinimumPurchaseOrderQuantity, item.ArticleName, item.Quantity));
                        blockSaving = true;
                    }
                    else
                    {
                        tempText.AppendLine(translatorModule.GetLanguageStringFormat("MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_", item.MinimumPurchaseOrderQuantity, item.ArticleName, item.Quantity));
                    }
                }
                else
                {
                    // Example: with a base quantity of 25, a sum of 100 leaves remainder 0 and
                    // passes, while 110 leaves 10 and produces the base-quantity message.
                    if ((item.Quantity % item.PurchaseOrderBaseQuantity).Amount != decimal.Zero)
                    {
                        result = false;

                        if (item.DirectDispatch)
                        {
                            tempText.AppendLine(translatorModule.GetLanguageStringFormat("PurchaseOrderBaseQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_WithDirectDispatch", item.PurchaseOrderBaseQuantity, item.ArticleName, item.Quantity));
                            blockSaving = true;
                        }
                        else
                        {
                            tempText.AppendLine(translatorModule.GetLanguageStringFormat("PurchaseOrderBaseQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_", item.PurchaseOrderBaseQuantity, item.ArticleName, item.Quantity));
                        }
                    }
                }

            }
            // All groups passed, so nothing is added to the context.
            if (result)
            {
                return true;
            }

            var text = tempText.ToString();
            // A failure in any direct-dispatch group, or a user without the UseTenderTemplate
            // company right, makes the text an error that blocks saving. Otherwise the same text
            // is only a warning.
            if (blockSaving || !PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.UseTenderTemplate))
            {
                context.AddErrorResult(text);
            }
            else
            {
                context.AddWarningResult(text);
            }

            return true;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Hidden default constructor
        /// </summary>
        private Tender()
        { /* Require use of factory method */ }

        #endregion

        #region DataPortal methods

        #region Create
        /// <summary>
        /// RunLocal keeps creation on the client side of the data portal. The order of steps below
        /// matters: the category has to be set before its events are created, and the events have
        /// to exist before UpdateIndentProbability reads a probability from them.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {

            var setting = POSettings.GetSettingObject(false);
            // The category is assigned through its property, so OnPropertyChanged also runs
            // UpdateAssignedCustomEventList for it.
            TenderCategoriesId = setting.GetSettingInt("AutomaticSettings", "DefaultTenderCategorie");

            // Replaces the event list with the events the default category defines.
            LoadProperty(TenderAssignedCustomEventsProperty, TenderAssignedCustomEventList.CreateFromTenderCustomEvents(TenderCategoriesId));


            UpdateIndentProbability();

            _orderingStockArticlesAllowed = setting.GetSettingBool("IndentSettings", "OrderStockArticleWithIndentOrdering");
            // Uses the default entry of the storage-location selection list. The assignment goes
            // through the setter, which drops it if the object is closed.
            StorageLocationId = StorageLocationSelectionList.GetList().GetDefaultLocation().StorageLocationId;

            // Without the TenderValidityDays setting ValidUpTo keeps its default value. With a
            // setting of 30 the tender is valid up to 30 days after today.
            var validityDays = setting.GetSettingNullableInt("DefaultValues", "TenderValidityDays");
            if (validityDays.HasValue)
            {
                ValidUpTo = DateTime.Today.AddDays(validityDays.Value);
            }
            // New tenders start with currency id 1 until a customer sets something else.
            CustomerCurrencyId = 1;

            // LoadProperty stores the default number range without running rules or change
            // notifications.
            LoadProperty(NumberRangeIdProperty, setting.GetSettingNullableGuid("DefaultValues", "DefaultNumberRangeId"));

            LoadProperty(LinksProperty, LinkList.Create());

            // The base create runs last, after all defaults have been stored.
            base.DataPortal_Create();
        }
        #endregion

        #region Fetching

        /// <summary>
        /// Prepares the detail command for one tender id. The command returns a header row followed
        /// by the result sets that FetchChildren reads in a fixed order.
        /// </summary>
        protected override void PrepareFetch(SqlCommand cm, GetByIdCriteria criteria)
        {
            SQLTender.GetDetailById.PrepareSqlCommand(cm);
            cm.Parameters.Add("tenderId", SqlType.BigInt).Value = criteria.PrimaryId;
        }

        /// <summary>
        /// Reads the header row by ordinal, so this list must stay in step with the column order of
        /// the detail command. BypassPropertyChecks skips authorization and rules while the values
        /// are loaded.
        /// </summary>
        protected override void FetchObject(Csla.Data.SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64(0);
                TenderNumberPrefix = dr.GetString(1);
                TenderNumber = dr.GetInt64(2);
                TenderNumberSuffix = dr.GetString(3);
                DateInsertSmartDate = dr.GetSmartDate(4);
                Notice = dr.GetString(5);
                Warning = dr.GetString(6);
                BuyingPrice = dr.GetDecimal(7);
                SellingPrice = dr.GetDecimal(8);
                IsClosed = dr.GetBoolean(9);
                HeaderText = dr.GetString(10);
                FooterText = dr.GetString(11);
                CustomerText = dr.GetString(12);
                OwnText = dr.GetString(13);
                UpdateTimeSmartDate = dr.GetSmartDate(14);
                WishDeliveryDateSmartDate = dr.GetPODate(15);
                // LoadProperty bypasses the StorageLocationId setter, which would ignore the value
                // for a tender already marked closed from column 9.
                LoadProperty(StorageLocationIdProperty, dr.GetInt32(16));
                // Keeps the stored location name so it can be shown even if the location itself is
                // later unavailable.
                storageLocationNameBackup = dr.GetString(17);
                TargetId = dr.GetInt64(18);
                ProjectId = dr.GetInt64(19);
                CustomerId = dr.GetInt64(20);
                DebitorNumber = dr.GetInt64(21);
                CustomerName = dr.GetString(22);
                CustomerNameAffex = dr.GetString(23);
                CustomerCreditTotal = dr.GetDecimal(24);
                CustomerNotice = dr.GetString(25);
                CustomerWarning = dr.GetString(26);
                CustomerCurrencyId = dr.GetInt64(27);
                CreatorId = dr.GetInt64(28);
                CreatorFirstName = dr.GetString(29);
                CreatorLastName = dr.GetString(30);
                AgentId = dr.GetInt64(31);
                AgentFirstName = dr.GetString(32);
                AgentLastName = dr.GetString(33);
                // The nullable casts unbox the object the reader returns, which works for a null
                // or for a boxed value of exactly that type. A column whose type differs (for
                // example int instead of bigint for a long?) would throw, because unboxing does
                // not convert.
                DeliveryTermId = (long?)dr.GetValue(34);
                DeliveryTermShow = dr.GetString(35);
                DeliveryTermDescription = dr.GetString(36);
                PhoneContactDetailId = dr.GetInt64(37);
                PhoneValue = dr.GetString(38);
                FaxContactDetailId = dr.GetInt64(39);
                FaxValue = dr.GetString(40);
                MobilContactDetailId = dr.GetInt64(41);
                MobilValue = dr.GetString(42);
                SkypeContactDetailId = dr.GetInt64(43);
                SkypeValue = dr.GetString(44);
                EMailContactDetailId = dr.GetInt64(45);
                EMailValue = dr.GetString(46);
                HomePageContactDetailId = dr.GetInt64(47);
                HomePageValue = dr.GetString(48);
                CustomerLanguageId = Language.GetLanguage(dr.GetString(49));
                // Only remembered here; PostFetch loads the file system after all children are
                // read.
                fileSystemId = dr.GetGuid(50);
                AgentLanguageId = Language.GetLanguage(dr.GetString(51));
                TenderGeneralStatusId = dr.GetInt64(52);
                // ReSharper disable once CoVariantArrayConversion
                timestamp = (byte[])dr[53];                
                TenderCategoriesId = dr.GetInt32(54);
                DispatchTypeId = (long?)dr.GetValue(55);
                DispatchTypeShow = dr.GetString(56);
                DispatchTypeDescription = dr.GetString(57);
                ExpectedIndentValue = dr.GetDecimal(58);
                SaleTaxFree = dr.GetBoolean(59);
                CustomerTaxId = dr.GetString(60);
                SetSellingPriceValue = (decimal?)dr.GetValue(61);
                var setSellingPriceTypeText = dr.GetString(62);
                // An empty text means no price mode was stored. Any other text must be the name of
                // a SetPriceTypeEnum member, otherwise Enum.Parse throws.
                if (string.IsNullOrEmpty(setSellingPriceTypeText))
                {
                    SetSellingPriceType = null;
                }
                else
                {
                    SetSellingPriceType = (SetPriceTypeEnum)Enum.Parse(typeof(SetPriceTypeEnum), setSellingPriceTypeText);
                }
                RejectionReasonId = (long?)dr.GetValue(63);
                RejectionReasonNotice = dr.GetString(64);
                IndentProbability = (int?)dr.GetValue(65);
                JobReference = dr.GetString(66);
                DeliveryNotice = dr.GetString(67);
                ContactNotice = dr.GetString(68);
                FirstCreatorFirstName = dr.GetString(69);
                FirstCreatorLastName = dr.GetString(70);

                // Whatever value is assigned, the private setter recomputes the flag from
                // CustomerId and StorageLocationId, which are both read above.
                AllowAddTenderPosition = true;
                ValidUpTo = dr.GetPODate(71);
                CustomerCurrencyFactor = dr.GetDecimal(72);
                NumberRangeId = dr.GetGuid(73);
                TenderAdministrativeUserId = (long?)dr.GetValue(74);
                BankAccountOwner = dr.GetString(75);
                BankAccountIBAN = dr.GetString(76);
                BankAccountBIC = dr.GetString(77);
            }
        }

        /// <summary>
        /// Each NextResult moves to the next result set. The order is positions, address, article
        /// groups, payment modes, branches, signs, discounts, custom events, price groups and
        /// links, and it must match the detail command. CreateRootIds has to run before
        /// CalculateProductionArticlePricesForMarginCalculation, because that method matches sub
        /// positions by RootId.
        /// </summary>
        protected override void FetchChildren(Csla.Data.SafeDataReader dr)
        {
            dr.NextResult();
            LoadProperty(TenderPositionsProperty, TenderPositionList.GetList(dr, true));
            CreateRootIds();
            CalculateProductionArticlePricesForMarginCalculation(true);

            dr.NextResult();
            LoadProperty(TenderIndentAddressProperty, TenderIndentAddress.FetchObject(dr));

            dr.NextResult();
            LoadProperty(TenderArticleGroupsProperty, TenderArticleGroupList.GetTenderArticleGroupList(dr));

            dr.NextResult();
            LoadProperty(TenderPaymentModesProperty, AssignedPaymentModeList<TenderPaymentModeList, TenderPaymentMode>.GetAssignedPaymentModeList(dr));

            dr.NextResult();
            LoadProperty(TenderBranchesProperty, TenderBranchList.GetTenderBranchList(dr));

            dr.NextResult();
            LoadProperty(TenderSignsProperty, TenderSignList.GetTenderSignList(dr));

            dr.NextResult();
            LoadProperty(TenderDiscountsProperty, TenderDiscountList.GetTenderDiscountList(dr));

            dr.NextResult();
            // Events are fetched with the insert date and wish delivery date read from the header,
            // so the header must be loaded before the children.
            LoadProperty(TenderAssignedCustomEventsProperty, TenderAssignedCustomEventList.FetchList(dr, DateInsertSmartDate, WishDeliveryDateSmartDate));

            dr.NextResult();
            LoadProperty(PriceGroupsProperty, AssignedPriceGroupSignList.GetAssignedPriceGroupSignList(dr));

            dr.NextResult();
            LoadProperty(LinksProperty, LinkList.GetList(dr));

            // Propagates the customer, the price group ids and the insert date to the positions
            // and their betterments, so later price lookups use the tender's date rather than
            // today.
            TenderPositions.CustomerId = CustomerId;
            TenderPositions.PriceGroupSignIdList = PriceGroups.GetIdList();
            foreach (var position in TenderPositions)
            {
                foreach (var betterment in position.TenderBetterments)
                {
                    betterment.InsertDateForPriceCalculation = DateInsert;
                }
                position.InsertDateForPriceCalculation = DateInsert;
            }
        }

        /// <summary>
        /// Calculates the rootId recursiv for all positions
        /// </summary>
        public void CreateRootIds()
        {
            // Builds a map from each position id to its parent id, with BelongsToPosition 0 stored
            // as null. Each position that has a parent gets the result of GetRootId for that
            // parent as RootId; top-level positions get null. Dictionary.Add throws on duplicate
            // position ids.
            var bridge = new Dictionary<long, long?>();
            foreach (var item in TenderPositions)
            {
                bridge.Add(item.PrimaryId, item.BelongsToPosition != 0 ? item.BelongsToPosition : (long?)null);
            }
            var ids = new Dictionary<long, long?>();
            foreach (var item in bridge)
            {
                if (item.Value != null)
                    ids.Add(item.Key, GetRootId(bridge, item.Value.Value));
                else
                    ids.Add(item.Key, item.Value);
            }
            foreach (var item in TenderPositions)
            {
                item.RootId = ids[item.PrimaryId];
            }
        }

        /// <summary>
        /// Calculates the Prices of the Production articles.
        /// Also looks for sub artikel und add the prices ot the parent position.
        /// Do this for margin claculation only.
        /// </summary>
        public void CalculateProductionArticlePricesForMarginCalculation(bool isLoading)
        {
            // For each production-article position, adds to its own buying and selling totals
            // those of every position whose RootId is its id, plus the betterment totals and setup
            // costs of those positions. Example: own totals 10/15, one child 4/6 with a betterment
            // of 1/2 and setup cost 0.5/1 give 15.5/24. isLoading selects
            // SetProductionArticlePrices during fetch; otherwise the two result properties are
            // assigned directly.
            foreach (var position in TenderPositions)
            {
                if (!position.IsProductionArticle)
                {
                    continue;
                }

                var buyingPrice = position.BuyingPricePositionTotalEuro;
                var sellingPrice = position.SellingPricePositionWithDiscount;

                foreach (var tenderSubPosition in TenderPositions)
                {
                    // Positions without a RootId are top-level and never count as sub positions.
                    if (position.PrimaryId != tenderSubPosition.RootId || !tenderSubPosition.RootId.HasValue)
                    {
                        continue;
                    }
                    buyingPrice += tenderSubPosition.BuyingPricePositionTotalEuro;
                    sellingPrice += tenderSubPosition.SellingPricePositionWithDiscount;

                    foreach (var betterment in tenderSubPosition.TenderBetterments)
                    {
                        buyingPrice += betterment.BuyingPricePositionTotalEuro + betterment.SetupCostEK;
                        sellingPrice += betterment.SellingPricePositionWithDiscount + betterment.SetupCostVKWithDiscount;
                    }
                }

                if (isLoading)
                {
                    position.SetProductionArticlePrices(buyingPrice, sellingPrice);
                }
                else
                {
                    position.BuyingPricePositionTotalEuroForProductionArticle = buyingPrice;
                    position.SellingPricePositionWithDiscountForProductionArticle = sellingPrice;
                }
            }
        }

        /// <summary>
        /// Runs after the header and children are loaded. It attaches the file system, sets the
        /// display language of the payment modes and betterments to the post address language, and
        /// builds the tree nodes of every position and betterment.
        /// </summary>
        protected override void PostFetch()
        {
            if (fileSystemId != Guid.Empty)
            {
                LoadProperty(FileSystemProperty, TenderFileSystem.FetchTenderFileSystem(fileSystemId, this));
            }

            var postLanguage = TenderIndentAddress.PostAddress.Language;
            TenderPaymentModes.ShowLanguage = postLanguage;

            var setting = POSettings.GetSettingObject(false);
            // The setting is read again here because a fetched object never runs
            // DataPortal_Create, where the flag is first set.
            _orderingStockArticlesAllowed = setting.GetSettingBool("IndentSettings", "OrderStockArticleWithIndentOrdering");

            foreach (var position in TenderPositions)
            {
                position.LoadTreeNode();
                position.OrderingStockArticlesAllowed = _orderingStockArticlesAllowed;
                foreach (var betterment in position.TenderBetterments)
                {
                    betterment.ShowLanguage = postLanguage;
                    betterment.LoadTreeNode();
                }
            }
        }
        #endregion

        #region Insert

        /// <summary>
        /// Wraps the base insert in a TransactionScope, so the header insert, position updates and
        /// betterment commands in PostInsert commit or roll back together.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            base.DataPortal_Insert();
        }

        protected override void PrepareInsert(SqlCommand cm)
        {
            // Prüfung auf Concurrency-Probleme im Tender
            if (TenderNumber != 0)
            {
                //TenderId ist die gerade geladene tender-id
                //aktiveTenderId ist die letzte TenderId des Ausgangsangebots

                var aktiveTenderId = GetActiveTenderId(TenderId, timestamp);
                // Only tenders that already have a number are checked. A mismatch between the id
                // just loaded and the active id for that timestamp means the tender was saved
                // elsewhere since it was loaded, and the save is refused.
                if (TenderId != aktiveTenderId)
                {
                    throw new InvalidOperationException("TenderChangedSinceLoadSaveNotPossible");
                }
            }
            // Temp positions are turned into stored articles before the header parameters are
            // built, so the positions carry real article ids by the time they are written.
            ProcessTempPositions();

            SQLTender.CreateNew.PrepareSqlCommand(cm);
            using (BypassPropertyChecks)
            {
                SqlParameter param;
                param = cm.Parameters.Add("BuyingPrice", SqlType.Decimal);
                param.Value = BuyingPrice;
                // Money values are sent as decimal(16,4); the customer credit total uses (10,4)
                // and the currency factor (16,6).
                param.Precision = 16;
                param.Scale = 4;
                cm.Parameters.Add("CreatorId", SqlType.BigInt).Value = CreatorId;
                param = cm.Parameters.Add("CustomerCreditTotal", SqlType.Decimal);
                param.Value = CustomerCreditTotal;
                param.Precision = 10;
                param.Scale = 4;
                cm.Parameters.Add("CustomerId", SqlType.BigInt).Value = CustomerId;
                cm.Parameters.Add("CustomerText", SqlType.VarChar).Value = CustomerText;
                cm.Parameters.Add("DeliveryTermId", SqlType.BigInt).Value = DeliveryTermId.HasValue ? DeliveryTermId.Value : (object)DBNull.Value;
                cm.Parameters.Add("DeliveryTermShow", SqlType.VarChar, 10).Value = DeliveryTermShow;
                cm.Parameters.Add("DeliveryTermDescription", SqlType.VarChar, 200).Value = DeliveryTermDescription;
                cm.Parameters.Add("HeaderText", SqlType.VarChar).Value = HeaderText;
                cm.Parameters.Add("FooterText", SqlType.VarChar).Value = FooterText;
                cm.Parameters.Add("Notice", SqlType.VarChar).Value = Notice;
                cm.Parameters.Add("Warning", SqlType.VarChar).Value = Warning;
                cm.Parameters.Add("OwnText", SqlType.VarChar).Value = OwnText;
                param = cm.Parameters.Add("SellingPrice", SqlType.Decimal);
                param.Value = SellingPrice;
                param.Precision = 16;
                param.Scale = 4;
                cm.Parameters.Add("StorageLocationId", SqlType.Int).Value = StorageLocationId;
                cm.Parameters.Add("TargetId", SqlType.BigInt).Value = TargetId;
                cm.Parameters.Add("TenderCategoriesId", SqlType.BigInt).Value = TenderCategoriesId;
                cm.Parameters.Add("TenderNumberId", SqlType.BigInt).Value = TenderNumber;
                cm.Parameters.Add("TenderNumberPrefix", SqlType.VarChar, 30).Value = TenderNumberPrefix;
                cm.Parameters.Add("TenderNumberSuffix", SqlType.VarChar, 30).Value = TenderNumberSuffix;
                // The wish delivery date comes straight from the latest delivery date of the
                // positions, not from the stored header value.
                cm.Parameters.Add("WishDeliveryDate", SqlType.DateTime).Value = TenderPositions.LatestDeliveryDate;
                param = cm.Parameters.Add("ExpectedIndentValue", SqlType.Decimal);
                param.Value = ExpectedIndentValue;
                param.Precision = 16;
                param.Scale = 4;
                cm.Parameters.Add("DispatchTypeId", SqlType.BigInt).Value = DispatchTypeId.HasValue ? DispatchTypeId.Value : (object)DBNull.Value;
                cm.Parameters.Add("DispatchTypeShow", SqlType.VarChar, 10).Value = DispatchTypeShow;
                cm.Parameters.Add("DispatchTypeDescription", SqlType.VarChar, 200).Value = DispatchTypeDescription;
                cm.Parameters.Add("AgentId", SqlType.BigInt).Value = AgentId;
                cm.Parameters.Add("SaleTaxFree", SqlType.Bit).Value = SaleTaxFree;
                cm.Parameters.Add("CustomerTaxId", SqlType.VarChar, 30).Value = CustomerTaxId;
                cm.Parameters.Add("SetSellingPriceType", SqlType.VarChar, 255).Value = SetSellingPriceType.HasValue ? SetSellingPriceType.Value : (object)DBNull.Value;
                param = cm.Parameters.Add("SetSellingPriceValue", SqlType.Decimal);
                param.Value = SetSellingPriceValue.HasValue ? SetSellingPriceValue.Value : (object)DBNull.Value;
                param.Precision = 16;
                param.Scale = 4;
                cm.Parameters.Add("RejectionReasonId", SqlType.BigInt).Value = RejectionReasonId.HasValue ? RejectionReasonId.Value : (object)DBNull.Value;
                cm.Parameters.Add("RejectionReasonNotice", SqlType.VarChar, 255).Value = RejectionReasonNotice;
                cm.Parameters.Add("IndentProbability", SqlType.Int).Value = IndentProbability.HasValue ? IndentProbability.Value : (object)DBNull.Value;
                cm.Parameters.Add("JobReference", SqlType.VarChar, 255).Value = JobReference;
                cm.Parameters.Add("DeliveryNotice", SqlType.VarChar, 255).Value = DeliveryNotice;
                cm.Parameters.Add("ContactNotice", SqlType.VarChar, 255).Value = ContactNotice;
                // DBValue provides the database form of the date, so an empty date can be written.
                cm.Parameters.Add("ValidUpTo", SqlType.DateTime).Value = ValidUpTo.DBValue;
                cm.Parameters.Add("CustomerCurrencyId", SqlType.BigInt).Value = CustomerCurrencyId;
                param = cm.Parameters.Add("CustomerCurrencyFactor", SqlType.Decimal);
                param.Value = CustomerCurrencyFactor;
                param.Precision = 16;
                param.Scale = 6;
                cm.Parameters.Add("NumberRangeId", SqlType.UniqueIdentifier).Value = NumberRangeId;
                cm.Parameters.Add("TenderAdministrativeUserId", SqlType.BigInt).Value = TenderAdministrativeUserId ?? (object)DBNull.Value;
                cm.Parameters.Add("BankAccountOwner", SqlType.VarChar, 255).Value = BankAccountOwner;
                cm.Parameters.Add("BankAccountIBAN", SqlType.VarChar, 34).Value = BankAccountIBAN;
                cm.Parameters.Add("BankAccountBIC", SqlType.VarChar, 11).Value = BankAccountBIC;
            }
            // The new id is read back in PostInsert and becomes PrimaryId.
            cm.Parameters.Add("NewTenderId", SqlType.BigInt).Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// For each temp position, loads the referenced article or creates a new one when ArticleId
        /// is 0 or less. It copies numbers, supplier and the customer, supplier and own texts into
        /// the article in their languages, saves the article on the server, and writes the
        /// resulting article and color/size data back into the position. Copy, CombineTenders,
        /// CopyPosition and ConvertIndentToTender reset ArticleId to 0 on temp positions, so a copy
        /// creates its own article.
        /// </summary>
        private void ProcessTempPositions()
        {
            foreach (var position in TenderPositions)
            {
                if (!position.IsTemp)
                {
                    continue;
                }

                var article = position.ArticleId <= 0
                                            ? Article.NewArticle(PrimaryReferenceType.Article, null)
                                            : Article.GetArticleOnServer(position.ArticleId, PromotionalOfficePrincipalBase.User.Language);
                article.ArticleNumber = position.ArticleNumber;
                article.MyArticleNumber = position.MyArticleNumber;
                // The main supplier is replaced only when it differs from the position's supplier.
                if (article.MainSupplier.SupplierId != position.SupplierId)
                {
                    article.SetNewMainSupplier(position.SupplierId);
                }
                article.IsTemp = true;
                article.DiscountArticle = position.DiscountArticle;

                // Each of the three text sets is stored under its own language, so the customer,
                // supplier and own texts can sit side by side on the same article.
                article.ArticleTexts.Get(ArticleTextType.ArticleName, position.CustomerTextLanguage).Value = position.CustomerTextArticleName;
                article.ArticleTexts.Get(ArticleTextType.ArticleDescription, position.CustomerTextLanguage).Value = position.CustomerTextArticleDescription;
                article.ArticleTexts.Get(ArticleTextType.InternText, position.CustomerTextLanguage).Value = position.CustomerTextInternText;
                article.ArticleTexts.Get(ArticleTextType.TenderPositionText, position.CustomerTextLanguage).Value = position.CustomerTextTenderPositionText;
                article.ArticleTexts.Get(ArticleTextType.PackingListInvoiceText, position.CustomerTextLanguage).Value = position.CustomerTextPackingListInvoiceText;
                article.ArticleTexts.Get(ArticleTextType.IndentConfirmationText, position.CustomerTextLanguage).Value = position.CustomerTextIndentConfirmationText;

                article.ArticleTexts.Get(ArticleTextType.ArticleName, position.SupplierTextLanguage).Value = position.SupplierTextArticleName;
                article.ArticleTexts.Get(ArticleTextType.ArticleDescription, position.SupplierTextLanguage).Value = position.SupplierTextArticleDescription;
                article.ArticleTexts.Get(ArticleTextType.InternText, position.SupplierTextLanguage).Value = position.SupplierTextInternText;
                article.ArticleTexts.Get(ArticleTextType.SupplierText, position.SupplierTextLanguage).Value = position.SupplierTextPurchaseOrderText;

                article.ArticleTexts.Get(ArticleTextType.ArticleName, position.OwnTextLanguage).Value = position.OwnTextArticleName;
                article.ArticleTexts.Get(ArticleTextType.ArticleDescription, position.OwnTextLanguage).Value = position.OwnTextArticleDescription;
                article.ArticleTexts.Get(ArticleTextType.SupplierText, position.OwnTextLanguage).Value = position.OwnTextPurchaseOrderText;
                article.ArticleTexts.Get(ArticleTextType.InternText, position.OwnTextLanguage).Value = position.OwnTextInternText;
                article.ArticleTexts.Get(ArticleTextType.TenderPositionText, position.OwnTextLanguage).Value = position.OwnTextTenderPositionText;
                article.ArticleTexts.Get(ArticleTextType.PackingListInvoiceText, position.OwnTextLanguage).Value = position.OwnTextPackingListInvoiceText;
                article.ArticleTexts.Get(ArticleTextType.IndentConfirmationText, position.OwnTextLanguage).Value = position.OwnTextIndentConfirmationText;

                article.SaveOnServer();

                position.ArticleId = article.ArticleId;
                // Takes the first color/size entry of the saved article as the position's link,
                // size and color.
                var lacId = article.ArticleColorSizes[0];
                position.LinkArticleColorSizeId = lacId.LinkArticleColorSizeId;
                position.WeightUnitId = article.WeightUnitId;
                position.SizeId = lacId.SizeId;
                position.ColorId = lacId.ColorId;
                
            }
        }

        /// <summary>
        /// Runs inside the insert transaction. The header id has to be read before UpdatePositions,
        /// because the positions are written with it as their parent.
        /// </summary>
        protected override void PostInsert(SqlConnection con, SqlCommand cm)
        {
            PrimaryId = (long)cm.Parameters["NewTenderId"].Value;
            UpdatePositions(con);

            // A tender created from another object copies that source's files to the new tender
            // id.
            if (ConvertSourceId != 0)
            {
                BeldelinFileList.CopyFilesOnServer(ConvertSourceType, ConvertSourceId, PrimaryReferenceType.Tender, PrimaryId);
            }

            ConvertToNonTempArticles();

            // The created event is published only after the insert and the child writes have
            // finished.
            var eventObject = ServiceBusEventFactory.CreateEvent<TenderCreatedEvent>();
            eventObject.PriId = PrimaryId;
            ServiceBusHelper.Publish(eventObject);            
        }
        #endregion

        #region Update

        /// <summary>
        /// Same TransactionScope wrapping as the insert, so the header update and child updates
        /// commit together.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            base.DataPortal_Update();
        }

        /// <summary>
        /// Temp articles are converted first, then an updated event is published with the tender
        /// id.
        /// </summary>
        protected override void PostUpdate(SqlCommand cm)
        {
            ConvertToNonTempArticles();

            var eventObject = ServiceBusEventFactory.CreateEvent<TenderUpdatedEvent>();
            eventObject.PriId = PrimaryId;
            ServiceBusHelper.Publish(eventObject);

        }

        /// <summary>
        /// Unlike PrepareInsert, the concurrency check here always runs, because an update always
        /// concerns a stored, numbered record. The update carries only status, texts, terms,
        /// dispatch, rejection, probability, validity and bank fields; customer, prices, numbering
        /// and storage location are written only on insert, which is why changes to those go
        /// through MarkAsNew.
        /// </summary>
        protected override void PrepareUpdate(SqlCommand cm)
        {
            // Prüfung auf Concurrency-Probleme im Tender

            //TenderId ist die gerade geladene tender-id
            //aktiveTenderId ist die letzte TenderId des Ausgangsangebots
            var aktiveTenderId = GetActiveTenderId(TenderId, timestamp);
            if (TenderId != aktiveTenderId)
            {
                throw new InvalidOperationException("TenderChangedSinceLoadSaveNotPossible");
            }
            // Temp positions become stored articles before the update is prepared, just as on
            // insert.
            ProcessTempPositions();

            SQLTender.Update.PrepareSqlCommand(cm);
            using (BypassPropertyChecks)
            {
                cm.Parameters.Add("TenderId", SqlType.BigInt).Value = PrimaryId;
                // The loaded row version goes in, and the command returns a new one through
                // NewTIMESTAMP.
                cm.Parameters.Add("TIMESTAMP", SqlType.Timestamp).Value = timestamp;
                cm.Parameters.Add("DeliveryTermId", SqlType.BigInt).Value = DeliveryTermId.HasValue ? DeliveryTermId.Value : (object)DBNull.Value;
                cm.Parameters.Add("Show", SqlType.VarChar, 10).Value = DeliveryTermShow;
                cm.Parameters.Add("Description", SqlType.VarChar, 200).Value = DeliveryTermDescription;
                cm.Parameters.Add("IsClosed", SqlType.Bit).Value = IsClosed;
                cm.Parameters.Add("HeaderText", SqlType.VarChar).Value = HeaderText;
                cm.Parameters.Add("FooterText", SqlType.VarChar).Value = FooterText;
                cm.Parameters.Add("CustomerText", SqlType.VarChar).Value = CustomerText;
                cm.Parameters.Add("OwnText", SqlType.VarChar).Value = OwnText;
                cm.Parameters.Add("TenderGeneralStatusId", SqlType.BigInt).Value = TenderGeneralStatusId;
                cm.Parameters.Add("TenderCategoriesId", SqlType.BigInt).Value = TenderCategoriesId;
                cm.Parameters.Add("DispatchTypeId", SqlType.BigInt).Value = DispatchTypeId.HasValue ? DispatchTypeId.Value : (object)DBNull.Value;
                cm.Parameters.Add("DispatchTypeShow", SqlType.VarChar, 10).Value = DispatchTypeShow;
                cm.Parameters.Add("DispatchTypeDescription", SqlType.VarChar, 200).Value = DispatchTypeDescription;
                var param = cm.Parameters.Add("ExpectedIndentValue", SqlType.Decimal);
                param.Value = ExpectedIndentValue;
                param.Precision = 16;
                param.Scale = 4;
                cm.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp).Direction = ParameterDirection.Output;
                cm.Parameters.Add("RejectionReasonId", SqlType.BigInt).Value = RejectionReasonId.HasValue ? RejectionReasonId.Value : (object)DBNull.Value;
                cm.Parameters.Add("RejectionReasonNotice", SqlType.VarChar, 255).Value = RejectionReasonNotice;
                cm.Parameters.Add("IndentProbability", SqlType.Int).Value = IndentProbability.HasValue ? IndentProbability.Value : (object)DBNull.Value;
                cm.Parameters.Add("JobReference", SqlType.VarChar, 255).Value = JobReference;
                cm.Parameters.Add("DeliveryNotice", SqlType.VarChar, 255).Value = DeliveryNotice;
                cm.Parameters.Add("ContactNotice", SqlType.VarChar, 255).Value = ContactNotice;
                cm.Parameters.Add("ValidUpTo", SqlType.DateTime).Value = ValidUpTo.DBValue;
                cm.Parameters.Add("TenderAdministrativeUserId", SqlType.BigInt).Value = TenderAdministrativeUserId ?? (object)DBNull.Value;
                cm.Parameters.Add("BankAccountOwner", SqlType.VarChar, 255).Value = BankAccountOwner;
                cm.Parameters.Add("BankAccountIBAN", SqlType.VarChar, 34).Value = BankAccountIBAN;
                cm.Parameters.Add("BankAccountBIC", SqlType.VarChar, 11).Value = BankAccountBIC;
            }
        }

        /// <summary>
        /// Saves the positions with child change events suppressed, then passes the table of old to
        /// new position ids to the custom events so events stay attached to the renumbered
        /// positions. After that, for each position with betterments, it runs the check-and-set
        /// command with four parallel id lists built from its betterments.
        /// </summary>
        private void UpdatePositions(SqlConnection cn)
        {
            SuppressChildChangedEvents = true;
            var positionIdTable = TenderPositions.Update(cn, this, null);
            TenderAssignedCustomEvents.ApplyChangedBelongsToPositionIds(positionIdTable);
            SuppressChildChangedEvents = false;

            // One command is reused for every position. Its parameters are cleared after each run
            // so the next position starts empty.
            using (var customBettermentCommand = cn.CreateCommand())
            {
                SQLTender.AfterInsertChilds.PrepareSqlCommand(customBettermentCommand);

                foreach (var tenderPosition in TenderPositions)
                {
                    var linkArticleColorSizeIdList = new ArrayList();
                    var bettermentPositionIdList = new ArrayList();
                    var bettermentDetailsIdList = new ArrayList();
                    var tenderBettermentIdList = new ArrayList();

                    // Positions and betterments that came from another object copy their files to
                    // their new ids here.
                    if (tenderPosition.ConvertSourceId != 0)
                    {
                        BeldelinFileList.CopyFilesOnServer(tenderPosition.ConvertSourceType, tenderPosition.ConvertSourceId, PrimaryReferenceType.TenderPosition, tenderPosition.TenderPositionId);
                    }

                    // The four lists are filled in the same order for each betterment, so the nth
                    // entry of each list describes the same betterment.
                    foreach (var tenderBetterment in tenderPosition.TenderBetterments)
                    {
                        linkArticleColorSizeIdList.Add(tenderBetterment.LinkArticleColorSizeId);
                        bettermentPositionIdList.Add(tenderBetterment.BettermentPositionId);
                        bettermentDetailsIdList.Add(tenderBetterment.BettermentDetailsId);
                        tenderBettermentIdList.Add(tenderBetterment.TenderBettermentId);
                        if (tenderBetterment.ConvertSourceId != 0)
                        {
                            BeldelinFileList.CopyFilesOnServer(tenderBetterment.ConvertSourceType, tenderBetterment.ConvertSourceId, PrimaryReferenceType.TenderBetterment, tenderBetterment.TenderBettermentId);
                        }
                    }

                    // Check if any betterments exist
                    if (linkArticleColorSizeIdList.Count < 1)
                    {
                        continue; // Do nothing on TenderBetterments
                    }

                    // Parameters for Check&Set Procedure
                    customBettermentCommand.Parameters.AddWithValue(
                        SQLParams.CreateParamString(TableEnums.CSLA_TenderBettermentTenderDetails_CheckAndSetParameter.TargetId),
                        tenderPosition.TenderPositionId);
                    // The reference type value is sent as an int parameter.
                    customBettermentCommand.Parameters.Add("@PrimeryreferenceId", SqlType.Int).Value = PrimaryReferenceType.Tender;
                    customBettermentCommand.Parameters.AddWithValue(
                        SQLParams.CreateParamString(TableEnums.CSLA_TenderBettermentTenderDetails_CheckAndSetParameter.BettermentIds),
                        StringHelper.CreateFromArray(linkArticleColorSizeIdList));
                    customBettermentCommand.Parameters.AddWithValue(
                        SQLParams.CreateParamString(TableEnums.CSLA_TenderBettermentTenderDetails_CheckAndSetParameter.PositionIds),
                        StringHelper.CreateFromArray(bettermentPositionIdList));
                    customBettermentCommand.Parameters.AddWithValue(
                        SQLParams.CreateParamString(TableEnums.CSLA_TenderBettermentTenderDetails_CheckAndSetParameter.DetailsIds),
                        StringHelper.CreateFromArray(bettermentDetailsIdList));
                    customBettermentCommand.Parameters.AddWithValue(
                        SQLParams.CreateParamString(TableEnums.CSLA_TenderBettermentTenderDetails_CheckAndSetParameter.TenderBettermentIdArray),
                        StringHelper.CreateFromArray(tenderBettermentIdList));

                    customBettermentCommand.ExecuteNonQuery();
                    customBettermentCommand.Parameters.Clear();

                }
            }
        }

        /// <summary>
        /// Saves all registered child fields with child change events suppressed, so saving
        /// children does not recalculate the tender or mark it as new.
        /// </summary>
        protected override void UpdateChildren(SqlConnection cn)
        {
            //Child-Objekte existieren
            SuppressChildChangedEvents = true;
            FieldManager.UpdateChildren(this);
            SuppressChildChangedEvents = false;

        }
        #endregion

        #region Delete
        /// <summary>
        /// Delegates to DataPortal_Delete with the tender's own id, so the shared delete path is
        /// used.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new TenderDeleteCriteria(PrimaryId));
        }

        protected override void PrepareDelete(SqlCommand cm, GetByIdCriteria criteria)
        {
            SQLTender.Delete.PrepareSqlCommand(cm);
            cm.Parameters.Add("TenderId", SqlType.BigInt).Value = criteria.PrimaryId;
        }

        protected override void PostDelete(SqlCommand cm)
        {
            // The deleted event is published here, once the delete command has been executed.
            var eventObject = ServiceBusEventFactory.CreateEvent<TenderDeletedEvent>();
            // Reads the id back from the delete command parameter, so the published event carries
            // exactly the id that was deleted.
            eventObject.PriId = (long)cm.Parameters["TenderId"].Value;
            ServiceBusHelper.Publish(eventObject);
        }

        /// <summary>
        /// Deletes a tender by tender criteria. 
        /// </summary>
        public static void DeleteTender(long tenderId)
        {
            // Deletes a tender by id without loading it first.
            DataPortal.Delete<Tender>(new TenderDeleteCriteria(tenderId));
        }

        /// <summary>
        /// Private criteria type. Its name lets the data portal route the delete to this class, and
        /// its base class carries the id.
        /// </summary>
        [Serializable]
        private class TenderDeleteCriteria : GetByIdCriteria
        {
            public TenderDeleteCriteria(long tenderId)
                : base(tenderId)
            {
            }
        }

        #endregion
        #endregion


        /// <summary>
        /// Erstellt ein Angebot als Kopie auf Basis der übergebenen Angebots-ID
        /// Setzt das neue Angebot auf "nicht mehr gültig" zurück
        /// Setzt das neue Angebot auf "noch nicht versendet" zurück
        /// Setzt den Ablauftermin auf den auf Grund der Einstellungen notwendigen neuen Termin
        /// </summary>
        /// <param name="originalTenderId">Die Id des Angebots aus dem kopiert wird.</param>
        public static Tender Copy(long originalTenderId)
        {
            // Loads the source and turns that instance into the copy, recording the source as
            // convert data so that PostInsert copies its files.
            var articleTender = GetByPrimaryId(originalTenderId);
            articleTender.SetConvertData(articleTender.TenderId, PrimaryReferenceType.Tender);

            articleTender.FileSystem = null;
            // Number 0 makes the copy show as a preview and skips the concurrency check on its
            // first insert. MarkNew together with the new address makes the save an insert.
            articleTender.TenderNumber = 0;
            articleTender.MarkNew();
            articleTender.TenderIndentAddress.MarkAsNew();
            // Fresh events come from the category's definitions instead of the source's progress.
            // The probability is cleared and then recomputed from those new events.
            articleTender.LoadProperty(TenderAssignedCustomEventsProperty, TenderAssignedCustomEventList.CreateFromTenderCustomEvents(articleTender.TenderCategoriesId));

            articleTender.IndentProbability = null;
            articleTender.UpdateIndentProbability();
            // The copy starts with status 0, open and without a rejection reason.
            articleTender.TenderGeneralStatusId = 0;
            articleTender.IsClosed = false;

            articleTender.RejectionReasonId = null;
            articleTender.RejectionReasonNotice = string.Empty;
            
            var setting = POSettings.GetSettingObject(false);
            var validityDays = setting.GetSettingNullableInt("DefaultValues", "TenderValidityDays");
            // Without a TenderValidityDays setting the copy has no validity date at all, unlike
            // DataPortal_Create, which leaves the default in that case.
            if (validityDays.HasValue)
            {
                articleTender.ValidUpTo = DateTime.Today.AddDays(validityDays.Value);
            }
            else
            {
                articleTender.ValidUpTo = (DateTime?)null;
            }

            // The current tax rates are read once and applied to positions and betterments by tax
            // id. Ids missing from the list keep their old percentage.
            var salestaxList = SalesTaxList.GetList();

            foreach (var position in articleTender.TenderPositions)
            {
                // Delivery dates on or before today are moved to today, for example a date three
                // days ago becomes today.
                if (position.EarlyDeliveryDate <= DateTime.Today)
                {
                    position.EarlyDeliveryDate = DateTime.Today;
                }

                if (position.LatestDeliveryDate <= DateTime.Today)
                {
                    position.LatestDeliveryDate = DateTime.Today;
                }

                decimal salepercent;
                if (salestaxList.TryGetValue(position.SaleTaxId, out salepercent))
                {
                    position.SalePercent = salepercent;
                }
                if (position.IsTemp)
                {
                    position.ArticleId = 0;
                    position.LinkArticleColorSizeId = 0;
                }

                // Each position and betterment records its source id so its files are copied on
                // insert. The file systems are cleared so the copy does not share the source's.
                position.SetConvertData(position.PrimaryId, PrimaryReferenceType.TenderPosition);
                position.FileSystem = null;

                foreach (var betterment in position.TenderBetterments)
                {
                    betterment.SetConvertData(betterment.PrimaryId, PrimaryReferenceType.TenderBetterment);
                    betterment.FileSystem = null;
                    if (salestaxList.TryGetValue(betterment.SaleTaxId, out salepercent))
                    {
                        betterment.SalePercent = salepercent;
                    }
                }

                // Per-position events are created for each copied position from the tender's
                // category.
                articleTender.AddEventsForPosition(position);
            }
            // Payment modes and links are marked new so they are inserted for the new tender
            // rather than updated.
            foreach (var payment in articleTender.TenderPaymentModes)
            {
                payment.MarkAsNew();
            }
          
            foreach (var item in articleTender.Links)
            {
                item.MarkAsNew();
            }

            // Both the current creator and the first creator become the user who makes the copy.
            var user = PromotionalOfficePrincipalBase.User;
            articleTender.CreatorId = user.Id;
            articleTender.CreatorFirstName = user.FirstName;
            articleTender.FirstCreatorFirstName = user.FirstName;
            articleTender.CreatorLastName = user.LastName;
            articleTender.FirstCreatorLastName = user.LastName;
            return articleTender;
        }


        /// <summary>
        /// Erstellt aus den ausgewählten Angeboten ein neues Angebot. Die Kunden sind alle gleich.
        /// Das neue Angebot wird als kopie des ersten Angebots erstellt
        /// Alle relevanten Informationen der Angebote werden in das neue Angebot kopiert
        /// </summary>
        /// <param name="originalTenderIds">Die Ids der zu kombinierenden Angebote</param>
        /// <returns>Das kombinierte Angebot als Kopie des ersten Angebots</returns>
        public static Tender CombineTenders(IEnumerable<long> originalTenderIds)
        {
            // Builds one new tender from the latest version of each given tender. Child change
            // events stay off until the end, so adding many positions does not recalculate once
            // for every position.
            var articleTender = NewObject(false);
            articleTender.SuppressChildChangedEvents = true;

            long customerId = 0;
            var salesTaxList = SalesTaxList.GetList();

            foreach (var tenderId in originalTenderIds)
            {
                // GetLatestTender resolves each id to its active version first.
                var tender = GetLatestTender(tenderId);

                // Kundendaten und Ablaufdatum ziehen, nur einmal am Anfang möglich
                // Der Rest erfolgt in einer Schleife für jeden Datensatz
                if (customerId == 0)
                {
                    customerId = tender.CustomerId;
                    articleTender.StorageLocationId = tender.StorageLocationId;
                }
                else
                {
                    if (customerId != tender.CustomerId)
                    {
                        throw new NotSupportedException("CustomersNotEqal");
                    }
                }

                var dictionary = new Dictionary<long, long>();
                foreach (var orginalPosition in tender.TenderPositions)
                {
                    var position = articleTender.TenderPositions.AddNew();
                    // Each position is copied into a new list entry. SortNumber becomes the
                    // running count, so the positions are numbered 1, 2, 3 … across all source
                    // tenders.
                    position.CopyContent(orginalPosition, position);
                    position.BelongsToPosition = orginalPosition.BelongsToPosition;
                    position.SortNumber = articleTender.TenderPositions.Count;
                    if (position.IsTemp)
                    {
                        position.ArticleId = 0;
                        position.LinkArticleColorSizeId = 0;
                    }


                    if (position.EarlyDeliveryDate <= DateTime.Today)
                    {
                        position.EarlyDeliveryDate = DateTime.Today;
                    }

                    if (position.LatestDeliveryDate <= DateTime.Today)
                    {
                        position.LatestDeliveryDate = DateTime.Today;
                    }

                    decimal percent;
                    if (salesTaxList.TryGetValue(position.SaleTaxId, out percent))
                    {
                        position.SalePercent = percent;
                    }

                    // Sub articles and betterments are copied with PrimaryId 0 and current tax
                    // rates.
                    foreach (var orgAdd in orginalPosition.TenderSubArticles)
                    {
                        var posAdd = position.TenderSubArticles.AddNew();
                        posAdd.CopyContent(orgAdd, posAdd);
                        posAdd.PrimaryId = 0;

                        if (salesTaxList.TryGetValue(posAdd.SaleTaxId, out percent))
                        {
                            posAdd.SalePercent = percent;
                        }
                    }

                    foreach (TenderBetterment oldBetterment in orginalPosition.TenderBetterments)
                    {
                        var newBetterment = position.TenderBetterments.AddNew();
                        newBetterment.CopyContent(oldBetterment, newBetterment);
                        newBetterment.PrimaryId = 0;
                        if (salesTaxList.TryGetValue(newBetterment.SaleTaxId, out percent))
                        {
                            newBetterment.SalePercent = percent;
                        }
                    }
                    // Records each source position id against the id of its copy so that parent
                    // links can be remapped below.
                    if (!dictionary.ContainsKey(orginalPosition.PrimaryId))
                    {
                        dictionary.Add(orginalPosition.PrimaryId, position.PrimaryId);
                    }
                }

                // BelongsToPosition still holds source ids after copying; entries found in the map
                // are switched to the ids of the copies, and 0 means no parent.
                foreach (var newPosition in articleTender.TenderPositions)
                {
                    if (newPosition.BelongsToPosition == 0 || !dictionary.ContainsKey(newPosition.BelongsToPosition))
                    {
                        continue;
                    }

                    newPosition.BelongsToPosition = dictionary[newPosition.BelongsToPosition];
                }

                // The source's link objects themselves are marked new and added to the combined
                // tender.
                foreach (var item in tender.Links)
                {
                    item.MarkAsNew();
                    articleTender.Links.Add(item);
                }
            }

            // Events are added here because list change handling was suppressed during copying.
            // The definitions come from TenderCustomEventList.GetList() without a category
            // argument, and Unique events are skipped; Product events are added only for Article
            // positions.
            foreach (var position in articleTender.TenderPositions)
            {
                var eventDefs = TenderCustomEventList.GetList().Where(p => p.CustomEventType != CustomEventTypeEnum.Unique);
                foreach (var eventDef in eventDefs)
                {
                    if (eventDef.CustomEventType != CustomEventTypeEnum.Product || position.ArticleType == PrimaryReferenceType.Article)
                    {
                        var newEvent =  TenderAssignedCustomEvent.CreateObject(eventDef);
                        newEvent.BelongsToPositionId = position.PrimaryId;
                        newEvent.BelongsToPositionOwnProductNumber = position.MyArticleNumber;
                        articleTender.TenderAssignedCustomEvents.Add(newEvent);
                    }
                }
            }

            // Switches events back on, runs one recalculation, and then applies the customer,
            // which also loads payment modes, discounts and price groups. The result is left
            // unnumbered and new.
            articleTender.SuppressChildChangedEvents = false;
            articleTender.TenderPositions_ListChanged(null);
            articleTender.SetCustomer(customerId);
            articleTender.TenderNumber = 0;
            articleTender.MarkNew();
            articleTender.CalculateSellingPrice();
            return articleTender;
        }

        /// <summary>
        /// Schliesst das Angebot ab.
        /// Weitere Schritte z.B.: Kundenauftrag, Belieferung oder PV etc. erstellen
        /// </summary>
        /// <param name="tenderId">Angebots-ID</param>
        /// <param name="tenderStateId">Kennzeichnung des Angebotsstatus 1 = Angebot: Abschluss, 2 = Angebot: Gewonnen, 3 = Angebot: Verloren</param>
        /// <param name="closeEvents"></param>
        /// <param name="rejectionReasonId"></param>
        /// <param name="rejectionReasonNotice"></param>
        public static void CloseTender(long tenderId, long tenderStateId, bool closeEvents, long? rejectionReasonId, string rejectionReasonNotice)
        {
            // Loads the tender by id and closes it through the instance method, which also saves
            // it.
            var tender = GetByPrimaryId(tenderId);
            tender.CloseTender(tenderStateId, closeEvents, rejectionReasonId, rejectionReasonNotice);
        }

        /// <summary>
        /// Schliesst das Angebot ab.
        /// Weitere Schritte z.B.: Kundenauftrag, Belieferung oder PV etc. erstellen
        /// </summary>
        /// <param name="tenderStateId">Kennzeichnung des Angebotsstatus 1 = Angebot: Abschluss, 2 = Angebot: Gewonnen, 3 = Angebot: Verloren</param>
        /// <param name="closeEvents"></param>
        /// <param name="rejectionReasonId"></param>
        /// <param name="rejectionReasonNotice"></param>
        public void CloseTender(long tenderStateId, bool closeEvents, long? rejectionReasonId, string rejectionReasonNotice)
        {
            // With the second argument true, CSLA throws if the current user may not run
            // CloseTender, so nothing below changes.
            CanExecuteMethod(new MethodInfo("CloseTender"), true);

            TenderGeneralStatusId = tenderStateId;
            IsClosed = true;
            RejectionReasonId = rejectionReasonId;
            RejectionReasonNotice = rejectionReasonNotice;

            // With closeEvents, every open event that has a due date is marked complete. Open
            // events without a due date are left open.
            if (closeEvents)
            {
                foreach (var item in TenderAssignedCustomEvents)
                {
                    if (item.IsComplete)
                    {
                        continue;
                    }

                    if (item.ShouldBeCompletedDate.IsEmpty)
                    {
                        continue;
                    }

                    item.IsComplete = true;
                }
            }

            // Saves at once; the fields set here are not in OnPropertyChanged's mark-as-new list,
            // so this normally takes the update path.
            Save();
        }

        /// <summary>
        /// Macht einen Abschluss eines Angebots wieder rückgängig. (kein close)
        /// </summary>
        /// <param name="tenderId">The Id of the tender to open.</param>
        public static void OpenTender(long tenderId)
        {
            // Reopens by setting status 1, clearing the closed flag and the rejection, and saves
            // immediately.
            var tender = GetByPrimaryId(tenderId);
            tender.TenderGeneralStatusId = 1;
            tender.IsClosed = false;
            tender.RejectionReasonId = null;
            tender.RejectionReasonNotice = string.Empty;
            tender.Save();
        }

        /// <summary>
        /// Converts an indent to a tender
        /// </summary>
        /// <param name="indentId">The id of the indent to convert to a tender</param>
        /// <returns>The Tender object</returns>
        public static Tender ConvertIndentToTender(long indentId)
        {
            // Builds a new tender from the content of an indent, with PrimaryId 0 and no file
            // system, and records the indent as convert source for file copying.
            var tender = NewObject(false);
            var indent = Indent.GetByPrimaryId(indentId);
            tender.CopyContent(indent, tender);
            tender.FileSystem = null;
            tender.PrimaryId = 0;
            tender.TenderAdministrativeUserId = indent.IndentAdministrativeUserId;
            tender.SetConvertData(indentId, PrimaryReferenceType.Indent);
            tender.StorageLocationId = indent.StorageLocationId;

            var taxList = SalesTaxList.GetList();
            var idTable = new Dictionary<long, long>();
            // Dates and tax rates are adjusted on the loaded indent's positions themselves before
            // they are added; the indent is not saved here.
            foreach (IndentPosition position in indent.IndentPositions)
            {
                decimal salePercent;
                if (position.EarlyDeliveryDate <= DateTime.Today)
                {
                    position.EarlyDeliveryDate = DateTime.Today;
                }
                if (position.LatestDeliveryDate <= DateTime.Today)
                {
                    position.LatestDeliveryDate = DateTime.Today;
                }

                if (taxList.TryGetValue(position.SaleTaxId, out salePercent))
                {
                    position.SalePercent = salePercent;
                }
                foreach (IndentPosition subPosition in position.IndentSubArticles)
                {
                    if (taxList.TryGetValue(subPosition.SaleTaxId, out salePercent))
                    {
                        subPosition.SalePercent = salePercent;
                    }
                }
                foreach (IndentBetterment betterment in position.IndentBetterments)
                {
                    if (taxList.TryGetValue(betterment.SaleTaxId, out salePercent))
                    {
                        betterment.SalePercent = salePercent;
                    }
                }
                if (position.IsTemp)
                {
                    position.ArticleId = 0;
                    position.LinkArticleColorSizeId = 0;
                }
                // TenderPositions.Add builds a tender position from the indent position. The map
                // from indent position id to new id is used below to remap parent links.
                var newTenderPosition = tender.TenderPositions.Add(position);
                if (!idTable.ContainsKey(position.PrimaryId))
                {
                    idTable.Add(position.PrimaryId, newTenderPosition.PrimaryId);
                }
            }
            foreach (var tenderPosition in tender.TenderPositions)
            {
                if (tenderPosition.BelongsToPosition == 0 || !idTable.ContainsKey(tenderPosition.BelongsToPosition))
                {
                    continue;
                }
                tenderPosition.BelongsToPosition = idTable[tenderPosition.BelongsToPosition];
            }
            // The tender's payment modes are replaced with new copies of the indent's modes.
            tender.TenderPaymentModes.Clear();
            foreach (var paymentMode in indent.IndentPaymentModes)
            {
                tender.TenderPaymentModes.Add(AssignedPaymentMode<TenderPaymentMode>.CreateNewObject(paymentMode));                    
            }

            // Marks the tender new, recalculates prices and root ids, recomputes
            // AllowAddTenderPosition from customer and storage location, and runs validation so
            // the caller gets a checked object.
            tender.MarkNew();
            tender.CalculateSellingPrice();
            tender.CalculateBuyingPrice();
            tender.CreateRootIds();
            tender.AllowAddTenderPosition = true;
            tender.CheckValidationRules();
            return tender;
        }

        /// <summary>
        /// Return a tender list by a list of tender ids
        /// </summary>
        /// <param name="tenderIds">The id array of the tenders to return.</param>
        /// <returns>The requested tender list.</returns>
        public static IList<Tender> GetTenderListByTenderIds(long[] tenderIds)
        {
            // Executes the command once and copies its tenders into a plain list.
            var retVal = new List<Tender>();
            var tTender = new GetTendersByTenderIdsCommand(tenderIds);
            tTender = DataPortal.Execute(tTender);
            var tenderTempList = tTender.TenderList;
            foreach (var tender in tenderTempList)
            {
                retVal.Add(tender);
            }
            return retVal;
        }

        /// <summary>
        /// Return the tenderId to My_TenderSortNumber via Datareader.
        /// </summary>
        /// <param name="tenderId">The tender Id.</param>
        /// <returns>The active tender Id.</returns>
        public static long GetActiveTenderId(long tenderId)
        {
            // Unwraps data portal failures so that callers receive the business exception rather
            // than the portal wrapper.
            try
            {
                var tCommand = DataPortal.Execute(new GetActiveTenderIdCommand(tenderId));
                return tCommand.Result;
            }
            catch (DataPortalException tEx)
            {
                throw tEx.BusinessException;
            }
        }

        /// <summary>
        /// Return the tenderId to My_TenderSortNumber via Datareader.
        /// </summary>
        /// <param name="tenderId">The tender Id.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns>The active tender Id.</returns>
        public static long GetActiveTenderId(long tenderId, byte[] timestamp)
        {
            // Overload used by the concurrency checks; the timestamp lets the server resolve which
            // id is active for that row version.
            try
            {
                var tCommand = DataPortal.Execute(new GetActiveTenderIdCommand(tenderId, timestamp));
                return tCommand.Result;
            }
            catch (DataPortalException tEx)
            {
                throw tEx.BusinessException;
            }
        }

        /// <summary>
        /// Sets a new SellingPrice by reducing the discount on positions. This method sets the value of the target properties.
        /// This means that a calculation for the SellingPricePositionWithDiscount can only be done by using appropriate properties. In this case the SellingPricePosition otherwise it ends in a infite loop.
        /// </summary>
        /// <param name="newSellingPrice">The new price value.</param>
        public void SetSellingPriceTo(decimal newSellingPrice)
        {
            // First resets every discount to 0 and sums the totals of discountable and other
            // positions and betterments, with betterment setup costs included. Then it spreads the
            // required reduction as one percentage over all discountable items. Example:
            // discountable 800 and others 200 with a target of 900 give 700 for the discountable
            // items, a reduction of 100 and a discount of 12.5%. A target of 1100 gives -12.5%.
            var discountablePricesWithoutUnchangable = 0m;
            var allOthers = 0m;
            foreach (var position in TenderPositions)
            {
                position.SellingPriceDiscountValue = 0;
                if (position.DiscountArticle)
                {
                    discountablePricesWithoutUnchangable += position.SellingPricePositionTotal;
                }
                else
                {
                    allOthers += position.SellingPricePositionTotal;
                }
                foreach (var betterment in position.TenderBetterments)
                {
                    betterment.SellingPriceDiscountValue = 0;
                    if (betterment.DiscountArticle)
                    {
                        discountablePricesWithoutUnchangable += betterment.SellingPricePositionTotal;
                        discountablePricesWithoutUnchangable += betterment.SetupCostVK;
                    }
                    else
                    {
                        allOthers += betterment.SellingPricePositionTotal;
                        allOthers += betterment.SetupCostVK;
                    }
                }
            }
            // Without any discountable amount the percentage cannot be computed, so the method
            // throws before changing any discount beyond the resets.
            if (discountablePricesWithoutUnchangable <= 0)
            {
                throw new InvalidOperationException("NoDiscountablePositionHasPrice");
            }
            var newDiscountablePrices = newSellingPrice - allOthers;
            var priceToDiscount = discountablePricesWithoutUnchangable - newDiscountablePrices;
            var newSellingPriceValueInPercent = priceToDiscount / discountablePricesWithoutUnchangable * 100;

            foreach (var position in TenderPositions)
            {
                if (position.DiscountArticle)
                {
                    position.SellingPriceDiscountValue = newSellingPriceValueInPercent;
                }
                foreach (var betterment in position.TenderBetterments)
                {
                    if (betterment.DiscountArticle)
                    {
                        betterment.SellingPriceDiscountValue = newSellingPriceValueInPercent;
                    }
                }
            }
        }

        /// <summary>
        /// Sets new Selling Price by reducing the discoutn on positions. This method sets the value of the target properties.
        /// This means that a calculation for the SellingPricePositionWithDiscount can only be done by using appropriate properties. In this case the SellingPricePosition otherwise it ends in a infite loop.
        /// </summary>
        /// <param name="newSellingPrice">New price value</param>
        public void SetSellingPriceWithTaxTo(decimal newSellingPrice)
        {
            // Same procedure as SetSellingPriceTo, but on gross totals and gross setup costs.
            // Example: discountable gross 1190, other gross 238 and a target of 1309 give 1071, a
            // reduction of 119 and a discount of 10%.
            var discountablePricesWithoutUnchangable = 0m;
            var allOthers = 0m;
            foreach (var position in TenderPositions)
            {
                position.SellingPriceDiscountValue = 0;
                if (position.DiscountArticle)
                {
                    discountablePricesWithoutUnchangable += position.SellingPricePositionTotalWithTax;
                }
                else
                {
                    allOthers += position.SellingPricePositionTotalWithTax;
                }
                foreach (var betterment in position.TenderBetterments)
                {
                    betterment.SellingPriceDiscountValue = 0;
                    if (betterment.DiscountArticle)
                    {
                        discountablePricesWithoutUnchangable += betterment.SellingPricePositionTotalWithTax;
                        discountablePricesWithoutUnchangable += betterment.SetupCostVKWithTax;
                    }
                    else
                    {
                        allOthers += betterment.SellingPricePositionTotalWithTax;
                        allOthers += betterment.SetupCostVKWithTax;
                    }
                }
            }
            if (discountablePricesWithoutUnchangable <= 0)
            {
                throw new InvalidOperationException("NoDiscountablePositionHasPrice");
            }
            var newDiscountablePrices = newSellingPrice - allOthers;
            var priceToDiscount = discountablePricesWithoutUnchangable - newDiscountablePrices;
            var newSellingPriceValueInPercent = priceToDiscount / discountablePricesWithoutUnchangable * 100;

            foreach (var position in TenderPositions)
            {
                if (position.DiscountArticle)
                {
                    position.SellingPriceDiscountValue = newSellingPriceValueInPercent;
                }

                foreach (var betterment in position.TenderBetterments)
                {
                    if (betterment.DiscountArticle)
                    {
                        betterment.SellingPriceDiscountValue = newSellingPriceValueInPercent;
                    }
                }
            }
        }

        /// <summary>
        /// Sucht die aktuellen Informationen des Kunden in der DB und ersetzt die Tendert Werte damit
        /// Diese Methode weist an zu prüfen wenn bereits ein prüfung durchgeführt wurde
        /// </summary>
        public void GetCustomerActualInformations(bool newCheck)
        {
            // A tender without a customer checks against a new, empty customer object.
            Customer customer;
            if (CustomerId != 0)
            {
                customer = Customer.GetCustomer(CustomerId);
            }
            else
            {
                customer = Customer.NewCustomer();
            }
            GetCustomerActualInformations(customer, newCheck);
        }

        /// <summary>
        /// Prüft den Kunden ob die letzten Änderungen im Angebot vorgenommen werden dürfen oder ob eine Warnung
        /// ausgesprochen wird. Zum Beispiel bei eingetragenen Adressen und Bildern auf Artikelangebotpositionen.
        /// Diese Methode weist an zu prüfen wenn bereits ein prüfung durchgeführt wurde
        /// </summary>
        public void GetCustomerActualInformations(Customer customer, bool newCheck)
        {
            // Unless newCheck is true, only the first call runs the check; later calls return
            // until SetCustomer resets the counter.
            if (newCheck == false && CallCounterGetCustomerActualInformations >= 1)
            {
                return;
            }
            CallCounterGetCustomerActualInformations += 1;

            // List change events are turned off while clearing so that bound views are not
            // notified of the clear, and are turned on again before the new check fills the list.
            MyChangedDataListCustomer.RaiseListChangedEvents = false;
            MyChangedDataListCustomer.Clear();
            MyChangedDataListCustomer.RaiseListChangedEvents = true;

            CheckCustomerAddresses(customer);            
        }

        /// <summary>
        /// Adds a new TenderPosition based by a given ArticleId
        /// </summary>
        /// <param name="linkArticleColorSizeId">The id of the link article color size</param>
        /// <param name="quantity">The quantity of the article</param>
        /// <param name="withAutoAdd">Says if automatic articles shoud be added or not</param>
        /// <returns>The added Position</returns>
        public TenderPosition AddNewTenderPosition(
            long linkArticleColorSizeId,
            Quantity quantity,
            bool withAutoAdd = false)
        {
            // Creates the position from the article link, with the agent language, the post
            // address language, the tender id and the tender's storage location. It then copies
            // customer, price groups, insert date, quantity, next sort number, tax flag and stock
            // ordering flag onto it. Article groups and discounts are attached and rules checked
            // before the position enters the list.
            var newPosition = TenderPosition.GetObject(linkArticleColorSizeId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, PrimaryId, StorageLocationId);
            newPosition.CustomerId = CustomerId;
            newPosition.PriceGroupSignIdList = PriceGroups.GetIdList();

            newPosition.InsertDateForPriceCalculation = DateInsert;
            newPosition.Quantity = quantity;
            newPosition.SortNumber = TenderPositions.GetNextSortNumber();
            newPosition.SaleTaxIsActiv = UseMwst;
            newPosition.OrderingStockArticlesAllowed = _orderingStockArticlesAllowed;
            var tArticleGroupList = newPosition.GetArticleGroupsFromArticle();

            TenderArticleGroups.Add(tArticleGroupList);
            newPosition.LinkTenderArticleGroups.Add(tArticleGroupList);
            newPosition.SetDiscount(TenderDiscounts);
            newPosition.CheckRules();
            // Adding raises the list change that creates the position's events and recalculates
            // the tender.
            TenderPositions.Add(newPosition);

            // Automatic inserts linked to this article are added next; each of them runs its own
            // automatic inserts in turn through AddNewTenderPosition.
            DoAutomaticalInsert(newPosition);

            if (withAutoAdd)
            {
                DoArticleAutoAdd(newPosition);
            }
            // Tax flag and prices are recalculated again after the extra positions have been
            // added.
            UpdateAllSaleTaxIsActiv();
            CalculateSellingPrice();
            CalculateBuyingPrice();

            return newPosition;
        }

        /// <summary>
        /// Only article-type positions get the configured auto-add items. The items are added
        /// without withAutoAdd, so they do not pull in the auto-add list a second time, and each
        /// one is attached to the position through BelongsToPosition.
        /// </summary>
        private void DoArticleAutoAdd(TenderPosition position)
        {
            if (position.ArticleType != PrimaryReferenceType.Article)
            {
                return;
            }
            var autoAddItemList = ArticleAutoAddItemCollection.GetList();
            foreach (var item in autoAddItemList)
            {
                var np = AddNewTenderPosition(item.LinkArticleColorSizeId, item.Quantity);
                np.AutoAddWithUseProductSupplier = item.UseProductSupplier;
                np.BelongsToPosition = position.TenderPositionId;
                if (item.PrintPositionPredefine != null)
                {
                    np.PrintPosition = item.PrintPositionPredefine.Value;
                }
                if (item.PrintPricePredefine != null)
                {
                    np.PrintPositionOnlyPrice = item.PrintPricePredefine.Value;
                }

                // With UseProductSupplier the added item takes the supplier of the position it
                // belongs to.
                if (item.UseProductSupplier)
                {
                    np.ChangeSupplier(position.SupplierId, true, np.ArticleNumber);
                }
            }

        }

        private void DoAutomaticalInsert(TenderPosition position)
        {
            DoAutomaticalInsert(position.LinkArticleColorSizeId, position);
        }

        /// <summary>
        /// Uses the betterment's article link to find automatic inserts, but attaches the results
        /// to the owning position.
        /// </summary>
        private void DoAutomaticalInsert(TenderPosition position, TenderBetterment betterment)
        {
            DoAutomaticalInsert(betterment.LinkArticleColorSizeId, position);
        }

        /// <summary>
        /// For each configured link: betterment targets are added to the position with the
        /// customer's default betterment details; composed articles are added as separate,
        /// non-package positions; anything else is added as a normal position. For the last two
        /// kinds, an article already in the tender raises OnAddingArticleAgain, and a handler that
        /// sets Cancel skips the insert.
        /// </summary>
        private void DoAutomaticalInsert(long linkArticleColorSizeId, TenderPosition position)
        {
            var list = LinkLacsForAutomaticalInsertList.GetListByLinkArticleColorSizeId(linkArticleColorSizeId);
            foreach (var item in list)
            {
                bool shouldAdd = true;
                if (item.ToType == PrimaryReferenceType.Betterment)
                {
                    var bettermentDetailsSelectionList = BettermentDetailsSelectionList.GetList(CustomerId);
                    var bettermentDetailsSelectionItem = bettermentDetailsSelectionList.GetDefaultItem();
                    var bettermentDetails = BettermentDetails.GetByPrimaryId(bettermentDetailsSelectionItem.BettermentDetailsId);
                    
                    position.AddNewTenderBetterment(item.ToLacsId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, 9000000, bettermentDetails.BettermentDetailsId, StorageLocationId);
                }
                else if (item.ToType == PrimaryReferenceType.ComposedArticle)
                {
                    if (TenderPositions.Contains(item.ToLacsId))
                    {
                        var articleInfo = ArticleInfoItem.GetArticleInfoItem(item.ToArticleId, PromotionalOfficePrincipalBase.User.Language);
                        var args = new AddingArticleAgainEventArgs(articleInfo.ArticleText1, item.ToLacsId);
                        OnAddingArticleAgain(args);
                        shouldAdd = !args.Cancel;
                    }
                    if (shouldAdd)
                    {
                        AddNewTenderPositionFromComposite(item.ToArticleId, item.Quantity, PositionPackageMode.NotAsPackage, item.ToLacsId);
                    }
                    
                }
                else
                {
                    if (TenderPositions.Contains(item.ToLacsId))
                    {
                        var articleInfo = ArticleInfoItem.GetArticleInfoItem(item.ToArticleId, PromotionalOfficePrincipalBase.User.Language);
                        var args = new AddingArticleAgainEventArgs(articleInfo.ArticleText1, item.ToLacsId);
                        OnAddingArticleAgain(args);
                        shouldAdd = !args.Cancel;
                    }
                    if (shouldAdd)
                    {
                        AddNewTenderPosition(item.ToLacsId, item.Quantity);
                    }
                }

            }
        }

        /// <summary>
        /// Replaces a position by anoter lac
        /// </summary>
        /// <param name="position">The position to be replaced</param>
        /// <param name="linkArticleColorSizeId">The id of the replacing link article color size</param>
        /// <param name="quantity">The quantity of the replacen position</param>
        /// <returns>The changed position</returns>
        public TenderPosition ReplacePosition(TenderPosition position, long linkArticleColorSizeId, Quantity quantity)
        {
            // Child change events are off while the position is rebuilt in place, so the tender
            // recalculates only once at the end.
            SuppressChildChangedEvents = true;
            var newPosition = TenderPosition.GetObject(linkArticleColorSizeId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, PrimaryId, StorageLocationId);

            // Find BuyingBase 
            if (position.TenderBetterments.Count != 0)
            {
                // Throws if a betterment is priced per piece while the replacing article is not,
                // because the replacement would keep those betterments.
                foreach (var tb in position.TenderBetterments)
                {
                    // Betterments priced per piece cannot stay on an article whose buying base is
                    // not counted in pieces. Events are switched back on before throwing so the
                    // tender does not stay suppressed.
                    if (tb.BuyingPriceBaseQuantity.Unit.UnitType == "piece" && newPosition.BuyingPriceBaseQuantity.Unit.UnitType != "piece")
                    {
                        SuppressChildChangedEvents = false;
                        throw new InvalidOperationException("CantReplaceBecausePiceBettermentsNotAllowedOnNonPiceArticles");
                    }
                }
            }

            // Sort number, delivery dates and the BelongsTo quantity settings are saved before
            // CopyContent overwrites the position with the new article's data, and are restored
            // afterwards.
            var positionSortNumber = position.SortNumber;
            var belongsToLatestDeliveryDate = position.LatestDeliveryDate;
            var belongsToEarlyDeliveryDate = position.EarlyDeliveryDate;
            var belongsToQuantityNumerator = position.BelongsToQuantityNumerator;
            var belongsToQuantityDenominator = position.BelongsToQuantityDenominator;
            var belongsToResultRoundDigits = position.BelongsToResultRoundDigits;
            var belongsToQuantityType = position.BelongsToQuantityType;
            // The existing object is overwritten rather than replaced, so references to it, such
            // as events or a parent link, stay valid.
            position.CopyContent(newPosition, position);
            position.ClearRelayListArticle();
            position.LatestDeliveryDate = belongsToLatestDeliveryDate;
            position.EarlyDeliveryDate = belongsToEarlyDeliveryDate;
            position.SortNumber = positionSortNumber;
            // The zero quantity in the same unit makes the following assignment a real change even
            // when the new quantity equals the old one.
            position.Quantity =  quantity.CreateZero(); // to update saleprice
            position.Quantity = quantity;
            
            position.CustomerId = CustomerId;
            position.PriceGroupSignIdList = PriceGroups.GetIdList();
            position.SaleTaxIsActiv = UseMwst;
            position.BelongsToQuantityNumerator = belongsToQuantityNumerator;
            position.BelongsToQuantityDenominator = belongsToQuantityDenominator;
            position.BelongsToResultRoundDigits = belongsToResultRoundDigits;
            position.BelongsToQuantityType = belongsToQuantityType;
            // Betterments that remain mark the replaced position as having betterments.
            if (position.TenderBetterments.Count != 0)
            {
                position.HaveBetterment = true;
            }
            var tArticleGroupList = position.GetArticleGroupsFromArticle();
            TenderArticleGroups.Add(tArticleGroupList);
            position.LinkTenderArticleGroups.Add(tArticleGroupList);
            position.SetDiscount(TenderDiscounts);
            // One recalculation runs after events are back on.
            SuppressChildChangedEvents = false;
            TenderPositions_ListChanged(null);
            return position;
        }

        /// <summary>
        /// Copies a position
        /// </summary>
        /// <param name="tenderPosition">The position to be coppied</param>
        /// <param name="copyWithBetterments">decides if the copy should with or whitthout betterments</param>
        /// <returns>The copied position</returns>
        public TenderPosition CopyPosition(TenderPosition tenderPosition, bool copyWithBetterments)
        {
            // The copy is added as a new top-level entry with the next sort number. Temp positions
            // drop their article link so saving creates a separate article, and delivery dates
            // before or on today move to today. Sub articles are always copied; betterments only
            // when requested.
            var newPosition = TenderPosition.NewObject();
            newPosition.CopyContent(tenderPosition, newPosition);
            if (tenderPosition.IsTemp)
            {
                newPosition.ArticleId = 0;
                newPosition.LinkArticleColorSizeId = 0;
            }

            newPosition.SortNumber = TenderPositions.GetNextSortNumber();

            if (newPosition.EarlyDeliveryDate <= DateTime.Today)
            {
                newPosition.EarlyDeliveryDate = DateTime.Today;
            }

            if (newPosition.LatestDeliveryDate <= DateTime.Today)
            {
                newPosition.LatestDeliveryDate = DateTime.Today;
            }

            TenderPositions.Add(newPosition);
            // Sub article copies get their own sort numbers from the same counter but keep the
            // copied delivery dates.
            foreach (TenderPosition addPos in tenderPosition.TenderSubArticles)
            {
                var newAddPos = TenderPosition.NewObject();
                newAddPos.CopyContent(addPos, newAddPos);
                newAddPos.SortNumber = TenderPositions.GetNextSortNumber();
                newPosition.TenderSubArticles.Add(newAddPos);
            }
            if (copyWithBetterments)
            {
                foreach (var oldBetterment in tenderPosition.TenderBetterments)
                {
                    var newBetterment = TenderBetterment.NewObject();
                    newBetterment.CopyContent(oldBetterment, newBetterment);
                    newPosition.TenderBetterments.Add(newBetterment);
                }
            }

            return newPosition;
        }

        /// <summary>
        /// Copies a betterment
        /// </summary>
        /// <param name="bettermentToCopy">The betterment to be coppied</param>
        /// <param name="targetPosition">The target position of the coppied betterment</param>
        /// <returns>The coppied betterment</returns>
        public TenderBetterment CopyBetterment(TenderBetterment bettermentToCopy, TenderPosition targetPosition)
        {
            // The copy takes the target position's quantity.
            var newBetterment = TenderBetterment.NewObject();
            newBetterment.CopyContent(bettermentToCopy, newBetterment);
            newBetterment.SetQuantity(targetPosition.Quantity);

            targetPosition.TenderBetterments.Add(newBetterment);
            // The discount is restored after the add, because adding a betterment lets
            // OnChildChanged apply the tender discounts to it through SetDiscount.
            newBetterment.SellingPriceDiscountValue = bettermentToCopy.SellingPriceDiscountValue;
            targetPosition.CheckValidationRules();
            return newBetterment;
        }

        /// <summary>
        /// Adds a new Position from a temp article
        /// </summary>
        /// <param name="articleName">The name of the temp article</param>
        /// <param name="articleDescription">The description of the temp article</param>
        /// <param name="articleNumber">The article number of the temp article</param>
        /// <param name="myArticleNumber">The own article number of the temp article</param>
        /// <param name="supplierId">The supplier id of the temp article</param>
        /// <param name="supplierName">The supplier name of the temp article</param>
        /// <param name="saleTaxId">The sales tax id of the temp article</param>
        /// <param name="salePercent">The sales tax rate of the temp article</param>
        /// <param name="quantity">The quantity of the temp article</param>
        /// <returns>The added position</returns>
        public TenderPosition AddNewTenderPositionFromTempArticle(
                                                                    string articleName,
                                                                    string articleDescription,
                                                                    string articleNumber,
                                                                    string myArticleNumber,
                                                                    long supplierId,
                                                                    string supplierName,
                                                                    long saleTaxId,
                                                                    decimal salePercent,
                                                                    Quantity quantity
                                                                  )
        {
            // Builds a temp position without an article: name and description go into all three
            // text sets, with the post address language for customer text, the supplier's language
            // for supplier text and the agent language for own text. On save, ProcessTempPositions
            // turns it into a stored article.
            var position = TenderPosition.NewObject();
            var supplier = Supplier.GetSupplier(supplierId);
            position.CustomerTextArticleName = articleName;
            position.CustomerTextArticleDescription = articleDescription;
            position.CustomerTextLanguage = TenderIndentAddress.PostAddress.Language;

            position.SupplierTextArticleName = articleName;
            position.SupplierTextArticleDescription = articleDescription;
            position.SupplierTextLanguage = supplier.LanguageId;

            position.OwnTextArticleName = articleName;
            position.OwnTextArticleDescription = articleDescription;
            position.OwnTextLanguage = AgentLanguageId;

            position.ArticleNumber = articleNumber;
            position.MyArticleNumber = myArticleNumber;
            position.SupplierId = supplierId;
            position.SupplierName = supplierName;
            position.IsTemp = true;
            position.SortNumber = TenderPositions.GetNextSortNumber();
            position.CustomerId = CustomerId;
            position.PriceGroupSignIdList = PriceGroups.GetIdList();
            position.SaleTaxId = saleTaxId;
            position.SalePercent = salePercent;
            position.SaleTaxIsActiv = UseMwst;
            // All base and minimum quantities start at 1 and the BelongsTo numerator at 0, so
            // price and quantity checks work without article data.
            position.BuyingPriceBaseQuantity = new Quantity(1);
            position.SellingPriceBaseQuantity = new Quantity(1);
            position.PurchaseOrderBaseQuantity = new Quantity(1);
            position.PackageExpenseUnit = new Quantity(1);
            position.MinimumPurchaseOrderQuantity = new Quantity(1);
            position.BelongsToQuantityNumerator = new Quantity(0);
            position.Quantity = quantity;
            position.DiscountArticle = true;
            // The supplier's currency and its buying factor are applied so that buying prices can
            // be converted.
            position.SupplierCurrencyId = supplier.CurrencyId;
            var currency = Currency.GetById(supplier.CurrencyId);
            position.SupplierCurrencyFactor = currency.BuyingFactor;
            position.SupplierCurrencyDialogSign = currency.DialogSign;
            position.SellingRelays = new SmallRelayList(new Quantity(1));
            position.BuyingRelays = new SmallRelayList(new Quantity(1));

            TenderPositions.Add(position);

            position.CheckRules();
            UpdateAllSaleTaxIsActiv();
            CalculateSellingPrice();
            CalculateBuyingPrice();

            return position;
        }

        /// <summary>
        /// Adds a new Position from a composite article
        /// </summary>
        /// <param name="articleId">The id of the composite article</param>
        /// <param name="quantity">The quantity of the composite article</param>
        /// <param name="packageMode">Explains if the composite article is printed as a package or not</param>
        /// <param name="lacsId">The link on the article color size of the composite article</param>
        /// <returns>The added position</returns>
        public TenderPosition AddNewTenderPositionFromComposite(long articleId, Quantity quantity, PositionPackageMode packageMode, long lacsId)
        {
            // Adds the parts of a composite article as positions. Package modes other than the two
            // handled here add nothing, and the method then returns null after recalculating.
            TenderPosition firstAddedPosition = null;
            var article = Article.GetArticle(articleId, Language.DefaultLanguage);
            if (packageMode == PositionPackageMode.NotAsPackage || packageMode == PositionPackageMode.NotAsPackageButWithCostArticleBoxing)
            {
                long parentPos = 0;
                if (packageMode == PositionPackageMode.NotAsPackageButWithCostArticleBoxing)
                {
                    // In boxing mode a parent position is built from the first color/size link of
                    // the article with id Int64.MaxValue. It carries the composite's numbers and
                    // supplier, the selling price and texts of the position for lacsId, and a
                    // buying price of 0. Each part is attached to it.
                    var packageArticle = Article.GetArticle(Int64.MaxValue);
                    var parentArticleArti = TenderPosition.GetObject(packageArticle.ArticleColorSizes[0].LinkArticleColorSizeId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, PrimaryId, StorageLocationId);
                    // This position is built only as a source of quantities, tax data and texts
                    // for the parent; it is never added to the tender.
                    var tp = TenderPosition.GetObject(lacsId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, PrimaryId, StorageLocationId);

                    parentArticleArti.SortNumber = TenderPositions.Count + 1;
                    parentArticleArti.CustomerId = CustomerId;
                    parentArticleArti.PriceGroupSignIdList = PriceGroups.GetIdList();
                    var tArticleGroupList = tp.GetArticleGroupsFromArticle();
                    TenderArticleGroups.Add(tArticleGroupList);
                    parentArticleArti.LinkTenderArticleGroups.Add(tArticleGroupList);
                    parentArticleArti.SetDiscount(TenderDiscounts);
                    parentArticleArti.Absolute = true;

                    tp.Quantity = quantity;
                    tp.SortNumber = TenderPositions.Count + 1;
                    tp.CustomerId = CustomerId;
                    tp.PriceGroupSignIdList = PriceGroups.GetIdList();
                    tp.SaleTaxIsActiv = UseMwst;

                    parentArticleArti.BuyingPriceBaseQuantity = tp.BuyingPriceBaseQuantity;
                    parentArticleArti.PurchaseOrderBaseQuantity = tp.PurchaseOrderBaseQuantity;
                    parentArticleArti.SellingPriceBaseQuantity = tp.SellingPriceBaseQuantity;
                    parentArticleArti.Quantity = quantity;
                    parentArticleArti.SaleTaxId = tp.SaleTaxId;
                    parentArticleArti.SalePercent = tp.SalePercent;
                    parentArticleArti.SaleTaxIsActiv = UseMwst;
                    parentArticleArti.BuyingPricePosition = 0;
                    parentArticleArti.SellingPricePosition = tp.SellingPricePosition;

                    parentArticleArti.MyArticleNumber = article.MyArticleNumber;
                    parentArticleArti.ArticleNumber = article.ArticleNumber;
                    parentArticleArti.SupplierId = article.MainSupplier.SupplierId;
                    parentArticleArti.SupplierName = article.MainSupplier.SupplierName;

                    parentArticleArti.CustomerTextArticleName = tp.CustomerTextArticleName;
                    parentArticleArti.CustomerTextArticleDescription = tp.CustomerTextArticleDescription;
                    parentArticleArti.CustomerTextInternText = tp.CustomerTextInternText;
                    parentArticleArti.CustomerTextTenderPositionText = tp.CustomerTextTenderPositionText;
                    parentArticleArti.CustomerTextPackingListInvoiceText = tp.CustomerTextPackingListInvoiceText;
                    parentArticleArti.CustomerTextIndentConfirmationText = tp.CustomerTextIndentConfirmationText;
                    parentArticleArti.CustomerTextLanguage = tp.CustomerTextLanguage;
                    parentArticleArti.SupplierTextArticleName = tp.SupplierTextArticleName;
                    parentArticleArti.SupplierTextArticleDescription = tp.SupplierTextArticleDescription;
                    parentArticleArti.SupplierTextInternText = tp.SupplierTextInternText;
                    parentArticleArti.SupplierTextPurchaseOrderText = tp.SupplierTextPurchaseOrderText;
                    parentArticleArti.SupplierTextLanguage = tp.SupplierTextLanguage;
                    parentArticleArti.OwnTextArticleName = tp.OwnTextArticleName;
                    parentArticleArti.OwnTextArticleDescription = tp.OwnTextArticleDescription;
                    parentArticleArti.OwnTextPurchaseOrderText = tp.OwnTextPurchaseOrderText;
                    parentArticleArti.OwnTextInternText = tp.OwnTextInternText;
                    parentArticleArti.OwnTextTenderPositionText = tp.OwnTextTenderPositionText;
                    parentArticleArti.OwnTextPackingListInvoiceText = tp.OwnTextPackingListInvoiceText;
                    parentArticleArti.OwnTextIndentConfirmationText = tp.OwnTextIndentConfirmationText;
                    parentArticleArti.OwnTextLanguage = tp.OwnTextLanguage;

                    var user = PromotionalOfficePrincipalBase.User;
                    // With the ShowEmptyPriceAtIndentAtPrint company right, the parent's selling
                    // price is set to 0.
                    if (user.CompanyRights.CanUse(CompanyRight.ShowEmptyPriceAtIndentAtPrint))
                    {
                        parentArticleArti.SellingPricePosition = 0;
                    }

                    TenderPositions.Add(parentArticleArti);
                    // The parent's id becomes BelongsToPosition of every part. In NotAsPackage
                    // mode it stays 0, so the parts are top-level positions.
                    parentPos = parentArticleArti.PrimaryId;
                    firstAddedPosition = parentArticleArti;
                }
                foreach (var articleComZ in article.SubArticles)
                {
                    var tCom = TenderPosition.GetObject(articleComZ.LacsId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, PrimaryId, StorageLocationId);
                    // Absolute parts keep their own quantity; the others scale with the ordered
                    // quantity, for example 2 per unit × 50 units gives 100.
                    tCom.Quantity =  articleComZ.Absolute ? articleComZ.Quantity :  articleComZ.Quantity * quantity;
                    tCom.SortNumber = TenderPositions.GetNextSortNumber();
                    tCom.CustomerId = CustomerId;
                    tCom.PriceGroupSignIdList = PriceGroups.GetIdList();
                    tCom.SaleTaxIsActiv = UseMwst;
                    var tArticleGroupList = tCom.GetArticleGroupsFromArticle();
                    TenderArticleGroups.Add(tArticleGroupList);
                    tCom.LinkTenderArticleGroups.Add(tArticleGroupList);
                    tCom.SetDiscount(TenderDiscounts);
                    // In boxing mode, a user without ShowEmptyPriceAtIndentAtPrint gets parts that
                    // are not printed at all, so only the parent appears on the printout.
                    if ((packageMode == PositionPackageMode.NotAsPackageButWithCostArticleBoxing) &&
                        PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.ShowEmptyPriceAtIndentAtPrint) == false)
                    {
                        tCom.PrintPosition = false;
                        tCom.PrintPositionOnlyPrice = false;
                    }
                    tCom.BelongsToPosition = parentPos;
                    TenderPositions.Add(tCom);
                    // Each part also runs its own automatic inserts.
                    DoAutomaticalInsert(tCom);
                    if (firstAddedPosition == null)
                    {
                        firstAddedPosition = tCom;
                    }
                }
            }

            UpdateAllSaleTaxIsActiv();
            CalculateSellingPrice();
            CalculateBuyingPrice();
            // Returns the parent in boxing mode, otherwise the first part, or null when nothing
            // was added.
            return firstAddedPosition;
        }

        /// <summary>
        /// Exposes the category id under the neutral name, so assigning it also updates the custom
        /// events.
        /// </summary>
        public int CategorieId
        {
            get { return TenderCategoriesId; }
            set { TenderCategoriesId = value; }
        }
        
        public IEnumerable<IXmlPosition> XmlPositions
        {
            get
            {
                // Returns a snapshot array, so later list changes do not affect an enumeration
                // already in progress.
                return TenderPositions.ToArray();
            }
        }

        /// <summary>
        /// Sets the customer based on a given customer id and propagets all the defaut values
        /// </summary>
        /// <param name="customerId">The id of the customer</param>
        public void SetCustomer(long customerId)
        {
            // Loads the customer, applies it through the base class and then replaces the
            // customer-dependent lists. Afterwards it forces a fresh customer check and marks the
            // tender new, so the next save inserts.
            if (!AllowChangeCustomer)
            {
                throw new Exception(TranslatorClass.GetLanguageString("Der Kunde darf nicht mehr geändert werden"));
            }
            MyChangedDataListCustomer.Clear();

            var customerSelectionItem = Customer.GetCustomer(customerId);
            base.SetCustomer(customerSelectionItem);

            // Alle Zahlungsmodelen verwenden, welche der Kunden hat
            if (customerSelectionItem.PaymentModes.Count != 0)
            {
                LoadProperty(TenderPaymentModesProperty, AssignedPaymentModeList<TenderPaymentModeList, TenderPaymentMode>.CreateAssignedPaymentModeList(customerSelectionItem.PaymentModes.ToArray(), TenderIndentAddress.PostAddress.Language));
            }
            else
            {
                // Load DefaultPaymentmodes from settings
                var defaultPaymentModes = POSettings.GetSettingObject(false).GetSettingLongList("DefaultValues", "DefaultPaymentModeForCreatingTenderIndent");
                if (defaultPaymentModes != null)
                {
                    var paymentList = new List<IPaymentMode>();

                    var payments = PaymentModeList.GetList(PrimaryReferenceType.Customer);
                    foreach (var id in defaultPaymentModes)
                    {
                        var payment = payments.GetItem(id);
                        if (payment != null) paymentList.Add(payment);
                    }

                    LoadProperty(TenderPaymentModesProperty, AssignedPaymentModeList<TenderPaymentModeList, TenderPaymentMode>.CreateAssignedPaymentModeList(paymentList, TenderIndentAddress.PostAddress.Language));
                }
            }

            // Branches, signs, discounts (valid at DateInsert) and price groups are reloaded from
            // the customer, and the administrative user is taken over from it.
            LoadProperty(TenderBranchesProperty, TenderBranchList.GetTenderBranchList(customerSelectionItem.CustomerAssignedBranchs));
            LoadProperty(TenderSignsProperty, TenderSignList.GetTenderSignList(customerSelectionItem.CustomerAssignedCustomerSigns));
            LoadProperty(TenderDiscountsProperty, TenderDiscountList.GetTenderDiscountList(customerSelectionItem.Discounts, DateInsert));
            LoadProperty(PriceGroupsProperty, AssignedPriceGroupSignList.CreateAssignedPriceGroupSignList(customerSelectionItem.CustomerAssignedPriceGroupSigns));
            TenderAdministrativeUserId = customerSelectionItem.AdministrativUserId;

            AllowChangeCustomer = true;
            AllowAddTenderPosition = true;
            // The counter is reset so that the check below runs even if a check was done for the
            // previous customer.
            CallCounterGetCustomerActualInformations = 0;
            GetCustomerActualInformations(customerSelectionItem, false);
            UpdateAllSaleTaxIsActiv();
            MarkAsNew();
        }

        /// <summary>
        /// Groups positions with active sales tax by rate, adding up tax and net price per rate,
        /// and rounds each tax total to two places half away from zero. Example: 10.05 and 10.00 at
        /// 19% give 1.9095 + 1.9 = 3.8095, which rounds to 3.81.
        /// </summary>
        private SaleTaxValueList GetSaleSaleTaxValueList()
        {
            var retVal = new SaleTaxValueList();
            foreach (var position in TenderPositions)
            {
                if (!position.SaleTaxIsActiv)
                {
                    continue;
                }
                if (!retVal.Contains(position.SalePercent))
                {
                    retVal.Add(position.SalePercent, 0, 0);
                }
                retVal[position.SalePercent].Value += (position.SellingPrice * position.SalePercent / 100);
                retVal[position.SalePercent].Price += position.SellingPrice;
            }

            foreach (var item in retVal)
            {
                item.Value = Math.Round(item.Value, 2, MidpointRounding.AwayFromZero);
            }
            return retVal;
        }

        protected override void UpdateAllSaleTaxIsActiv()
        {
            // Pushes the tender's tax flag down to the whole position list.
            TenderPositions.SaleTaxIsActiv = UseMwst;
        }

        protected override void CalculateSellingPrice()
        {
            var selPrice = TenderPositions.SellingPrice;
            // Rounds half away from zero to cents, for example 10.005 becomes 10.01.
            selPrice = Math.Round(selPrice, 2, MidpointRounding.AwayFromZero);
            SellingPrice = selPrice;
        }

        protected override void CalculateBuyingPrice()
        {
            // The buying price is taken unrounded.
            var buyPrice = TenderPositions.BuyingPriceEuro;
            BuyingPrice = buyPrice;
        }

        /// <summary>
        /// Turns a stored tender into a new one for the next save. An object that is already new is
        /// left alone. Otherwise the address, payment modes and price groups are marked new and the
        /// custom events changed, so everything is written together with the new header row.
        /// </summary>
        internal override void MarkAsNew()
        {
            if (IsNew)
            {
                return;
            }
            MarkNew();
            TenderIndentAddress.MarkAsNew();
            foreach (TenderPaymentMode TenderPaymentMode in TenderPaymentModes)
            {
                TenderPaymentMode.MarkAsNew();
            }
            foreach (var item in TenderAssignedCustomEvents)
            {
                item.MarkAsChanged();
            }
            foreach (var item in PriceGroups)
            {
                item.MarkAsNew();
            }
        }        

        private void TenderPositions_ListChanged(ListChangedEventArgs listChangedArgs)
        {
            // The guard flag makes nested calls that recalculation triggers return at once.
            if (!tenderPositionsListChangedRunning)
            {
                tenderPositionsListChangedRunning = true;
                UpdateAllSaleTaxIsActiv();
                CalculateSellingPrice();
                CalculateBuyingPrice();
                // Every change to the positions marks the tender as new, so the next save inserts
                // a new record.
                MarkAsNew();
                CalculateProductionArticlePricesForMarginCalculation(false);
                // The header wish date and the events' delivery date follow the latest position
                // delivery date.
                WishDeliveryDateSmartDate = TenderPositions.LatestDeliveryDate;
                TenderAssignedCustomEvents.SetTenderDeliveryDate(TenderPositions.LatestDeliveryDate);
                var user = PromotionalOfficePrincipalBase.User;
                if (user != null)
                {
                    // The current user becomes the creator on every position change; the first
                    // creator fields are not touched.
                    CreatorId = user.Id;
                    CreatorFirstName = user.FirstName;
                    CreatorLastName = user.LastName;
                }

                if (listChangedArgs != null)
                {
                    if (listChangedArgs.ListChangedType == ListChangedType.ItemAdded)
                    {
                        // On an add, events are created for the position at the reported index. On
                        // a delete, events whose position id no longer exists are removed, while
                        // events without a position are kept.
                        var position = TenderPositions[listChangedArgs.NewIndex];
                        AddEventsForPosition(position);
                    }

                    if (listChangedArgs.ListChangedType == ListChangedType.ItemDeleted)
                    {
                        //Remove custom events for positions that are no longer available
                        var availablePositionsIds = TenderPositions.Select(c => c.PrimaryId);
                        var customEventToRemove = TenderAssignedCustomEvents.Where(c => c.BelongsToPositionId != null && !availablePositionsIds.Contains(c.BelongsToPositionId.Value)).ToList();
                        foreach (var item in customEventToRemove)
                        {
                            TenderAssignedCustomEvents.Remove(item);
                        }
                    }
                }
                tenderPositionsListChangedRunning = false;
            }
        }

        private void AddEventsForPosition(TenderPosition position)
        {
            // Uses the definitions of the current category except Unique ones; Product events are
            // added only for positions whose article type is Article.
            var eventDefs = TenderCustomEventList.GetList(TenderCategoriesId).Where(p => p.CustomEventType != CustomEventTypeEnum.Unique);
            foreach (var eventDef in eventDefs)
            {
                if (eventDef.CustomEventType != CustomEventTypeEnum.Product || position.ArticleType == PrimaryReferenceType.Article)
                {
                    var newEvent = TenderAssignedCustomEvent.CreateObject(eventDef);
                    newEvent.BelongsToPositionId = position.PrimaryId;
                    newEvent.BelongsToPositionOwnProductNumber = position.MyArticleNumber;
                    TenderAssignedCustomEvents.Add(newEvent);
                }
            }
        }

        /// <summary>
        /// Sets printstate to printed
        /// </summary>
        public static void MarkAsPrinted(long tenderId)
        {
            // Marks the tender as printed through a command, unwrapping data portal errors to the
            // business exception.
            try
            {
                DataPortal.Execute(new MarkAsPrintedCommand(PrimaryReferenceType.Tender, tenderId));
            }
            catch (DataPortalException tEx)
            {
                throw tEx.BusinessException;
            }
        }

        #region Dispose

        /// <summary>
        /// Releases the position list only once, and only when disposing explicitly; the base class
        /// is called on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    TenderPositions.Dispose();
                }

                disposed = true;
            }
            base.Dispose(disposing);
        }

        private bool disposed;

        #endregion

        public PrimaryReferenceType InvoicePrimaryReferenceType
        {
            get
            {
                return PrimaryReferenceType.Customer;
            }
        }

        public long InvoiceTargetId
        {
            get
            {
                return CustomerId;
            }
        }

        public string TenderNumberFull
        {
            get
            {
                // Like TenderNumberString, but the preview text is used only when the dispatch
                // address has a language, and it is translated through the application context's
                // translator service. An unnumbered tender without an address language shows
                // prefix, 0 and suffix.
                if (TenderNumber == 0 && TenderIndentAddress.DispatchAddress.Language != null)
                {
                    ITranslatorModule tenderTranslatorModule = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                    return tenderTranslatorModule.GetLanguageString("Preview", TenderIndentAddress.DispatchAddress.Language);
                }
                return string.Format("{0}{1}{2}", TenderNumberPrefix, TenderNumber, TenderNumberSuffix);
            }
        }
            


        #region TenderAssignedCustomEventsOnDeleting-Event

        protected virtual void OnTenderAssignedCustomEventsOnDeleting(TenderAssignedCustomEventsOnDeletingEventArgs e)
        {
            // Copies the delegate to a local first, so a handler that unsubscribes between the
            // null check and the call does not cause a null reference.
            EventHandler<TenderAssignedCustomEventsOnDeletingEventArgs> handler = TenderAssignedCustomEventsOnDeleting;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Marked NonSerialized and XmlIgnore, so subscribers are not serialized with the tender.
        /// </summary>
        [field: NonSerialized]
        [field: XmlIgnore]
        public event EventHandler<TenderAssignedCustomEventsOnDeletingEventArgs> TenderAssignedCustomEventsOnDeleting;
        #endregion
        #region AssignedCustomEventList
        /// <summary>
        /// Contains all assigned CustomEvents
        /// </summary>
        public TenderAssignedCustomEventList TenderAssignedCustomEvents
        {
            get
            {
                // Creates an empty list on first read when neither creation nor fetch has loaded
                // one.
                if (!FieldManager.FieldExists(TenderAssignedCustomEventsProperty))
                {
                    LoadProperty(TenderAssignedCustomEventsProperty, TenderAssignedCustomEventList.NewTenderAssignedCustomEventList());
                }
                return GetProperty(TenderAssignedCustomEventsProperty);
            }
        }

        /// <summary>
        /// Get the current not compleded event
        /// </summary>
        public long? CurrentTenderAssignedCustomEventId
        {
            get
            {
                // Forwards to the event list's notion of the current open event.
                return TenderAssignedCustomEvents.CurrentEventId;
            }
        }
        #endregion

        #region PackageExpenses
        /// <summary>
        /// Ändert werden AddItem Artikel automatisch
        /// </summary>
        public void CalculatePackageExpenseUnit(long articleId)
        {
            // Computes how many packing units all positions need, then adds or updates one
            // position for the packing article. Example: quantity 250 with a packing unit of 100
            // gives 2 full units plus 1 for the remainder, so 3.
            if (articleId == 0)
                return;
            int expenseArticleCount = 0;
            foreach (var position in TenderPositions)
            {
                // Positions without a packing unit count nothing, which also avoids dividing by
                // zero.
                if (position.PackageExpenseUnit.Amount == 0)
                    continue;

                decimal count = position.Quantity / position.PackageExpenseUnit;
                expenseArticleCount += (int)count;
                if (((position.Quantity) % (position.PackageExpenseUnit)).Amount != 0)
                    expenseArticleCount += 1;
            }
            if (expenseArticleCount > 0)
            {
                //Load Packing article
                ArticleInfoDialogItem article = ArticleInfoDialogItem.GetByArticleId(articleId, false);
                // Uses the color/size item at (1,1) of the packing article; without it nothing is
                // added.
                ArticleInfoDialogColorSizeItem colorSizeItem = article.ColorSizeList.GetItem(1, 1);
                if (colorSizeItem == null)
                {
                    return;
                }
                //Add or step up
                TenderPosition expenseTenderPosition = null;
                // If several positions use this article link, the last one found is the one
                // updated.
                foreach (var position in TenderPositions)
                {
                    if (position.LinkArticleColorSizeId == colorSizeItem.LinkArticleColorSizeId)
                    {
                        expenseTenderPosition = position;
                    }
                }

                // A new packing position uses the article's selling base unit; an existing one
                // keeps its own unit and only gets the new count.
                if (expenseTenderPosition == null)
                {
                    AddNewTenderPosition(colorSizeItem.LinkArticleColorSizeId, new Quantity(expenseArticleCount, article.SellingPriceBaseQuantity.Unit));
                    return;
                }

                expenseTenderPosition.Quantity = new Quantity(expenseArticleCount, expenseTenderPosition.Quantity.Unit);
            }
        }
        #endregion
        /// <summary>
        /// Adds a position and then overrides it. A delivery date in the future sets both the early
        /// and the latest date, a non-empty internal text goes into all three text sets, and the
        /// given price is used only when the article brought no selling price.
        /// </summary>
        public void AddNewPosition(long linkArticleColorSizeId, Quantity quantity, DateTime latestDeliveryDate, string articleTextIntern, decimal pricePerPice)
        {
            var position = AddNewTenderPosition(linkArticleColorSizeId, quantity);
            if (latestDeliveryDate > DateTime.Today)
            {
                position.LatestDeliveryDate = latestDeliveryDate;
                position.EarlyDeliveryDate = latestDeliveryDate;
            }
            if (!string.IsNullOrEmpty(articleTextIntern))
            {
                position.OwnTextInternText = articleTextIntern;
                position.CustomerTextInternText = articleTextIntern;
                position.SupplierTextInternText = articleTextIntern;
            }
            if (position.SellingPricePosition == 0)
            {
                position.SellingPricePosition = pricePerPice;
            }
        }

        /// <summary>
        /// Interface form of AddNewTenderPosition without auto-add.
        /// </summary>
        public IXmlPosition AddNewPosition(long linkArticleColorSizeId, Quantity quantity)
        {
            return AddNewTenderPosition(linkArticleColorSizeId, quantity);
        }

        public void ClearPaymentModes()
        {
            TenderPaymentModes.Clear();
        }

        public void AddPaymentMode(IPaymentMode item)
        {            
            TenderPaymentModes.Add(AssignedPaymentMode<TenderPaymentMode>.CreateNewObject(item));            
        }

        public AutomaticDeliveryConditionList GetMatchingAutomaticDeliveryConditions()
        {
            // Automatic delivery conditions, package count, weight and volume do not apply to
            // tenders and always throw.
            throw new InvalidOperationException("AutomaticDeliveryConditions not available for tenders");
        }

        public bool ApplyCondition(AutomaticDeliveryConditionItem contition, long quantity)
        {
            throw new InvalidOperationException("AutomaticDeliveryConditions not available for tenders");
        }

        public long CalculatedNumberOfPackages
        {
            get { throw new InvalidOperationException("CalculatedNumberOfPackages not available for tenders"); }
        }

        public long CalculatedTotalWeight
        {
            get { throw new InvalidOperationException("CalculatedTotalWeight not available for tenders"); }
        }

        public long CalculatedTotalVolume
        {
            get { throw new InvalidOperationException("CalculatedTotalVolume not available for tenders"); }
        }

        public bool IsExpired
        {
            get
            {
                // Only the date part is compared: valid up to yesterday is expired, valid up to
                // today is not, and no date means never expired.
                var validUpToDateTime = ValidUpToDateTime;
                if (validUpToDateTime.HasValue)
                {
                    if (ValidUpToDateTime.Value.Date < DateTime.Today)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Explicit interface save that returns the saved tender as the interface type.
        /// </summary>
        IXmlTenderIndentCreator IXmlTenderIndentCreator.Save()
        {
            return Save();
        }

        /// <summary>
        /// Without an explicit creator, the current user becomes the creator.
        /// </summary>
        public static Tender NewTender(IPromotionalOfficeIdentity creator = null)
        {
            var retVal = NewObject(false);
            if (creator == null)
            {
                creator = PromotionalOfficePrincipalBase.User;
            }
            retVal.CreatorId = creator.Id;
            retVal.CreatorFirstName = creator.FirstName;
            retVal.CreatorLastName = creator.LastName;
            return retVal;
        }

        /// <summary>
        /// Stores the chosen mode and value on the tender, then either spreads a complete price
        /// over the discountable items or changes the position discounts. Any other mode throws
        /// NotImplementedException after the mode and value are already stored.
        /// </summary>
        public void SetPrice(SetPriceTypeEnum setPriceType, decimal value)
        {
            SetSellingPriceValue = value;
            SetSellingPriceType = setPriceType;
            switch (setPriceType)
            {
                case SetPriceTypeEnum.SetCompletePrice:
                    SetSellingPriceTo(value);
                    break;
                
                case SetPriceTypeEnum.SetPositionDiscoutsTo:
                case SetPriceTypeEnum.AddPercentValueToPositionDiscounts:
                case SetPriceTypeEnum.RaisePositionDiscounts:
                    SetPositionDiscounts(setPriceType, value);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Changes only discountable positions; their betterments are left as they are. The three
        /// modes set the discount, add to it, or raise it by a share of the remaining price.
        /// </summary>
        private void SetPositionDiscounts(SetPriceTypeEnum setPriceType, decimal value)
        {
            foreach (var tenderPosition in TenderPositions)
            {
                if (tenderPosition.DiscountArticle)
                {
                    switch (setPriceType)
                    {
                        case SetPriceTypeEnum.SetPositionDiscoutsTo:
                            tenderPosition.SellingPriceDiscountValue = value;
                            break;
                        case SetPriceTypeEnum.AddPercentValueToPositionDiscounts:
                            tenderPosition.SellingPriceDiscountValue += value;
                            break;
                        case SetPriceTypeEnum.RaisePositionDiscounts:
                            //Selling Price of discountable positions with provivions
                            var pros = tenderPosition.SellingPricePositionWithDiscount - (tenderPosition.SellingPricePositionWithDiscount / 100 * value);
                            //Total Postion selling price
                            var sellingPriceTotal = tenderPosition.SellingPricePositionTotal - pros;
                            // Example: total 200 with discount 10% gives 180; raising by 10 leaves
                            // 162, so 38 is taken off and the new discount is 19%. A position
                            // total of 0 makes this division throw.
                            var newDiscount = (sellingPriceTotal / tenderPosition.SellingPricePositionTotal * 100);
                            tenderPosition.SellingPriceDiscountValue = newDiscount;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                }
            }
        }
        /// <summary>
        /// Resolves the id to the active tender id before loading, so callers always receive the
        /// latest saved version.
        /// </summary>
        public static Tender GetLatestTender(long tenderId)
        {
            var latestTenderId = GetActiveTenderId(tenderId);
            return GetByPrimaryId(latestTenderId);
        }

        /// <summary>
        /// Set during bulk edits and child saves; while true, OnChildChanged does nothing, and the
        /// caller runs one TenderPositions_ListChanged at the end.
        /// </summary>
        private bool SuppressChildChangedEvents { get; set; }

        /// <summary>
        /// Central handler for changes inside child objects. After the base handling it updates the
        /// probability, recalculates on position-related changes, and sets up newly added
        /// betterments.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            if (SuppressChildChangedEvents)
            {
                return;
            }
            base.OnChildChanged(e);
            if (e.PropertyChangedArgs != null)
            {
                // Pure state notifications such as IsDirty or IsValid return early, which prevents
                // recalculation loops when children only report their state.
                var stateProperties = new List<string> { "IsSelfValid", "IsValid", "IsSavable", "IsNew", "IsSelfDirty", "IsDirty" };
                if (stateProperties.Contains(e.PropertyChangedArgs.PropertyName))
                {
                    return;
                }
                // A probability change or a completed event refreshes the probability derived from
                // the events.
                if (e.PropertyChangedArgs.PropertyName == "IndentProbability" || e.PropertyChangedArgs.PropertyName == "IsComplete")
                {
                    UpdateIndentProbability();
                }
            }
            // Changes inside positions, betterments, texts or relays recalculate without list
            // details; direct changes of the position list pass their details on so that events
            // can be added or removed.
            if (e.ChildObject is TenderPosition || e.ChildObject is TenderBettermentList || e.ChildObject is TenderBetterment || e.ChildObject is ArticleLanguage || e.ChildObject is SmallRelay || e.ChildObject is SmallRelayList)
            {
                TenderPositions_ListChanged(null);
            }
            if (ReferenceEquals(e.ChildObject, TenderPositions) && e.ListChangedArgs != null)
            {
                TenderPositions_ListChanged(e.ListChangedArgs);
            }
            // A newly added betterment receives article groups and tender discounts. The position
            // that owns its list is looked up by reference, and that position's automatic inserts
            // for the betterment's article are added.
            if (e.ChildObject is TenderBettermentList && e.ListChangedArgs != null && e.ListChangedArgs.ListChangedType == ListChangedType.ItemAdded)
            {
                var bettermentList = (TenderBettermentList)e.ChildObject;
                if (bettermentList.Count >= 1)
                {
                    var betterment = bettermentList[e.ListChangedArgs.NewIndex];
                    var tArticleGroupList = betterment.GetArticleGroupsFromArticle();
                    TenderArticleGroups.Add(tArticleGroupList);
                    betterment.LinkTenderArticleGroups.Add(tArticleGroupList);
                    betterment.SetDiscount(TenderDiscounts);
                    TenderPosition ownerPosition = null;
                    foreach (var position in TenderPositions)
                    {
                        if (ReferenceEquals(position.TenderBetterments, bettermentList))
                        {
                            ownerPosition = position;
                        }
                    }
                    if (ownerPosition != null)
                    {
                        DoAutomaticalInsert(ownerPosition, betterment);
                    }
                }
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Changes to the agent, numbering, number range or administrative user make the next
            // save an insert.
            var markAsNewProperties = new List<string> { "AgentId", "TenderNumberPrefix", "TenderNumberSuffix", "NumberRangeId", "TenderAdministrativeUserId" };
            if (markAsNewProperties.Contains(propertyName))
            {
                MarkAsNew();
            }
            // A new category reconciles the custom events with that category's definitions.
            if (propertyName == "TenderCategoriesId")
            {
                UpdateAssignedCustomEventList();
            }
        }

        private void UpdateIndentProbability()
        {
            var indentProbability = TenderAssignedCustomEvents.GetIndentProbability();
            if (indentProbability.HasValue)
            {
                // LoadProperty writes past the IndentProbability setter, which would refuse the
                // value while the events provide one; PropertyHasChanged then notifies bindings.
                LoadProperty(IndentProbabilityProperty, indentProbability);
                PropertyHasChanged(IndentProbabilityProperty);
            }
        }

        /// <summary>
        /// Sets the quantity to all other positions with the same article
        /// </summary>
        public void SetQuantityToAllPositions(long tenderPositionId, long articleId, Quantity quantity)
        {
            // Gives every other position of the same article the same quantity, with child events
            // suppressed, followed by one recalculation.
            SuppressChildChangedEvents = true;
            foreach (var position in TenderPositions)
            {
                if (tenderPositionId != position.TenderPositionId && articleId == position.ArticleId)
                {
                    position.Quantity = quantity;
                }
            }
            SuppressChildChangedEvents = false;
            TenderPositions_ListChanged(null);
        }

        /// <summary>
        /// Sets the category on the event list and adds each Unique definition once and each other
        /// definition once per matching position. It then collects events whose definition no
        /// longer belongs to the category; a handler of TenderAssignedCustomEventsOnDeleting can
        /// cancel their removal.
        /// </summary>
        private void UpdateAssignedCustomEventList()
        {
            TenderAssignedCustomEvents.SetCategoriesId(TenderCategoriesId);
            var eventDefs = TenderCustomEventList.GetList(TenderCategoriesId);
            foreach (var eventDef in eventDefs)
            {
                if (eventDef.CustomEventType == CustomEventTypeEnum.Unique)
                {
                    if (!TenderAssignedCustomEvents.ContainsCustomEventId(eventDef.TenderCustomEventId))
                    {
                        TenderAssignedCustomEvents.Add(TenderAssignedCustomEvent.CreateObject(eventDef));
                    }
                    continue;
                }

                // Product definitions apply only to Article positions; an event is added only if
                // that position does not already have one for this definition.
                foreach (var position in TenderPositions)
                {
                    if (eventDef.CustomEventType != CustomEventTypeEnum.Product || position.ArticleType == PrimaryReferenceType.Article)
                    {
                        if (!TenderAssignedCustomEvents.ContainsCustomEventIdForPosition(eventDef.TenderCustomEventId, position.TenderPositionId))
                        {
                            var newEvent = TenderAssignedCustomEvent.CreateObject(eventDef);
                            newEvent.BelongsToPositionId = position.PrimaryId;
                            newEvent.BelongsToPositionOwnProductNumber = position.MyArticleNumber;
                            TenderAssignedCustomEvents.Add(newEvent);
                        }
                    }
                }
            }

            // Events without a definition id are never removed here.
            var itemsToRemove = new List<TenderAssignedCustomEvent>();
            foreach (var item in TenderAssignedCustomEvents)
            {
                if (item.TenderCustomEventId.HasValue && !eventDefs.ContainsCustomEventId(item.TenderCustomEventId.Value))
                {
                    itemsToRemove.Add(item);
                }
            }
            if (itemsToRemove.Count == 0)
            {
                return;
            }

            // Handlers see the full list of events about to be removed and can cancel all removals
            // at once.
            var args = new TenderAssignedCustomEventsOnDeletingEventArgs();
            args.ItemsToRemoved = itemsToRemove;
            OnTenderAssignedCustomEventsOnDeleting(args);
            if (args.Cancel)
            {
                return;
            }
            foreach (var item in itemsToRemove)
            {
                TenderAssignedCustomEvents.Remove(item);
            }
        }

    }
}
