/*
 * Represents one article position inside an indent as an editable child business object that can
 * load itself from a database row, calculate its prices and write itself back. A position is
 * filled either from a stored position row, through FetchObject and then FetchNewObject, or from
 * an article row for a new position through DataPortal_Fetch, which calls only FetchNewObject. The
 * position owns a list of IndentBetterment children and a list of sub-article positions. Its
 * buying and selling totals add each betterment's prices to its own, and changes to quantity,
 * customer, price groups and delivery date are pushed down to the betterments. Four plain integer
 * fields hold the order, delivery, delivered and calculated state ids; the lock, deletion and
 * betterment checks all read them. Saving runs Insert, which stores the position, takes the id the
 * database returns and only then updates the betterments and sub-articles.
 */
namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Security;
    using Csla;
    using Csla.Core;
    using Csla.Data;
    using Csla.Rules;
    using Csla.Rules.CommonRules;
    using Devart.Data.SqlServer;
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Common.RightsManagement;
    using Beldelin.PromotionalOffice.Common.Security;
    using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
    using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
    using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
    using Beldelin.PromotionalOffice.Library.DialogModels.SelectArticleDetailModel;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.Interfaces;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.Models.Common;
    using Beldelin.PromotionalOffice.Library.Models.Criterias;
    using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
    using Beldelin.PromotionalOffice.Library.Models.SelectionLists;
    using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
    using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
    using Beldelin.PromotionalOffice.Library.Models.Exceptions;
    using Beldelin.PromotionalOffice.Library.Models.IndentManagement.Queries;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.TableEnums;
    using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
    using Beldelin.PromotionalOffice.Module.Translator;

    #endregion

    /// <summary>
    /// Every constructor and DataPortal_Create call MarkAsChild, so a position is saved through its
    /// parent indent via Insert rather than on its own. IsValid and IsDirty are overridden to
    /// include the betterment list, so a change or rule error inside any betterment makes the whole
    /// position dirty or invalid even when the position's own properties are untouched.
    /// </summary>
    [Serializable]
    public class IndentPosition : POPositionBase<IndentPosition>, IPositionArticle, IArticleCRM, IRelayListDialogBinding, ITreeNodeOwner, IXmlPosition, ILanguageEdit
    {
        #region Statics

        /// <summary>
        ///     The file system property.
        /// </summary>
        internal static readonly PropertyInfo<IndentPositionFileSystem> FileSystemProperty =
            RegisterProperty<IndentPositionFileSystem>(p => p.FileSystem, "File System");

        /// <summary>
        ///     The indent position calculation correction quantity property.
        /// </summary>
        internal static readonly PropertyInfo<Quantity> CalculationCorrectionQuantityProperty =
            RegisterProperty<Quantity>(p => p.CalculationCorrectionQuantity);

        /// <summary>
        ///     The indent position calculation correction buying price property.
        /// </summary>
        internal static readonly PropertyInfo<decimal> CalculationCorrectionBuyingPriceProperty =
            RegisterProperty<decimal>(p => p.CalculationCorrectionBuyingPrice);

        /// <summary>
        ///     The indent position calculation correction selling price property.
        /// </summary>
        internal static readonly PropertyInfo<decimal> CalculationCorrectionSellingPriceProperty =
            RegisterProperty<decimal>(p => p.CalculationCorrectionSellingPrice);

        /// <summary>
        ///     The state overview customer defined field 1 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField1Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField1);

        /// <summary>
        ///     The state overview customer defined field 2 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField2Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField2);

        /// <summary>
        ///     The state overview customer defined field 3 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField3Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField3);

        /// <summary>
        ///     The state overview customer defined field 4 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField4Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField4);

        /// <summary>
        ///     The state overview customer defined field 5 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField5Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField5);

        /// <summary>
        ///     The state overview customer defined field 6 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField6Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField6);

        /// <summary>
        ///     The state overview customer defined field 7 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField7Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField7);

        /// <summary>
        ///     The state overview customer defined field 8 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField8Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField8);

        /// <summary>
        ///     The state overview customer defined field 9 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField9Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField9);

        /// <summary>
        ///     The state overview customer defined field 10 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField10Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField10);

        /// <summary>
        ///     The state overview customer defined field 11 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField11Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField11);

        /// <summary>
        ///     The state overview customer defined field 12 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField12Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField12);

        /// <summary>
        ///     The state overview customer defined field 13 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField13Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField13);

        /// <summary>
        ///     The state overview customer defined field 14 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField14Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField14);

        /// <summary>
        ///     The state overview customer defined field 15 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField15Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField15);

        /// <summary>
        ///     The state overview customer defined field 16 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField16Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField16);

        /// <summary>
        ///     The state overview customer defined field 17 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField17Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField17);

        /// <summary>
        ///     The state overview customer defined field 18 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField18Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField18);

        /// <summary>
        ///     The state overview customer defined field 19 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField19Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField19);

        /// <summary>
        ///     The state overview customer defined field 20 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField20Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField20);

        /// <summary>
        ///     The state overview customer defined field 21 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField21Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField21);

        /// <summary>
        ///     The state overview customer defined field 22 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField22Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField22);

        /// <summary>
        ///     The state overview customer defined field 23 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField23Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField23);

        /// <summary>
        ///     The state overview customer defined field 24 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField24Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField24);

        /// <summary>
        ///     The state overview customer defined field 25 property.
        /// </summary>
        internal static readonly PropertyInfo<String> IndentStateOverviewCustomerDefinedField25Property =
            RegisterProperty<String>(p => p.IndentStateOverviewCustomerDefinedField25);

        /// <summary>
        /// The indent betterments property.
        /// </summary>
        internal static readonly PropertyInfo<IndentBettermentList> IndentBettermentsProperty =
            RegisterProperty<IndentBettermentList>(
                p => p.IndentBetterments, RelationshipTypes.Child);

        /// <summary>
        /// The indent minimum quantity property.
        /// </summary>
        private static readonly PropertyInfo<Quantity> IndentMinimumQuantityProperty =
            RegisterProperty<Quantity>(p => p.IndentMinimumQuantity);

        /// <summary>
        /// The auto add with use product supplier property.
        /// </summary>
        private static readonly PropertyInfo<bool?> AutoAddWithUseProductSupplierProperty =
            RegisterProperty<bool?>(p => p.AutoAddWithUseProductSupplier);

        /// <summary>
        /// The indent sub articles property.
        /// </summary>
        private static readonly PropertyInfo<IndentPositionList> IndentSubArticlesProperty = RegisterProperty<IndentPositionList>(
            p => p.IndentSubArticles, RelationshipTypes.Child);

        /// <summary>
        /// The ordered amount property.
        /// </summary>
        private static readonly PropertyInfo<Quantity> OrderedAmountProperty =
            RegisterProperty<Quantity>(
                p => p.OrderedAmount);

        /// <summary>
        /// The delivered amount property.
        /// </summary>
        private static readonly PropertyInfo<Quantity> DeliveredAmountProperty =
            RegisterProperty<Quantity>(
                p => p.DeliveredAmount);

        /// <summary>
        /// The link indent article groups property.
        /// </summary>
        private static readonly PropertyInfo<LinkIndentArticleGroupList> LinkIndentArticleGroupsProperty =
            RegisterProperty<LinkIndentArticleGroupList>(
                p => p.LinkIndentArticleGroups, RelationshipTypes.Child);

        /// <summary>
        /// The sync article text property.
        /// </summary>
        private static readonly PropertyInfo<bool> SyncArticleTextProperty =
            RegisterProperty<bool>(
                p => p.SyncArticleText);

        #endregion

        #region Fields

        /// <summary>
        /// Plain field rather than a registered property, so setting it neither marks the object
        /// dirty nor runs rules. CopyContent copies it directly, and
        /// IndentPositionCheckQuantityRule skips its quantity checks entirely while it is true.
        /// </summary>
        private bool isSubArticle;

        /// <summary>
        /// The root id.
        /// </summary>
        private long? rootId;

        /// <summary>
        /// The file system id.
        /// </summary>
        private Guid fileSystemId;

        /// <summary>
        /// Gets or sets a value to disable amount validation for only create delivery for more or less amounts
        /// </summary>
        private bool disableAmountValidationToMakeMoreOrLesDelivery;

        /// <summary>
        /// quantity of expense units used as background for calculations
        /// </summary>
        private Quantity _expenseQuantityUsed;

        #endregion

        #region Const : calculated state Ids, missing in SQLDB
        /// <summary>
        /// Each state id field starts with the same value that MarkAsNew writes back (3, 6, 9 and
        /// 12 across the four fields); FetchObject overwrites all of them from the row. They are
        /// plain fields, so changing them neither marks the object dirty nor runs rules, and
        /// AddInsertParameters writes them out through the read-only id properties.
        /// </summary>
        private int deliveryPositionStateId = 6;

        /// <summary>
        ///  order position State Id not set property
        /// </summary>
        private int orderPositionStateId = 3;

        /// <summary>
        ///  delivered state Id not set property
        /// </summary>
        private int deliveredPositionStateId = 9;

        /// <summary>
        ///  calculated state Id not set property
        /// </summary>
        private int calculatedPositionStateId = 12;

        /// <summary>
        /// Defaults to true for every new instance; it is a plain field that no fetch or insert
        /// method in this class reads or writes, so its value lives only in memory.
        /// </summary>
        private bool deliverThisPosition = true;

        #endregion

        #region Editable Properties

        /// <summary>
        /// Gets or sets the state overview customer defined field 1.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField1
        {
            // All 25 customer defined fields follow this same pattern: a managed property that
            // FetchObject loads from the column of the same name with LoadProperty, and that
            // AddInsertParameters sends as a VarChar parameter of length 1024 read through
            // ReadProperty.
            get { return GetProperty(IndentStateOverviewCustomerDefinedField1Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField1Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 2.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField2
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField2Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField2Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 3.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField3
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField3Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField3Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 4.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField4
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField4Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField4Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 5.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField5
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField5Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField5Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 6.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField6
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField6Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField6Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 7.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField7
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField7Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField7Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 8.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField8
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField8Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField8Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 9.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField9
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField9Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField9Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 10.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField10
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField10Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField10Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 11.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField11
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField11Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField11Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 12.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField12
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField12Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField12Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 13.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField13
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField13Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField13Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 14.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField14
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField14Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField14Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 15.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField15
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField15Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField15Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 16.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField16
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField16Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField16Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 17.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField17
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField17Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField17Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 18.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField18
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField18Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField18Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 19.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField19
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField19Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField19Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 20.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField20
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField20Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField20Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 21.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField21
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField21Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField21Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 22.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField22
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField22Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField22Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 23.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField23
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField23Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField23Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 24.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField24
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField24Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField24Property, value); }
        }

        /// <summary>
        /// Gets or sets the state overview customer defined field 25.
        /// </summary>
        public string IndentStateOverviewCustomerDefinedField25
        {
            get { return GetProperty(IndentStateOverviewCustomerDefinedField25Property); }
            set { SetProperty(IndentStateOverviewCustomerDefinedField25Property, value); }
        }

        /// <summary>
        /// Gets the indent minimum quantity.
        /// </summary>
        public Quantity IndentMinimumQuantity
        {
            // Compared against Quantity by IndentPositionCheckQuantityRule; a Dependency rule on
            // this property makes a change here rerun the Quantity rules as well.
            get { return GetProperty(IndentMinimumQuantityProperty); }
            // The setter is private: DataPortal_Fetch uses it to start a new position at zero in
            // the purchase order base unit, while other code sets the value through
            // SetIndentMinimumQuantity, which loads it without rules or dirty tracking.
            private set { SetProperty(IndentMinimumQuantityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the auto add with use product supplier.
        /// </summary>
        public bool? AutoAddWithUseProductSupplier
        {
            // Three states matter here: null is required for BelongsToProductionArticle to be
            // true, a non-null value is required for GetParentInfo to return anything, and null is
            // stored as DBNull by AddInsertParameters.
            get { return GetProperty(AutoAddWithUseProductSupplierProperty); }
            set { SetProperty(AutoAddWithUseProductSupplierProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the article text is synchronized.
        /// The value is only changed if synchronization is allowed.
        /// </summary>
        public bool SyncArticleText
        {
            get { return GetProperty(SyncArticleTextProperty); }
            set
            {
                // When synchronization is not allowed, the assignment is dropped silently, with no
                // error; this also applies to the value read from settings in DataPortal_Fetch and
                // to the values copied in both CopyContent overloads.
                if (!SyncArticleTextAllowed)
                {
                    return;
                }
                // Setting the value to true raises a property change that OnPropertyChanged turns
                // into a DoSyncArticleText call, so enabling the flag synchronizes the text
                // immediately.
                SetProperty(SyncArticleTextProperty, value);
            }
        }

        #endregion

        #region Child Properties

        /// <summary>
        ///   Gets the indent betterments.
        /// </summary>
        public IndentBettermentList IndentBetterments
        {
            // Unlike IndentSubArticles this list is not created lazily: it is loaded by the data
            // reader constructor, DataPortal_Create and DataPortal_Fetch. Many members, including
            // IsValid, IsDirty, the price calculations and the Quantity setter, dereference it
            // without a null check.
            get { return GetProperty(IndentBettermentsProperty); }
        }

        /// <summary>
        ///   Gets the indent sub articles.
        /// </summary>
        /// <value> The indent sub articles. </value>
        public IndentPositionList IndentSubArticles
        {
            get
            {
                // Creates an empty list on first access with LoadProperty, so reading the property
                // never returns null and does not mark the position dirty.
                if (!FieldManager.FieldExists(IndentSubArticlesProperty))
                {
                    LoadProperty(IndentSubArticlesProperty, IndentPositionList.GetNewList());
                }
                return GetProperty(IndentSubArticlesProperty);
            }
        }

        /// <summary>
        /// Gets or sets the ordered amount.
        /// </summary>
        internal Quantity OrderedAmount
        {
            // Internal, so only this assembly can change it; IsDeletable requires its amount to be
            // zero.
            get { return GetProperty(OrderedAmountProperty); }
            set { SetProperty(OrderedAmountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the delivered amount.
        /// </summary>
        public Quantity DeliveredAmount
        {
            // FetchObject loads it from the row; DataPortal_Fetch and both CopyContent overloads
            // start it at zero in the appropriate unit. A non-zero amount blocks
            // AddNewIndentBetterment and makes IsDeletable false.
            get { return GetProperty(DeliveredAmountProperty); }
            internal set { SetProperty(DeliveredAmountProperty, value); }
        }

        /// <summary>
        /// Gets the link indent article groups.
        /// </summary>
        internal LinkIndentArticleGroupList LinkIndentArticleGroups
        {
            get
            {
                // Lazily created empty on first read, like IndentSubArticles; SetDiscount iterates
                // it to decide whether an article group specific discount applies to this
                // position.
                if (!FieldManager.FieldExists(LinkIndentArticleGroupsProperty))
                {
                    LoadProperty(LinkIndentArticleGroupsProperty, LinkIndentArticleGroupList.GetNewList());
                }
                return GetProperty(LinkIndentArticleGroupsProperty);
            }
        }

        #endregion

        #region Overriden Properties

        /// <summary>
        /// Gets the indent position id.
        /// </summary>
        /// <value>
        /// The indent position id.
        /// </value>
        public long IndentPositionId
        {
            // Simply the base PrimaryId, so it changes when ExecuteInsert replaces PrimaryId with
            // the id the database returns.
            get { return PrimaryId; }
        }

        /// <summary>
        ///   Gets the amount of units.
        /// </summary>
        /// <value> The amount of units. </value>
        public long AmountOfUnits
        {
            // Dividing the quantity by the selling price base quantity and casting to long
            // truncates the fraction: a quantity of 250 with a base quantity of 100 gives 2.5,
            // reported as 2.
            get { return (long)(Quantity / SellingPriceBaseQuantity); }
            // The setter works the other way, multiplying by the base quantity, so setting 3 with
            // a base of 100 assigns a quantity of 300 and runs the full Quantity setter, including
            // relay price recalculation and betterment updates.
            set { Quantity = value * SellingPriceBaseQuantity; }
        }

        /// <summary>
        /// Gets a value indicating whether this object is valid.
        /// </summary>
        /// <returns>true if this object is valid; otherwise, false.</returns>
        public override bool IsValid
        {
            // The betterment list's validity is combined with the base result, so the rule errors
            // of any betterment block saving the position.
            get { return base.IsValid && IndentBetterments.IsValid; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dirty.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is dirty; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsDirty
        {
            // Also reports dirty when only a betterment changed, so the parent save reaches Insert
            // and UpdateChildren even when no property of the position itself was edited.
            get { return base.IsDirty || IndentBetterments.IsDirty; }
        }

        /// <summary>
        /// Gets the name of the delivery position state.
        /// </summary>
        /// <returns>
        /// The name of the delivery position state.
        /// </returns>
        public string DeliveryPositionStateName
        {
            get
            {
                // A zero state id is replaced in the backing field, not just for display, so after
                // this getter runs DeliveryPositionStateId itself returns 1.
                if (DeliveryPositionStateId == 0)
                {
                    deliveryPositionStateId = 1;
                }
                // Unless the current user's company holds the Connector right, the stored state is
                // ignored and the name of state 1 is shown instead.
                var deliveryId = PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.Connector) ? DeliveryPositionStateId : 1;

                var translator = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                // The state's Name from PositionStateList is used as a translation key and the
                // translated text is returned, so the result depends on the current language of
                // the translator service.
                return translator.GetLanguageString(PositionStateList.GetById(deliveryId).Name);
            }
        }

        /// <summary>
        /// Gets the name of the indent position state.
        /// </summary>
        /// <returns>
        /// The name of the indent position state.
        /// </returns>
        public string OrderPositionStateName
        {
            get
            {
                // Same repair as in the delivery name: a zero order state id is permanently
                // changed to 1 in the field, which also affects PositionLockedForChanges and
                // AddNewIndentBetterment, both of which compare the field to 3.
                if (OrderPositionStateId == 0)
                {
                    orderPositionStateId = 1;
                }

                var translator = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                // No company right check here, unlike DeliveryPositionStateName; the stored order
                // state is always translated.
                return translator.GetLanguageString(PositionStateList.GetById(OrderPositionStateId).Name);
            }
        }

        /// <summary>
        /// Gets the name of the indent position state.
        /// </summary>
        /// <returns>
        /// The name of the indent position state.
        /// </returns>
        public string DeliveredPositionStateName
        {
            get
            {
                // A zero delivered state id becomes 1 in the field before the lookup, which
                // changes what PositionLockedForChanges sees for production articles.
                if (DeliveredPositionStateId == 0)
                {
                    deliveredPositionStateId = 1;
                }

                var translator = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                return translator.GetLanguageString(PositionStateList.GetById(DeliveredPositionStateId).Name);
            }
        }

        /// <summary>
        /// Gets the name of the indent position state.
        /// </summary>
        /// <returns>
        /// The name of the indent position state.
        /// </returns>
        public string CalculatedPositionStateName
        {
            get
            {
                // A zero calculated state id becomes 1 in the field, so after this getter runs an
                // expense position no longer matches the value 12 that PositionLockedForChanges
                // checks.
                if (CalculatedPositionStateId == 0)
                {
                    calculatedPositionStateId = 1;
                }

                var translator = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                return translator.GetLanguageString(PositionStateList.GetById(CalculatedPositionStateId).Name);
            }
        }

        /// <summary>
        /// Gets or sets the customer id.
        /// </summary>
        /// <value>
        /// The customer id.
        /// </value>
        internal override long CustomerId
        {
            // Overridden so the customer id is kept in step with the betterment list;
            // AddNewIndentBetterment also copies CustomerId onto each new betterment it creates.
            get { return base.CustomerId; }
            set
            {
                base.CustomerId = value;
                // Pushes the customer into the betterment list as well, so customer specific
                // betterment prices use the same customer as the position.
                IndentBetterments.CustomerId = value;
            }
        }

        /// <summary>
        /// Gets or sets the price group id.
        /// </summary>
        /// <value>
        /// The price group id.
        /// </value>
        internal override List<long> PriceGroupSignIdList
        {
            get { return base.PriceGroupSignIdList; }
            set
            {
                // The same list reference is handed to the betterment list, so position and
                // betterments price against the same price group signs.
                base.PriceGroupSignIdList = value;
                IndentBetterments.PriceGroupSignIdList = value;
            }
        }

        #endregion

        #region Properties of only local scope

        /// <summary>
        /// Gets or sets a value indicating whether [deliver this position].
        /// </summary>
        /// <value>
        /// <c>true</c> if [deliver this position]; otherwise, <c>false</c>.
        /// </value>
        public bool DeliverThisPosition
        {
            // Plain field access with no property change notification, so bound controls are not
            // told when it changes.
            get { return deliverThisPosition; }
            set { deliverThisPosition = value; }
        }

        public string ArticleName
        {
            // Exposes the first article text under a read-only name; it has no setter, so nothing
            // can be written back through it.
            get { return ArticleText1; }
        }

        public bool IsDeletable
        {
            get
            {
                // Deletable only while nothing has been ordered or delivered: both amounts must be
                // exactly zero, so any partial order or delivery blocks deletion.
                if (OrderedAmount.Amount == 0 && DeliveredAmount.Amount == 0)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the position is locked for changes because of a already ongoing process.
        /// </summary>
        /// <returns>
        /// true if the position is locked; otherwise, false.
        /// </returns>
        public bool PositionLockedForChanges
        {
            get
            {
                // Checks run in a fixed order and the first matching case wins. An expense whose
                // calculated state is 12 is unlocked before any other check. For example, a
                // position with the MarkAsNew states 3, 6, 9 and 12 that is neither an expense nor
                // a production article reaches the order state check and is unlocked.
                if (IsExpense)
                {
                    if (CalculatedPositionStateId == 12)
                        return false;
                }

                // Production articles have two extra cases: the parent lock forces a locked result
                // even if later checks would unlock, and a delivered state of 9 unlocks them
                // before the order state is looked at.
                if (IsProductionArticle)
                {
                    if (PositionLockedForBelongsToArticle)
                    {
                        return true;
                    }
                    
                    // a production article becomes unlocked on delivery,
                    // which is based on the inverted logic for a normal article.
                    if (DeliveredPositionStateId == 9)
                        return false;
                }

                // For every position that reaches this point, only order state 3 leaves it
                // editable; any other order state, including the value 1 that
                // OrderPositionStateName may have written, locks it.
                if (OrderPositionStateId == 3)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the position is locked for beginning local changes caused by a parent article.
        /// Typically those cases occur if the position belongs to a possible production article or subarticle thereof.
        /// </summary>
        public bool PositionLockedForBelongsToArticle { get; set; }

        public decimal SellingPriceWithTax
        {
            // Recomputed on every read from CalculateSellingPrice plus tax, so it always reflects
            // the current discount, betterments and tax flag.
            get { return CalculateSellingPriceWithTax(); }
        }

        /// <summary>
        /// Gets a value indicating whether this position is a sub-article of a production article.
        /// </summary>
        /// <returns>
        /// true if this position is a sub-article; otherwise, false.
        /// </returns>
        public bool IsSubArticle
        {
            // Read by IndentPositionCheckQuantityRule, which skips its checks for sub-articles.
            get { return isSubArticle; }
            // Only this assembly can mark a position as a sub-article; CopyContent for indent
            // positions copies it directly.
            internal set { isSubArticle = value; }
        }

        /// <summary>
        /// Gets or sets the root id.
        /// </summary>
        /// <returns>
        /// The root id.
        /// </returns>
        public long? RootId
        {
            get { return rootId; }
            set
            {
                // The id is stored before the production article check, because
                // BelongsToProductionArticle reads the new value.
                rootId = value;
                if (BelongsToProductionArticle)
                {
                    // Without betterments, direct dispatch is disabled on the position itself;
                    // otherwise only the last betterment is changed, which matches what
                    // OnChildChanged does after a removal.
                    if (IndentBetterments.Count == 0)
                    {
                        SetDirectDispatchAllowed(false);
                        return;
                    }

                    IndentBetterments[IndentBetterments.Count - 1].SetDirectDispatchAllowed(false);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this position belongs to a production article.
        /// </summary>
        public bool BelongsToProductionArticle
        {
            get
            {
                // Both conditions must hold: a root id has been set and
                // AutoAddWithUseProductSupplier is null. A position with a root id but a true or
                // false AutoAdd flag does not count as part of a production article.
                return rootId.HasValue && !AutoAddWithUseProductSupplier.HasValue;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to disable amount validation for only create delivery for more or less amounts
        /// Must be set False before removing from parent list !!!
        /// </summary>
        public bool DisableAmountValidationToMakeMoreOrLesDelivery
        {
            // Plain field read directly by IndentPositionCheckQuantityRule; while it is true the
            // rule returns before any quantity comparison.
            get { return disableAmountValidationToMakeMoreOrLesDelivery; }
            set { disableAmountValidationToMakeMoreOrLesDelivery = value; }
        }

        #endregion

        #region Calculated Properties

        /// <summary>
        /// Gets the id of the delivery position state - Delivery
        /// </summary>
        public int DeliveryPositionStateId
        {
            // All four state id properties are read-only views of the fields; only FetchObject,
            // MarkAsNew and the name getters write the fields.
            get { return deliveryPositionStateId; }
        }

        /// <summary>
        /// Gets the id of the indent position state - Order
        /// </summary>
        public int OrderPositionStateId
        {
            get { return orderPositionStateId; }
        }

        /// <summary>
        /// Gets the id of the indent position state -Delivered
        /// </summary>
        public int DeliveredPositionStateId
        {
            get { return deliveredPositionStateId; }
        }

        /// <summary>
        /// Gets the id of the indent position state -Calculation
        /// </summary>
        public int CalculatedPositionStateId
        {
            get { return calculatedPositionStateId; }
        }

        /// <summary>
        /// Gets or sets the indent position calculation correction quantity.
        /// </summary>
        public Quantity CalculationCorrectionQuantity
        {
            // ReadProperty returns the value without a CSLA read authorization check, unlike
            // GetProperty; both CopyContent overloads and FetchObject set this property.
            get { return ReadProperty(CalculationCorrectionQuantityProperty); }
            set { SetProperty(CalculationCorrectionQuantityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the indent position calculation correction buying price.
        /// </summary>
        public decimal CalculationCorrectionBuyingPrice
        {
            // Loaded in FetchObject with LoadProperty and written by AddInsertParameters through
            // ReadProperty, so both paths skip rules and authorization.
            get { return ReadProperty(CalculationCorrectionBuyingPriceProperty); }
            set { SetProperty(CalculationCorrectionBuyingPriceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the indent position calculation correction selling price.
        /// </summary>
        public decimal CalculationCorrectionSellingPrice
        {
            // Same handling as the correction buying price: loaded without rules and sent
            // unchanged to the insert command.
            get { return ReadProperty(CalculationCorrectionSellingPriceProperty); }
            set { SetProperty(CalculationCorrectionSellingPriceProperty, value); }
        }

        #endregion

        public override bool IsPositionLockedForChanges
        {
            // Returns the negation of PositionLockedForChanges, so it is true when the position
            // may be changed; ChangeColorSizeOfPosition continues only when this is true.
            get { return !PositionLockedForChanges; }
        }

        #region Overridden properties and methods

        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        /// <value>The quantity.</value>
        public override Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set
            {
                // The null check lets the first assignment through even when no quantity exists
                // yet; an equal value does nothing, so the price recalculation and betterment
                // updates below run only on real changes.
                if (Quantity == null || Quantity != value)
                {
                    SetProperty(QuantityProperty, value);
                    // Prices are recalculated from the relays with the new quantity right after it
                    // is stored, so price properties never lag behind the quantity.
                    CalculatePricesFromRelays(value);
                    foreach (var ib in IndentBetterments)
                    {
                        // Each betterment receives the position quantity after the recalculation
                        // above, so betterment prices follow the same quantity.
                        ib.SetQuantity(Quantity);
                    }
                }
            }
        }

        public IndentPositionFileSystem FileSystem
        {
            // Empty until LoadTreeNode runs; AddInsertParameters writes DBNull for the tree node
            // when it is still null.
            get { return GetProperty(FileSystemProperty); }
            internal set { SetProperty(FileSystemProperty, value); }
        }

        #endregion

        #region ITreeNodeOwner

        IDirectoryInfo ITreeNodeOwner.FileSystem
        {
            // The explicit interface member returns the same object typed as a directory, so
            // ITreeNodeOwner callers see the position's file system without a cast.
            get { return FileSystem; }
        }

        /// <summary>
        /// Gets or sets the id to set foreign key for <see cref="Beldelin.PromotionalOffice.ApplicationServices.ServiceBus.ApplicationServicesMessages.General.ApplicationServicesMessageRecipientInfo"/>   
        /// during creation of <see cref="Beldelin.PromotionalOffice.ApplicationServices.ServiceBus.ApplicationServicesMessages.IndentManager.GetIndentManagerPositionDataMessageResult"/> .
        /// </summary>
        public Guid IndentManagerPositionDataId { get; set; }

        #endregion

        /// <summary>
        /// Gets or sets the quantity correction.
        /// </summary>
        public Quantity QuantityCorrection { get; set; }

        public Quantity QuantityCorrected
        {
            // Adds the correction to the quantity through Quantity.SaveSum; QuantityCorrection is
            // a plain auto-property that no fetch or insert code here touches.
            get { return Quantity.SaveSum(Quantity, QuantityCorrection); }
        }

        /// <summary>
        /// Saves the expense quantity to be used
        /// </summary>
        public Quantity ExpenseQuantityUsed {
            // Plain field, not a managed property, so setting it does not run
            // IndentPositionCheckQuantityRule; that rule compares an expense's quantity against it
            // only when it is not null.
            get { return _expenseQuantityUsed; }
            set { _expenseQuantityUsed = value; }
        }

        /// <summary>
        /// Gets or sets the buying price from the customer to the promotional office itself.
        /// </summary>
        public override decimal BuyingPricePosition
        {
            get { return GetProperty(BuyingPricePositionProperty); }
            set
            {
                // Equal values are ignored, so margin recalculation runs only on real changes;
                // this setter also runs during FetchObject, inside BypassPropertyChecks.
                if (BuyingPricePosition != value)
                {
                    SetProperty(BuyingPricePositionProperty, value);

                    // calculate margin using product group ranges
                    if (UseMarginCalculation)
                    {
                        // The margin is looked up from the position total, not the unit price, and
                        // a result of 0 means no range matched, so margin and list price stay as
                        // they were.
                        decimal useThisMargin = MarginCalculationList.GetMarginForPositionBuyingPrice(BuyingPricePositionTotal);
                        if (useThisMargin != 0)
                        {
                            Margin = useThisMargin;
                            // After the margin changes, the list selling price is set to the
                            // position's selling price.
                            SellingPriceList = SellingPricePosition;
                        }
                    }
                }
            }
        }

        #region Overrided methods and rules

        #region Rules Administration

        /// <summary>
        /// Adds the custom rules.
        /// </summary>        
        protected override void AddCustomRules()
        {
            // The delivery date check is registered on the early date and also receives the latest
            // date, so both values are available when it runs.
            BusinessRules.AddRule(
                new CheckDeliveryDatesRule(EarlyDeliveryDateInternalProperty,
                                           LatestDeliveryDateInternalProperty));

            // Both dates interfere with each other
            BusinessRules.AddRule(new Dependency(EarlyDeliveryDateInternalProperty,
                                                 LatestDeliveryDateInternalProperty));
            // The two Dependency rules point at each other, so editing either date reruns the
            // rules of the other one as well.
            BusinessRules.AddRule(new Dependency(LatestDeliveryDateInternalProperty,
                                                 EarlyDeliveryDateInternalProperty));

            // Both quantity rules have priority 0, so they run before the selling price rule
            // registered with priority 1.
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(QuantityProperty) { Priority = 0 });

            BusinessRules.AddRule(new IndentPositionCheckQuantityRule(QuantityProperty) { Priority = 0 });

            // Rules on the betterment list run when the list property changes; OnChildChanged
            // raises that change by calling PropertyHasChanged after any collection change.
            BusinessRules.AddRule(new IndentPositionCheckCheckBettermentsRule(IndentBettermentsProperty));

            BusinessRules.AddRule(new CheckOrderAllowedRule(DirectDispatchProperty));

            // Makes a change of the minimum quantity rerun the rules on Quantity, so the minimum
            // check stays current.
            BusinessRules.AddRule(new Dependency(IndentMinimumQuantityProperty, QuantityProperty));
            
            // Changing the direct dispatch flag also reruns the rules attached to the stock
            // article property.
            BusinessRules.AddRule(new Dependency(DirectDispatchProperty, IsStockArticleProperty));

            BusinessRules.AddRule(new SellingPricePositionRule(SellingPricePositionProperty) { Priority = 1 });
            // Changing the print flag reruns the selling price rule.
            BusinessRules.AddRule(new Dependency(PrintPositionProperty, SellingPricePositionProperty));
        }

        #region Local business rules
        /// <summary>
        /// Looks for betterments that share the same article color size id, position slot id and
        /// details id. For slot ids at or above 9000000 it moves the duplicate to the next free
        /// slot; below that it reports a translated error.
        /// </summary>
        class IndentPositionCheckCheckBettermentsRule : BusinessRule
        {
            public IndentPositionCheckCheckBettermentsRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                IndentPosition indentPosition = context.Target as IndentPosition;
                if (indentPosition == null)
                {
                    return;
                }

                foreach (var single in indentPosition.IndentBetterments)
                {
                    // Counts how many betterments share this betterment's three ids; a count above
                    // 1 means at least one duplicate.
                    int wordCount = indentPosition.IndentBetterments.CountItems(single.LinkArticleColorSizeId, single.BettermentPositionId, single.BettermentDetailsId);

                    if (wordCount > 1)
                    {
                        if (single.BettermentPositionId >= 9000000)
                        {
                            // Tries slots 9000000 to 9000020 in order and takes the first one that
                            // differs from the current slot and is not already used by a
                            // betterment with the same article and details. For example,
                            // duplicates at 9000000 with 9000001 free: one of them moves to
                            // 9000001.
                            for (int i = 9000000; i <= 9000020; i++)
                            {
                                if (single.BettermentPositionId != i && !indentPosition.IndentBetterments.Contains(single.LinkArticleColorSizeId, i, single.BettermentDetailsId))
                                {
                                    single.BettermentPositionId = i;
                                    break;
                                }
                            }

                            // Reaching 9000020 throws, so the last slot in the loop is never kept;
                            // both this rule and AddNewIndentBetterment use the same limit.
                            if (single.BettermentPositionId >= 9000020)
                            {
                                throw new InvalidOperationException("CantHandleSoMuchBetterments");
                            }
                        }
                        else
                        {
                            var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                            var message = translator.GetLanguageString("OneOrMoreBettermentDoubles");
                            // Duplicates below 9000000 are never moved; the translated message
                            // becomes a rule error on the betterment list property, which makes
                            // the position invalid.
                            context.AddErrorResult(PrimaryProperty, message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the quantity with the minimum quantity for normal articles and with the used
        /// expense quantity for expenses, adding translated errors on Quantity.
        /// </summary>
        private class IndentPositionCheckQuantityRule : BusinessRule
        {
            public IndentPositionCheckQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                IndentPosition indentPosition = context.Target as IndentPosition;
                if (indentPosition == null)
                {
                    return;
                }

                // While the flag is set, no quantity check runs at all, so a quantity below the
                // minimum is accepted.
                if (indentPosition.disableAmountValidationToMakeMoreOrLesDelivery)
                {
                    return;
                }

                // Returns before any comparison for sub-articles.
                if (indentPosition.IsSubArticle)
                {
                    // production article quantity check is done on parent article rule context
                    return;
                }

                if (!indentPosition.IsExpense)
                {
                    // A missing minimum adds an error but does not return, so the comparison below
                    // still runs.
                    if (indentPosition.IndentMinimumQuantity == null)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var message = translator.GetLanguageString("IndentMinimumQuantityNotSet");
                        context.AddErrorResult(PrimaryProperty, message);
                    }

                    // For example, a minimum of 100 and a quantity of 80 adds the error; a
                    // quantity of 100 passes.
                    if (indentPosition.Quantity < indentPosition.IndentMinimumQuantity)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var message = translator.GetLanguageString("QuantityLessThanOrderedAndDeliveredAmount");
                        context.AddErrorResult(PrimaryProperty, message);
                        return;
                    }
                }
                else
                {
                    // For expenses, the quantity may not drop below the quantity already used;
                    // with 40 used, a quantity of 30 fails, and when nothing used is recorded
                    // (null) the check is skipped.
                    if (indentPosition.ExpenseQuantityUsed != null && indentPosition.Quantity < indentPosition.ExpenseQuantityUsed)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var message = translator.GetLanguageString("ExpenseQuantityLessThanUsed");
                        context.AddErrorResult(PrimaryProperty, message);
                        return;
                    }
                }
            }
        }

        #endregion

        #endregion // Rules Administration
        #endregion // Overrided methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IndentPosition"/> class.
        /// </summary>
        protected IndentPosition()
        {
            // Marks the instance as a child right away, so it is always saved through its parent's
            // Insert call.
            MarkAsChild();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IndentPosition"/> class.
        /// </summary>
        /// <param name="dr">The dr.</param>
        private IndentPosition(SafeDataReader dr)
        {
            // Loads the position from the current reader row; FetchObject, the override that Fetch
            // reaches in the base, also calls FetchNewObject.
            MarkAsChild();
            Fetch(dr);
            // The betterment list is replaced with a new empty one after Fetch, so betterments are
            // never filled from this reader; they must be added separately.
            LoadProperty(IndentBettermentsProperty, IndentBettermentList.CreateNew());
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Gets the indent position.
        /// </summary>
        /// <param name="linkArticleColorSizeId">The link article colorsize id.</param>
        /// <param name="agentLanguageId">The agent language id.</param>
        /// <param name="contactPersonLanguageId">The contact person language id.</param>
        /// <param name="indentId">The parent id.</param>
        /// <param name="storageLocationId">The storage location id.</param>
        /// <returns>type of <see cref="IndentPosition"/> </returns>
        internal static IndentPosition GetIndentPosition(
            long linkArticleColorSizeId,
            Language agentLanguageId,
            Language contactPersonLanguageId,
            long indentId,
            int storageLocationId)
        {
            // Builds a new position from an article row, not from a stored position: the criteria
            // route to DataPortal_Fetch, which reads the article and rejects betterment rows.
            var indentPosition = DataPortal.Fetch<IndentPosition>(
                new PositionRowCriteria(
                linkArticleColorSizeId,
                agentLanguageId,
                contactPersonLanguageId,
                indentId,
                storageLocationId));
            // Marked new again after the fetch so the parent's save inserts the position.
            indentPosition.MarkNew();
            indentPosition.EarlyDeliveryDateInternal = new PODate(DateTime.Today);
            // Both delivery dates start as today; the latest date goes through
            // SetLatestDeliveryDateInternal, not a plain assignment.
            indentPosition.SetLatestDeliveryDateInternal(new PODate(DateTime.Today));

            return indentPosition;
        }

        /// <summary>
        /// Gets the indent position.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <returns>type of <see cref="IndentPosition"/> </returns>
        internal static IndentPosition GetIndentPosition(SafeDataReader dr)
        {
            // Wraps the constructor that reads the current row; the caller owns the reader and its
            // position.
            return new IndentPosition(dr);
        }
        /// <summary>
        /// Creates a new indent position object.
        /// </summary>
        /// <returns>type of <see cref="IndentPosition"/> </returns>
        public static IndentPosition NewIndentPosition()
        {
            // Goes through the data portal, which runs DataPortal_Create and gives a quantity of 1
            // and an empty betterment list.
            return DataPortal.Create<IndentPosition>();
        }

        #endregion

        #region POPositionBase

        /// <summary>
        /// Adds the new indent betterment.
        /// </summary>
        /// <param name="linkArticleColorSizeId">The link article color size id.</param>
        /// <param name="agentLanguageId">The agent language id.</param>
        /// <param name="contactPersonLanguageId">The contact person language id.</param>
        /// <param name="bettermentPositionId">The betterment position id.</param>
        /// <param name="bettermentDetailId">The betterment details id.</param>
        /// <param name="storageLocationId">The storage location id.</param>
        /// <param name="ratio">If from <see cref="IndentBetterment"/> serves as the ratio used in the added new object.</param>
        /// <returns>type of <see cref="IndentBetterment"/> </returns>
        /// <exception cref="BettermentNotAddableException">ArticleIsAlreadyDelivered</exception>
        /// <exception cref="BettermentNotAddableException">ArticleIsOrderedWithDirectDispatch</exception>
        /// <exception cref="BettermentNotAddableException">LastBettermentIsOrderedWithDirectDispatch</exception>
        /// <exception cref="InvalidOperationException">
        /// BettermentAlreadyIn
        /// or
        /// CantHandleSoMuchBetterments
        /// </exception>
        internal IndentBetterment AddNewIndentBetterment(
            long linkArticleColorSizeId,
            Language agentLanguageId,
            Language contactPersonLanguageId,
            long bettermentPositionId,
            long bettermentDetailId,
            int storageLocationId,
            UnitRatio ratio = null)
        {
            #region Sanity Checks

            // Expenses and production articles can never get betterments; both raise
            // InvalidOperationException before any other check.
            if (IsExpense)
            {
                throw new InvalidOperationException("AddBettermentToExpenseNotPossible");
            }

            if (IsProductionArticle)
            {
                throw new InvalidOperationException("AddBettermentToProductionArticleNotPossible");
            }

            // Any delivered amount blocks new betterments, even a partial delivery.
            if (DeliveredAmount.Amount != 0)
            {
                throw new BettermentNotAddableException("ArticleIsAlreadyDelivered");
            }

            var hasBetterments = IndentBetterments.Count > 0;

            // When the position has no betterments yet, it must still be in order state 3 or not
            // be dispatched directly; otherwise the position itself has been ordered with direct
            // dispatch.
            if (!hasBetterments && orderPositionStateId != 3 && DirectDispatch)
            {
                throw new BettermentNotAddableException("ArticleIsOrderedWithDirectDispatch");
            }

            if (hasBetterments)
            {
                // Only the last betterment is checked: if it has left order state 3 and uses
                // direct dispatch, no betterment can be added after it.
                var onlyBetterment = IndentBetterments[IndentBetterments.Count - 1];
                if (onlyBetterment.OrderStateId != 3 && onlyBetterment.DirectDispatch)
                {
                    throw new BettermentNotAddableException("LastBettermentIsOrderedWithDirectDispatch");
                }
            }

            // An exact duplicate of article, slot and details is handled only for slot ids of
            // 9000000 and above; lower ids throw immediately.
            if (IndentBetterments.Contains(linkArticleColorSizeId, bettermentPositionId, bettermentDetailId))
            {
                if (bettermentPositionId >= 9000000)
                {
                    // check for each (max 20) "multiple Personalizations" 9000000...9000020,
                    // if same betterment already exits under different pos.
                    // then can add to "multiple Personalizations", else try next...
                    foreach (var wb in IndentBetterments)
                    {
                        // Adds one to the slot id for each existing betterment of the same article
                        // and details. For example, two such betterments at 9000000 and 9000001
                        // turn a request for 9000000 into 9000002.
                        if (wb.LinkArticleColorSizeId == linkArticleColorSizeId &&
                            wb.BettermentDetailsId == bettermentDetailId)
                        {
                            ++bettermentPositionId;
                        }
                    }
                    // As in IndentPositionCheckCheckBettermentsRule, reaching 9000020 throws, so
                    // at most 20 slots starting from 9000000 can be used.
                    if (bettermentPositionId >= 9000020)
                    {
                        throw new InvalidOperationException("CantHandleSoMuchBetterments");
                    }
                }
                else
                {
                    throw new InvalidOperationException("BettermentAlreadyIn");
                }
            }
            #endregion

            // Direct dispatch is allowed on the position before the new betterment is created;
            // later steps may move the direct dispatch flag to the betterment before it.
            DirectDispatchAllowed = true;

            // The betterment is built for this position's indent (OwnerId); values taken from the
            // position are copied onto it below.
            var ib = IndentBetterment.GetObject(
                linkArticleColorSizeId,
                agentLanguageId,
                contactPersonLanguageId,
                OwnerId,
                storageLocationId);

            // A betterment priced per piece can only be added to a position whose buying base unit
            // is also a piece; the unit type strings are compared exactly.
            if (ib.BuyingPriceBaseQuantity.Unit.UnitType == "piece" &&
                BuyingPriceBaseQuantity.Unit.UnitType != "piece")
            {
                throw new InvalidOperationException("PiceBettermentsNotAllowedToAddToNonPiceArticles");
            }

            ib.LatestDeliveryDateFromPosition = LatestDeliveryDateInternal;
            ib.InsertDateForPriceCalculation = InsertDateForPriceCalculation;
            ib.CustomerId = CustomerId;
            ib.PriceGroupSignIdList = PriceGroupSignIdList;
            // Without a ratio, a default is built from an amount of 1 in the betterment's selling
            // price base unit and an amount of 1 in the unit of the position's quantity.
            ib.RatioToPosition = ratio ?? new UnitRatio(ib.SellingPriceBaseQuantity.CreateNewWithAmount(1), Quantity.CreateNewWithAmount(1));
            // The quantity is set after the ratio, so the betterment computes its own quantity
            // with the ratio already in place.
            ib.SetQuantity(Quantity);
            ib.BettermentDetailsId = bettermentDetailId;
            ib.BettermentPositionId = bettermentPositionId;
            ib.ParentPositionId = PrimaryId;
            ib.SaleTaxIsActiv = SaleTaxIsActiv;
            // Appended at the end of the sort order so the new betterment is listed after existing
            // ones.
            ib.SortNumber = IndentBetterments.GetNextSortNumber();

            if (BelongsToProductionArticle)
            {
                // Betterments of a production article position never allow direct dispatch, which
                // matches the RootId setter and OnChildChanged.
                ib.DirectDispatchAllowed = false;
            }

            // Adding to the list raises a collection change, so OnChildChanged runs before the
            // direct dispatch flags below are adjusted.
            IndentBetterments.Add(ib);

            // #608 Set DirectDispatchAllowed for _all_ but first indentbetterment
            if (IndentBetterments.Count > 1)
            {
                // The betterment that was last before this add takes over the role of the previous
                // link: it may dispatch directly, and when it has the same supplier as the new one
                // it is set to dispatch directly.
                var secondOriginalLastBetterment = IndentBetterments[IndentBetterments.Count - 2];
                secondOriginalLastBetterment.DirectDispatchAllowed = true;
                // The new betterment inherits the print-only-price choice from the betterment
                // before it, so the printout stays consistent.
                ib.PrintPositionOnlyPrice = secondOriginalLastBetterment.PrintPositionOnlyPrice;

                if (secondOriginalLastBetterment.SupplierId == ib.SupplierId)
                {
                    secondOriginalLastBetterment.DirectDispatch = true;
                }
            }
            else
            {
                // With only one betterment, the position itself is the previous link, so it
                // dispatches directly when its supplier matches the betterment's.
                if (SupplierId == ib.SupplierId)
                {
                    DirectDispatch = true;
                }
            }

            // Marks the position as having betterments; AddInsertParameters also derives this flag
            // from the list count when saving.
            HaveBetterment = true;

            return ib;
        }

        /// <summary>
        /// Resets the position states and marks the position as new.
        /// </summary>
        internal void MarkAsNew()
        {
            // Resets all four state fields to the same start values the field initializers use, so
            // the position behaves like a fresh one for locking and betterment checks.
            orderPositionStateId = 3;
            deliveryPositionStateId = 6;
            deliveredPositionStateId = 9;
            calculatedPositionStateId = 12;

            MarkNew();
            // Rules are checked again after the reset so the broken rule state matches the new
            // object state.
            BusinessRules.CheckRules();
        }

        internal IndentPosition GetIndentPositionByPosition(long id)
        {
            // Searches this position first and then the sub-article list, which is created empty
            // when it has not been loaded.
            if (IndentPositionId == id)
            {
                return this;
            }
            return IndentSubArticles.GetIndentPosition(id);
        }

        /// <summary>
        /// Inserts the specified cn.
        /// </summary>
        /// <param name="cn">The cn.</param>
        /// <param name="indent">The indent.</param>
        /// <param name="parent">The parent.</param>
        internal void Insert(SqlConnection cn, Indent indent, IndentPosition parent)
        {
            // OwnerId must be set before the insert because AddInsertParameters and the children
            // use the indent this position is being saved into.
            OwnerId = indent.IndentId;
            ExecuteInsert(cn, indent, parent);
            // Marked old only after the insert has set the new PrimaryId and before the children
            // run, so betterments and sub-articles see a saved parent with its final id.
            MarkOld();
            // Children are saved after the parent row exists, because they are stored with a
            // reference to this position.
            UpdateChildren(cn, indent);
        }

        /// <summary>
        /// Sets the discount.
        /// </summary>
        /// <param name="indentDiscountList">The indent discount list.</param>
        public void SetDiscount(IndentDiscountList indentDiscountList)
        {
            // Resets the discount first, so a position that is not a discount article, or that
            // matches no discount, ends with zero.
            SellingPriceDiscountValue = 0;
            if (!DiscountArticle)
            {
                return;
            }
            foreach (var indentDiscount in indentDiscountList)
            {
                decimal discountValue = 0;
                // An article group id of 0 applies the discount to every position; otherwise it
                // applies only when one of this position's linked article groups has the same id.
                if (indentDiscount.ArticleGroupId == 0)
                {
                    discountValue = GetDiscountValue(indentDiscount);
                }
                else
                {
                    foreach (var lAg in LinkIndentArticleGroups)
                    {
                        if (indentDiscount.ArticleGroupId == lAg.ArticleGroupId)
                        {
                            discountValue = GetDiscountValue(indentDiscount);
                        }
                    }
                }
                // Keeps the largest value over all matching discounts instead of adding them up:
                // discounts worth 5 and 8 give 8.
                if (discountValue > SellingPriceDiscountValue)
                {
                    SellingPriceDiscountValue = discountValue;
                }
            }
        }

        /// <summary>
        /// Adds the new indent betterment.
        /// </summary>
        /// <param name="linkArticleColorSizeId">The link article color size id.</param>
        /// <param name="agentLanguageId">The agent language id.</param>
        /// <param name="contactPersonLanguageId">The contact person language id.</param>
        /// <param name="bettermentPositionId">The betterment position id.</param>
        /// <param name="bettermentDetailId">The betterment details id.</param>
        /// <param name="storageLocationId">The storage location id.</param>
        /// <param name="setupCostDescription">The setup cost description.</param>
        /// <param name="setupCostEK">The setup cost ek.</param>
        /// <param name="setupCostVK">The setup cost vk.</param>
        /// <param name="ratio">If from <see cref="IndentBetterment" /> serves as the ratio used in the added new object.</param>
        public IndentBetterment AddNewIndentBetterment(
            long linkArticleColorSizeId,
            Language agentLanguageId,
            Language contactPersonLanguageId,
            long bettermentPositionId,
            long bettermentDetailId,
            int storageLocationId,
            string setupCostDescription,
            decimal setupCostEK,
            decimal setupCostVK,
            UnitRatio ratio = null)
        {
            // Runs all checks and slot handling of the internal overload first; the setup cost
            // values are set only after the betterment has been added to the list.
            var ib = AddNewIndentBetterment(
                linkArticleColorSizeId,
                agentLanguageId,
                contactPersonLanguageId,
                bettermentPositionId,
                bettermentDetailId,
                storageLocationId,
                ratio);
            ib.SetupCostDescription = setupCostDescription;
            ib.SetupCostEK = setupCostEK;
            ib.SetupCostVK = setupCostVK;
            return ib;
        }

        /// <summary>
        /// Inserts the new indent betterment.
        /// </summary>
        /// <param name="lacsId">The lacs id.</param>
        /// <returns>interface of <see cref="IXmlBetterment" /> cast to a <see cref="IndentBetterment" /> </returns>
        public IXmlBetterment AddNewBetterment(long lacsId)
        {
            // Uses the default entry of the customer's betterment details list and the text
            // languages of this position.
            var bdsl = BettermentDetailsSelectionList.GetList(CustomerId);
            var defaultBdsItem = bdsl.GetDefaultItem();
            BettermentDetails defaultBd = BettermentDetails.GetByPrimaryId(defaultBdsItem.BettermentDetailsId);
            // Starts at slot 9000000 with storage location 0; if that slot is taken, the internal
            // overload moves the request to a higher slot.
            return AddNewIndentBetterment(lacsId,
                OwnTextLanguage,
                CustomerTextLanguage,
                9000000, //default id
                defaultBd.BettermentDetailsId,
                0,
                null);
        }

        /// <summary>
        /// Copies all content from one object to another
        /// </summary>
        /// <param name="source">source object</param>
        /// <param name="target">target object</param>
        public void CopyContent(TenderPosition source, IndentPosition target)
        {
            // The base copy runs first; then, inside the target's BypassPropertyChecks, fields
            // specific to indent positions are set without running rules.
            base.CopyContent(source, target);
            using (target.BypassPropertyChecks)
            {
                // The delivered amount, correction quantity and used expense quantity start at
                // zero in the unit of the tender quantity.
                target.DeliveredAmount = source.Quantity.CreateZero();
                target.CalculationCorrectionQuantity = source.Quantity.CreateZero();
                target.ExpenseQuantityUsed = source.Quantity.CreateZero();
                target.AutoAddWithUseProductSupplier = source.AutoAddWithUseProductSupplier;
                // The copied value is dropped when the target does not allow synchronization,
                // because of the SyncArticleText setter.
                target.SyncArticleText = source.SyncArticleText;
            }
        }

        /// <summary>
        /// Copies all content from one object to another
        /// </summary>
        /// <param name="source">source object</param>
        /// <param name="target">target object</param>
        public void CopyContent(IndentPosition source, IndentPosition target)
        {
            // Unlike the tender copy, the correction quantity is copied as is, while the delivered
            // amount still starts at zero.
            base.CopyContent(source, target);
            target.HandleLacs = source.HandleLacs;
            // The sub-article flag is copied straight into the field, so no rules or change
            // notifications run.
            target.isSubArticle = source.isSubArticle;
            using (BypassPropertyChecks)
            {
                target.CalculationCorrectionQuantity = source.CalculationCorrectionQuantity;
                target.DeliveredAmount = source.Quantity.CreateZero();
                target.AutoAddWithUseProductSupplier = source.AutoAddWithUseProductSupplier;
                target.SyncArticleText = source.SyncArticleText;
            }
        }

        /// <summary>
        /// Runs when the latest delivery date changes: the position's own prices are recalculated
        /// first, then each betterment gets the new date and recalculates with its own quantity.
        /// </summary>
        protected override void SetLatestDeliveryDateToBetterments()
        {
            // ReSharper disable once PossibleNullReferenceException
            CalculatePricesFromRelays(Quantity);

            foreach (var ib in IndentBetterments)
            {
                ib.LatestDeliveryDateFromPosition = LatestDeliveryDateInternal;
                ib.CalculatePricesFromRelays(ib.Quantity);
            }
        }
        #endregion

        #region Dipose
        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed resources are released, and only when called from Dispose.
            if (disposing)
            {
                // dispose managed resources
                if (IndentBetterments != null)
                {
                    IndentBetterments.Dispose();
                }
                // Reading IndentSubArticles creates an empty list when none was loaded, so the
                // list disposed here may be one that was just created.
                if (IndentSubArticles != null)
                {
                    IndentSubArticles.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Calculation

        /// <summary>
        /// Calculates the buying price euro.
        /// </summary>
        /// <returns>decimal of <see cref="IndentPosition"/> </returns>
        protected override decimal CalculateBuyingPriceEuro()
        {
            // Adds each betterment's euro buying price to the position's euro total, so the result
            // covers the position and all its betterments.
            decimal result = BuyingPricePositionTotalEuro;
            foreach (var ib in IndentBetterments)
            {
                result += ib.BuyingPriceEuro;
            }
            return result;
        }

        /// <summary>
        /// Calculates the selling price.
        /// </summary>
        /// <returns>decimal of <see cref="IndentPosition"/> </returns>
        protected override decimal CalculateSellingPrice()
        {
            decimal result = SellingPricePositionTotal;
            // When SellingPriceDiscountType is true the value is a percentage, otherwise an
            // amount. For example, a total of 200 with 10 as a percentage gives 180, and with 10
            // as an amount gives 190.
            if (SellingPriceDiscountType)
            {
                result = result - ((result * SellingPriceDiscountValue) / 100);
            }
            else
            {
                result = result - SellingPriceDiscountValue;
            }
            // Betterment prices are added after the discount, so the discount never reduces them.
            foreach (var ib in IndentBetterments)
            {
                result += ib.SellingPrice;
            }
            return result;
        }

        protected decimal CalculateSellingPriceWithTax()
        {
            decimal result = CalculateSellingPrice();
            if (SaleTaxIsActiv)
            {
                // Tax is applied to the discounted total including betterments: 180 with
                // SalePercent 19 gives 214.2. Without active sale tax the net value is returned.
                result = result + ((result * SalePercent) / 100);
            }
            return result;
        }

        /// <summary>
        /// Calculates the buying price.
        /// </summary>
        /// <returns>type of <see cref="decimal"/> </returns>
        protected override decimal CalculateBuyingPrice()
        {
            // Adds every betterment's buying price to the position total; unlike the selling
            // price, no discount is applied.
            decimal result = BuyingPricePositionTotal;

            foreach (var ib in IndentBetterments)
            {
                result += ib.BuyingPrice;
            }
            return result;
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Data the portal create.
        /// </summary>
        protected override void DataPortal_Create()
        {
            // A new position starts with a quantity of 1, loaded directly so no price
            // recalculation or rule runs yet.
            LoadProperty(QuantityProperty, new Quantity(1));
            CreateUniqueId();
            LoadProperty(IndentBettermentsProperty, IndentBettermentList.CreateNew());
            MarkAsChild();
            // The base create runs after the betterment list exists, and MarkNew is repeated
            // afterwards so the object ends as a new child.
            base.DataPortal_Create();
            MarkNew();
        }

        /// <summary>
        /// Fetches a new indent position object
        /// </summary>
        /// <param name="critera">The critera.</param>
        protected void DataPortal_Fetch(PositionRowCriteria critera)
        {
            using (var cn = Database.GetConnectionManager())
            {
                using (var cm = cn.CreateCommand())
                {
                    // Reads one article row for the given article color size id and indent, with
                    // both language ids passed as VarChar(15) parameters.
                    SQLIndentPosition.GetByLinkArticleColorSizeIdId.PrepareSqlCommand(cm);
                    cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                        CSLA_Indent_SelectArticleForPositionParameter.LinkArticleColorSizeId)
                        , critera.LinkArticleColorSizeId);
                    cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                        CSLA_Indent_SelectArticleForPositionParameter.IndentId)
                        , critera.ParentId);
                    cm.Parameters.Add("@AgentLanguageId", SqlType.VarChar, 15).
                        Value = critera.AgentLanguageId;
                    cm.Parameters.Add("@ContactPersonLanguageId", SqlType.VarChar, 15).
                        Value = critera.ContactPersonLanguageId;
                    cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                        CSLA_Indent_SelectArticleForPositionParameter.StorageLocationId)
                        , critera.StorageLocationId);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        // Only the first row is read; the row describes the article, so
                        // FetchNewObject is used instead of FetchObject.
                        dr.Read();

                        bool isBetterment = dr.GetBoolean("IsBetterment");
                        // handle the case of if the article is one of old betterments
                        if (isBetterment)
                        {
                            // Rows flagged as betterments cannot become positions; the exception
                            // stops creation before anything is loaded.
                            throw new InvalidOperationException("BettermentsCantBeUsedAsArticle");
                        }
                        FetchNewObject(dr);
                    }
                    // The amounts and the minimum start at zero in the purchase order base unit,
                    // which FetchNewObject has just loaded; they must come after it.
                    DeliveredAmount = PurchaseOrderBaseQuantity.CreateZero();
                    BelongsToQuantityNumerator = PurchaseOrderBaseQuantity.CreateZero();
                    IndentMinimumQuantity = PurchaseOrderBaseQuantity.CreateZero();
                    // Gets a unique id and is marked new, so the later Insert treats it as a new
                    // row.
                    CreateUniqueId();
                    MarkNew();
                }

                // get settings for this new position
                try
                {
                    // The setting value is applied through the SyncArticleText setter, so it is
                    // ignored when synchronization is not allowed.
                    var posettings = POSettings.GetSettingObject(false);
                    SyncArticleText = posettings.GetSettingBool("AutomaticSettings", "UseSyncArticleText");
                }
                catch (SettingsNotFoundException)
                {
                    //default is set bv declaration
                }
            }
                
            // The betterment list is created after the connection is closed, so a new position
            // never starts with betterments.
            LoadProperty(IndentBettermentsProperty, IndentBettermentList.CreateNew());
        }

        /// <summary>
        /// Fetches the object.
        /// </summary>
        /// <param name="dr">The dr.</param>
        protected override void FetchObject(SafeDataReader dr)
        {
            #region SafeDataReaderGetMethods
            // Position-level columns are read inside BypassPropertyChecks, so the setters store
            // values without running rules; fields such as the state ids are written directly.
            using (BypassPropertyChecks)
            {
                BuyingPriceList = dr.GetDecimal(IndentPositionColumns.BuyingPriceList.ToString());
                BuyingPricePosition = dr.GetDecimal(IndentPositionColumns.BuyingPricePosition.ToString());
                LoadProperty(PrintPositionProperty, dr.GetBoolean(IndentPositionColumns.PrintPosition.ToString()));
                Relay = dr.GetString(IndentPositionColumns.Relay.ToString());
                RelayComplete = dr.GetBoolean(IndentPositionColumns.RelayComplete.ToString());
                SellingPriceDiscountType = dr.GetBoolean(IndentPositionColumns.DiscountType.ToString());
                SellingPriceDiscountValue = dr.GetDecimal(IndentPositionColumns.DiscountValue.ToString());
                SellingPriceList = dr.GetDecimal(IndentPositionColumns.SellingPriceList.ToString());
                SellingPricePosition = dr.GetDecimal(IndentPositionColumns.SellingPricePosition.ToString());
                calculatedPositionStateId = dr.GetInt32(IndentPositionColumns.CalculatedPositionStateId.ToString());
                // Quantities are built by QuantitySqlConverter from the named columns, so amount
                // and unit come from the same row.
                DeliveredAmount = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "DeliveredQuantity");
                deliveredPositionStateId = dr.GetInt32(IndentPositionColumns.DeliveredPositionStateId.ToString());
                deliveryPositionStateId = dr.GetInt32(IndentPositionColumns.DeliveryPositionStateId.ToString());
                DirectDispatch = dr.GetBoolean(IndentPositionColumns.DirectDispatch.ToString());
                EarlyDeliveryDateInternal = dr.GetPODate(IndentPositionColumns.EarlyDeliveryDate.ToString());
                HandleLacs = dr.GetInt64(IndentPositionColumns.HandleLacs.ToString());
                // The latest date goes through SetLatestDeliveryDateInternal, like in the factory,
                // not a plain assignment.
                SetLatestDeliveryDateInternal(dr.GetPODate(IndentPositionColumns.LatestDeliveryDate.ToString()));
                orderPositionStateId = dr.GetInt32(IndentPositionColumns.OrderPositionStateId.ToString());
                OrderedAmount = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "OrderedQuantity");
                PrintPositionOnlyPrice = dr.GetBoolean(IndentPositionColumns.PrintPositionOnlyPrice.ToString());
                CustomerToAppoint = dr.GetBoolean(IndentPositionColumns.CustomerToAppoint.ToString());
                ToHoldOutForCustomer = dr.GetBoolean(IndentPositionColumns.ToHoldOutForCustomer.ToString());
                IsTemp = dr.GetBoolean(IndentPositionColumns.IsTemp.ToString());
                RelayEK = dr.GetString(IndentPositionColumns.RelayEK.ToString());
                BelongsToPosition = dr.GetInt64(IndentPositionColumns.BelongsToPosition.ToString());
                LoadProperty(PrintPriceSummaryProperty, dr.GetBoolean(IndentPositionColumns.PrintBettermentPriceSummary.ToString()));
                // The tree node id is only kept in a field here; FileSystem stays empty until
                // LoadTreeNode is called.
                fileSystemId = dr.GetGuid(IndentPositionColumns.TreeNodeId.ToString());
                // The quantity type is parsed from its name with Enum.Parse, so a name that
                // matches no QuantityTypeEnum member throws an ArgumentException.
                BelongsToQuantityType = (QuantityTypeEnum)Enum.Parse(typeof(QuantityTypeEnum), dr.GetString("BelongsToQuantityTypeName"));
                LoadProperty(CalculationCorrectionBuyingPriceProperty, dr.GetDecimal("CalculationCorrectionBuyingPrice"));
                LoadProperty(CalculationCorrectionSellingPriceProperty, dr.GetDecimal("CalculationCorrectionSellingPrice"));
                LoadProperty(IndentStateOverviewCustomerDefinedField1Property, dr.GetString("IndentStateOverviewCustomerDefinedField1"));
                LoadProperty(IndentStateOverviewCustomerDefinedField2Property, dr.GetString("IndentStateOverviewCustomerDefinedField2"));
                LoadProperty(IndentStateOverviewCustomerDefinedField3Property, dr.GetString("IndentStateOverviewCustomerDefinedField3"));
                LoadProperty(IndentStateOverviewCustomerDefinedField4Property, dr.GetString("IndentStateOverviewCustomerDefinedField4"));
                LoadProperty(IndentStateOverviewCustomerDefinedField5Property, dr.GetString("IndentStateOverviewCustomerDefinedField5"));
                LoadProperty(IndentStateOverviewCustomerDefinedField6Property, dr.GetString("IndentStateOverviewCustomerDefinedField6"));
                LoadProperty(IndentStateOverviewCustomerDefinedField7Property, dr.GetString("IndentStateOverviewCustomerDefinedField7"));
                LoadProperty(IndentStateOverviewCustomerDefinedField8Property, dr.GetString("IndentStateOverviewCustomerDefinedField8"));
                LoadProperty(IndentStateOverviewCustomerDefinedField9Property, dr.GetString("IndentStateOverviewCustomerDefinedField9"));
                LoadProperty(IndentStateOverviewCustomerDefinedField10Property, dr.GetString("IndentStateOverviewCustomerDefinedField10"));
                LoadProperty(IndentStateOverviewCustomerDefinedField11Property, dr.GetString("IndentStateOverviewCustomerDefinedField11"));
                LoadProperty(IndentStateOverviewCustomerDefinedField12Property, dr.GetString("IndentStateOverviewCustomerDefinedField12"));
                LoadProperty(IndentStateOverviewCustomerDefinedField13Property, dr.GetString("IndentStateOverviewCustomerDefinedField13"));
                LoadProperty(IndentStateOverviewCustomerDefinedField14Property, dr.GetString("IndentStateOverviewCustomerDefinedField14"));
                LoadProperty(IndentStateOverviewCustomerDefinedField15Property, dr.GetString("IndentStateOverviewCustomerDefinedField15"));
                LoadProperty(IndentStateOverviewCustomerDefinedField16Property, dr.GetString("IndentStateOverviewCustomerDefinedField16"));
                LoadProperty(IndentStateOverviewCustomerDefinedField17Property, dr.GetString("IndentStateOverviewCustomerDefinedField17"));
                LoadProperty(IndentStateOverviewCustomerDefinedField18Property, dr.GetString("IndentStateOverviewCustomerDefinedField18"));
                LoadProperty(IndentStateOverviewCustomerDefinedField19Property, dr.GetString("IndentStateOverviewCustomerDefinedField19"));
                LoadProperty(IndentStateOverviewCustomerDefinedField20Property, dr.GetString("IndentStateOverviewCustomerDefinedField20"));
                LoadProperty(IndentStateOverviewCustomerDefinedField21Property, dr.GetString("IndentStateOverviewCustomerDefinedField21"));
                LoadProperty(IndentStateOverviewCustomerDefinedField22Property, dr.GetString("IndentStateOverviewCustomerDefinedField22"));
                LoadProperty(IndentStateOverviewCustomerDefinedField23Property, dr.GetString("IndentStateOverviewCustomerDefinedField23"));
                LoadProperty(IndentStateOverviewCustomerDefinedField24Property, dr.GetString("IndentStateOverviewCustomerDefinedField24"));
                LoadProperty(IndentStateOverviewCustomerDefinedField25Property, dr.GetString("IndentStateOverviewCustomerDefinedField25"));
                ExpenseQuantityUsed = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "ExpenseQuantityUsed");
                CalculationCorrectionQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "CalculationCorrectionQuantity");
                BelongsToQuantityNumerator = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BelongsToQuantityNumerator");
                BelongsToQuantityDenominator = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BelongsToQuantityDenominator");
                BelongsToResultRoundDigits = dr.GetInt32("BelongsToResultRoundDigits");
                AutoAddWithUseProductSupplier = (bool?)dr.GetValue("AutoAddWithUseProductSupplier");
                // The value goes through the SyncArticleText setter, so it is not applied when
                // synchronization is not allowed.
                SyncArticleText = dr.GetBoolean("SyncArticleText");
            }
            #endregion
            // Article columns, the quantity and the primary id are read last by FetchNewObject,
            // which also creates the lists.
            FetchNewObject(dr);
        }

        /// <summary>
        /// Gets the discount value.
        /// </summary>
        /// <param name="indentDiscount">The indent discount.</param>
        /// <returns>decimal of <see cref="IndentDiscount"/> </returns>
        private decimal GetDiscountValue(IndentDiscount indentDiscount)
        {
            decimal discountValue = 0;
            // The quantity is counted in selling base units, the same way AmountOfUnits counts
            // them, but without truncating.
            decimal currentAmount = Quantity / SellingPriceBaseQuantity;
            // A bound of 0 means no limit on that side. For example, with a quantity of 500, a
            // base of 100, a minimum of 3 and a maximum of 0, the amount of 5 passes both checks.
            if (currentAmount >= indentDiscount.OrderAmountOfUnitsMin ||
                indentDiscount.OrderAmountOfUnitsMin == 0)
            {
                if (currentAmount <= indentDiscount.OrderAmountOfUnitsMax ||
                    indentDiscount.OrderAmountOfUnitsMax == 0)
                {
                    // Order value bounds are checked against the position total before discount,
                    // with 0 again meaning no limit; all four checks must pass for the value to be
                    // returned.
                    if (SellingPricePositionTotal >= indentDiscount.OrderValueMin ||
                        indentDiscount.OrderValueMin == 0)
                    {
                        if (SellingPricePositionTotal <= indentDiscount.OrderValueMax ||
                            indentDiscount.OrderValueMax == 0)
                        {
                            discountValue = indentDiscount.Value;
                        }
                    }
                }
            }
            return discountValue;
        }

        /// <summary>
        /// Called when [child changed].
        /// </summary>
        /// <param name="e">The <see cref="Csla.Core.ChildChangedEventArgs" /> instance containing the event data.</param>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            // Only changes that come from a betterment inside the betterment list are handled
            // here; the list's own changes are handled further down.
            var indentBetterment = e.ChildObject as IndentBetterment;

            if (indentBetterment != null)
            {
                var indentBettermentList = indentBetterment.Parent as IndentBettermentList;

                if (indentBettermentList != null)
                {
                    if (e.PropertyChangedArgs != null)
                    {
                        if (e.PropertyChangedArgs.PropertyName == "PrintPositionOnlyPrice")
                        {
                            // Only with exactly one betterment does its print-only-price flag
                            // become the position's flag.
                            if (indentBettermentList.Count == 1)
                            {
                                var currentBetterment = indentBettermentList[0];

                                if (currentBetterment != null)
                                {
                                    PrintPositionOnlyPrice = currentBetterment.PrintPositionOnlyPrice;
                                }
                            }
                        }
                        if (e.PropertyChangedArgs.PropertyName == "DoNotPrintIfPriceSummaryOnPosition")
                        {
                            // When any betterment asks not to be printed alongside the price
                            // summary, the summary is switched on; it is never switched off here.
                            if (!PrintPriceSummary)
                            {
                                foreach (var single in indentBettermentList)
                                {
                                    if (single.DoNotPrintIfPriceSummaryOnPosition)
                                    {
                                        PrintPriceSummary = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reacts to changes of the whole betterment list, for example an added or removed
            // betterment.
            if (ReferenceEquals(e.ChildObject, IndentBetterments))
            {
                if (e.CollectionChangedArgs != null)
                {
                    if (e.CollectionChangedArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                    {
                        if (BelongsToProductionArticle)
                        {
                            // When the last betterment of a production article position is
                            // removed, direct dispatch is turned off on the position itself.
                            if (IndentBetterments.Count == 0)
                            {
                                DirectDispatch = false;
                                DirectDispatchAllowed = false;
                            }
                            else
                            {
                                // Otherwise every remaining betterment may dispatch directly
                                // again, and only the new last one is forbidden, matching the rule
                                // used in AddNewIndentBetterment.
                                foreach (var single in IndentBetterments)
                                {
                                    single.DirectDispatchAllowed = true;
                                }
                                IndentBetterments[IndentBetterments.Count - 1].DirectDispatch = false;
                                IndentBetterments[IndentBetterments.Count - 1].DirectDispatchAllowed = false;
                            }
                        }
                    }

                    // Raises a change for the list property after any collection change, so the
                    // betterment rules run again and bound views refresh.
                    PropertyHasChanged(IndentBettermentsProperty);
                }
            }
        }
        #endregion

        #region Data Access
        #region Insert
        /// <summary>
        /// Executes the insert.
        /// </summary>
        /// <param name="cn">The cn.</param>
        /// <param name="indent">The indent.</param>
        /// <param name="parent">The parent.</param>
        private void ExecuteInsert(SqlConnection cn, Indent indent, IndentPosition parent)
        {
            using (var cm = cn.CreateCommand())
            {
                // Runs the insert command; the parameters include the new id as an output
                // parameter.
                SQLIndentPosition.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm, indent, parent);
                cm.ExecuteNonQuery();

                // The previous id is kept so that references using it can be updated after the
                // database assigns a new one.
                var oldIndentPositionId = PrimaryId;
                PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(
                    CSLA_IndentPosition_InsertParameter.newIndentPosId)].Value;

                // Only a positive previous id that differs from the new one starts
                // UpdateIndentPositionIdsCommand; a zero or unchanged id starts no update.
                if (oldIndentPositionId > 0 && oldIndentPositionId != PrimaryId)
                {
                    UpdateIndentPositionIdsCommand.Execute(oldIndentPositionId, PrimaryId);
                }
            }
        }

        /// <summary>
        /// Adds the insert parameters.
        /// </summary>
        /// <param name="cm">The cm.</param>
        /// <param name="indent">The indent.</param>
        /// <param name="parent">The parent.</param>
        private void AddInsertParameters(SqlCommand cm, Indent indent, IndentPosition parent)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.Absolute)
                , Absolute);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.ArticleId)
                , ArticleId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.ArticleNumber)
                , ArticleNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.BuyingPriceList)
                , BuyingPriceList);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.BuyingPricePosition)
                , BuyingPricePosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.CalculatedPositionStateId)
                , CalculatedPositionStateId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.ColorId)
                , ColorId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.DeliveredPositionStateId)
                , DeliveredPositionStateId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.DeliveryPositionStateId)
                , DeliveryPositionStateId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.DirectDispatch)
                , DirectDispatch);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.DiscountArticle)
                , DiscountArticle);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.DiscountType)
                , SellingPriceDiscountType);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.DiscountValue)
                , SellingPriceDiscountValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.EarlyDeliveryDate)
                , EarlyDeliveryDateInternal.DBValue);
            // HaveBetterment is computed from the list count when saving, not taken from the
            // stored flag.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.HaveBetterment)
                , !(IndentBetterments.Count == 0));
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.HaveSubArticle)
                , HaveSubArticle);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.IndentId)
                , indent.IndentId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.LatestDeliveryDate)
                , LatestDeliveryDateInternal.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.LinkArticleColorSizeId)
                , LinkArticleColorSizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.MarginValue)
                , MarginValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.MyArticleNumber)
                , MyArticleNumber);
            cm.Parameters.AddWithValue("ArticleWarning"
                , ArticleWarning);
            cm.Parameters.AddWithValue("ArticleNotice"
                , ArticleNotice);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.OrderPositionStateId)
                , OrderPositionStateId);
            // A top-level position stores 0 as its parent article; sub-articles store the id of
            // their parent position.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.ParentArticle)
                , parent != null ? parent.IndentPositionId : 0);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.PremiumAllowed)
                , PremiumAllowed);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.PrintPosition)
                , PrintPosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.PrintPositionOnlyPrice)
                , PrintPositionOnlyPrice);
            // The relay columns are rebuilt from the current selling and buying relay lists, not
            // from the Relay strings read in FetchObject.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.Relay)
                , SellingRelays.GetRelayString());
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.RelayComplete)
                , RelayComplete);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SalePercent)
                , SalePercent);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SaleTaxId)
                , SaleTaxId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SaleTaxIsActive)
                , SaleTaxIsActiv);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SelfDefined1)
                , SelfDefined1);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SelfDefined2)
                , SelfDefined2);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SelfDefined3)
                , SelfDefined3);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SelfDefined4)
                , SelfDefined4);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SelfDefined5)
                , SelfDefined5);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SellingPriceList)
                , SellingPriceList);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SellingPricePosition)
                , SellingPricePosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.ShowBetterment)
                , ShowBetterment);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SizeId)
                , SizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SortNumber)
                , SortNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.SupplierId)
                , SupplierId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.WeightUnitFactor)
                , WeightUnitFactor);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.WeightUnitId)
                , WeightUnitId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.WeightUnitShow)
                , WeightUnitShow);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.WeightValue)
                , WeightValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.IsExpense)
                , IsExpense);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.IsProductionArticle)
                , IsProductionArticle);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.CustomerToAppoint)
                , CustomerToAppoint);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.ToHoldOutForCustomer)
                , ToHoldOutForCustomer);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.IsTemp)
                , IsTemp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.RelayEK)
                , BuyingRelays.GetRelayString());
            // The stored stock type is the opposite of IsStockArticle, matching the inversion in
            // FetchNewObject when reading.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.StockType)
                , !IsStockArticle);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.BelongsToPosition)
                , BelongsToPosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.UseMarginCalculation)
                , UseMarginCalculation);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.PrintBettermentPriceSummary)
                , ReadProperty(PrintPriceSummaryProperty));
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.CalculationCorrectionBuyingPrice),
                ReadProperty(CalculationCorrectionBuyingPriceProperty));
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.CalculationCorrectionSellingPrice),
                ReadProperty(CalculationCorrectionSellingPriceProperty));
            // A missing stock price is sent as DBNull; the parameter name comes from the tender
            // position insert parameters.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_TenderPosition_InsertParameter.StockPrice),
                StockPrice.HasValue ? StockPrice.Value : (object)DBNull.Value);
            // Without a loaded file system, the tree node is stored as DBNull.
            if (FileSystem != null)
            {
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_IndentPosition_InsertParameter.TreeNodeId),
                    FileSystem.TreeNodeId);
            }
            else
            {
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                    CSLA_IndentPosition_InsertParameter.TreeNodeId),
                    DBNull.Value);
            }
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField1", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField1Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField2", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField2Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField3", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField3Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField4", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField4Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField5", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField5Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField6", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField6Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField7", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField7Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField8", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField8Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField9", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField9Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField10", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField10Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField11", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField11Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField12", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField12Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField13", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField13Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField14", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField14Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField15", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField15Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField16", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField16Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField17", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField17Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField18", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField18Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField19", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField19Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField20", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField20Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField21", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField21Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField22", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField22Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField23", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField23Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField24", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField24Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField25", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField25Property);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(
                CSLA_IndentPosition_InsertParameter.newIndentPosId)
                , PrimaryId);

            // The new id parameter is turned into an output parameter, which ExecuteInsert reads
            // after the command runs.
            cm.Parameters[SQLParams.CreateParamString(CSLA_IndentPosition_InsertParameter.newIndentPosId)].Direction = ParameterDirection.Output;

            using (BypassPropertyChecks)
            {
                // A missing country of origin is stored as DBNull, otherwise as an int.
                if (ArticleCountryOfOriginId == null)
                {
                    DBNull dbNull = DBNull.Value;
                    cm.Parameters.Add("ArticleCountryOfOriginId", SqlType.Int).Value = dbNull;
                }
                else
                {
                    cm.Parameters.Add("ArticleCountryOfOriginId", SqlType.Int).Value = ArticleCountryOfOriginId.Value;
                }
                // The contact person language comes from the indent's post address, not from this
                // position.
                cm.Parameters.Add("languageContactPersonId", SqlType.VarChar, 15).Value = indent.TenderIndentAddress.PostAddress.Language;
                QuantitySqlConverter.FillCommand(cm, "ExpenseQuantityUsed", ExpenseQuantityUsed);
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PackageExpenseUnit", PackageExpenseUnit);
                QuantitySqlConverter.FillCommand(cm, "Quantity", Quantity);
                QuantitySqlConverter.FillCommand(cm, "CalculationCorrectionQuantity", CalculationCorrectionQuantity);
                QuantitySqlConverter.FillCommand(cm, "BelongsToQuantityNumerator", BelongsToQuantityNumerator);
                QuantitySqlConverter.FillCommand(cm, "BelongsToQuantityDenominator", BelongsToQuantityDenominator);
                QuantitySqlConverter.FillCommand(cm, "MinimumPurchaseOrderQuantity", MinimumPurchaseOrderQuantity);
                cm.Parameters.Add("BelongsToResultRoundDigits", SqlType.Int).Value = BelongsToResultRoundDigits;
                cm.Parameters.Add("BelongsToQuantityTypeName", SqlType.VarChar, 20).Value = BelongsToQuantityType;
                cm.Parameters.Add("SupplierCurrencyId", SqlType.BigInt).Value = SupplierCurrencyId;
                // The currency factor is sent as a decimal with precision 16 and scale 6.
                var supplierCurrencyFactorParameter = cm.Parameters.Add("SupplierCurrencyFactor", SqlType.Decimal);
                supplierCurrencyFactorParameter.Value = SupplierCurrencyFactor;
                supplierCurrencyFactorParameter.Precision = 16;
                supplierCurrencyFactorParameter.Scale = 6;
                // A null AutoAdd flag is stored as DBNull, which keeps the difference between null
                // and false that BelongsToProductionArticle relies on.
                cm.Parameters.Add("AutoAddWithUseProductSupplier", SqlType.Bit).Value = AutoAddWithUseProductSupplier.HasValue ? AutoAddWithUseProductSupplier.Value : (object)DBNull.Value;
                cm.Parameters.Add("CustomerTextArticleName", SqlType.VarChar).Value = CustomerTextArticleName;
                cm.Parameters.Add("CustomerTextArticleDescription", SqlType.VarChar).Value = CustomerTextArticleDescription;
                cm.Parameters.Add("CustomerTextInternText", SqlType.VarChar).Value = CustomerTextInternText;
                cm.Parameters.Add("CustomerTextTenderPositionText", SqlType.VarChar).Value = CustomerTextTenderPositionText;
                cm.Parameters.Add("CustomerTextPackingListInvoiceText", SqlType.VarChar).Value = CustomerTextPackingListInvoiceText;
                cm.Parameters.Add("CustomerTextIndentConfirmationText", SqlType.VarChar).Value = CustomerTextIndentConfirmationText;
                cm.Parameters.Add("CustomerTextLanguage", SqlType.VarChar).Value = CustomerTextLanguage;
                cm.Parameters.Add("SupplierTextArticleName", SqlType.VarChar).Value = SupplierTextArticleName;
                cm.Parameters.Add("SupplierTextArticleDescription", SqlType.VarChar).Value = SupplierTextArticleDescription;
                cm.Parameters.Add("SupplierTextInternText", SqlType.VarChar).Value = SupplierTextInternText;
                cm.Parameters.Add("SupplierTextPurchaseOrderText", SqlType.VarChar).Value = SupplierTextPurchaseOrderText;
                cm.Parameters.Add("SupplierTextLanguage", SqlType.VarChar).Value = SupplierTextLanguage;
                cm.Parameters.Add("OwnTextArticleName", SqlType.VarChar).Value = OwnTextArticleName;
                cm.Parameters.Add("OwnTextArticleDescription", SqlType.VarChar).Value = OwnTextArticleDescription;
                cm.Parameters.Add("OwnTextPurchaseOrderText", SqlType.VarChar).Value = OwnTextPurchaseOrderText;
                cm.Parameters.Add("OwnTextInternText", SqlType.VarChar).Value = OwnTextInternText;
                cm.Parameters.Add("OwnTextTenderPositionText", SqlType.VarChar).Value = OwnTextTenderPositionText;
                cm.Parameters.Add("OwnTextPackingListInvoiceText", SqlType.VarChar).Value = OwnTextPackingListInvoiceText;
                cm.Parameters.Add("OwnTextIndentConfirmationText", SqlType.VarChar).Value = OwnTextIndentConfirmationText;
                cm.Parameters.Add("OwnTextLanguage", SqlType.VarChar).Value = OwnTextLanguage;
                cm.Parameters.Add("SyncArticleText", SqlType.Bit).Value = SyncArticleText;
            }
        }
        #endregion

        private void UpdateChildren(SqlConnection cn, Indent parent)
        {
            // Betterments are saved before the sub-articles; both receive the saved position and
            // the parent indent, passed in a different order to each list.
            IndentBetterments.Update(cn, this, parent);
            IndentSubArticles.Update(cn, parent, this);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Fetches the new object.
        /// </summary>
        /// <param name="dr">The dr.</param>
        private void FetchNewObject(SafeDataReader dr)
        {
            // Article-level columns are read inside BypassPropertyChecks so no rules run while the
            // object is being filled.
            using (BypassPropertyChecks)
            {
                AgentColorName = dr.GetString(IndentPositionColumns.AgentColorName.ToString());
                AgentSizeName = dr.GetString(IndentPositionColumns.AgentSizeName.ToString());
                ArticleId = dr.GetInt64(IndentPositionColumns.ArticleId.ToString());
                ArticleNumber = dr.GetString(IndentPositionColumns.ArticleNumber.ToString());
                ColorId = dr.GetInt64(IndentPositionColumns.ColorId.ToString());
                ContactPersonColorName = dr.GetString(IndentPositionColumns.ContactPersonColorName.ToString());
                ContactPersonSizeName = dr.GetString(IndentPositionColumns.ContactPersonSizeName.ToString());
                SupplierColorName = dr.GetString(IndentPositionColumns.CustomerColorName.ToString());
                SupplierSizeName = dr.GetString(IndentPositionColumns.CustomerSizeName.ToString());
                DateInsert = dr.GetSmartDate(IndentPositionColumns.DateInsert.ToString(), DateInsert.EmptyIsMin);
                DiscountArticle = dr.GetBoolean(IndentPositionColumns.DiscountArticle.ToString());
                LinkArticleColorSizeId = dr.GetInt64(IndentPositionColumns.LinkArticleColorSizeId.ToString());
                MarginValue = dr.GetInt32(IndentPositionColumns.MarginValue.ToString());
                MyArticleNumber = dr.GetString(IndentPositionColumns.MyArticleNumber.ToString());
                ArticleWarning = dr.GetString("ArticleWarning");
                ArticleNotice = dr.GetString("ArticleNotice");
                // OwnerId is read from the row here, and Insert replaces it with the id of the
                // indent being saved.
                OwnerId = dr.GetInt64(IndentPositionColumns.IndentId.ToString());
                ParentPositionId = dr.GetInt64(IndentPositionColumns.ParentArticle.ToString());
                PremiumAllowed = dr.GetBoolean(IndentPositionColumns.PremiumAllowed.ToString());
                SalePercent = dr.GetDecimal(IndentPositionColumns.SalePercent.ToString());
                SaleTaxId = dr.GetInt64(IndentPositionColumns.SaleTaxId.ToString());
                SaleTaxIsActiv = dr.GetBoolean(IndentPositionColumns.SaleTaxIsActive.ToString());
                SelfDefined1 = dr.GetString(IndentPositionColumns.SelfDefined1.ToString());
                SelfDefined2 = dr.GetString(IndentPositionColumns.SelfDefined2.ToString());
                SelfDefined3 = dr.GetString(IndentPositionColumns.SelfDefined3.ToString());
                SelfDefined4 = dr.GetString(IndentPositionColumns.SelfDefined4.ToString());
                SelfDefined5 = dr.GetString(IndentPositionColumns.SelfDefined5.ToString());
                ShowBetterment = dr.GetBoolean(IndentPositionColumns.ShowBetterment.ToString());
                SizeId = dr.GetInt64(IndentPositionColumns.SizeId.ToString());
                SortNumber = dr.GetInt32(IndentPositionColumns.SortNumber.ToString());
                SupplierCurrencyId = dr.GetInt64("SupplierCurrencyId");
                SupplierCurrencyFactor = dr.GetDecimal("SupplierCurrencyFactor");
                SupplierCurrencyDialogSign = dr.GetString("SupplierCurrencyDialogSign");
                SupplierId = dr.GetInt64(IndentPositionColumns.SupplierId.ToString());
                SupplierName = dr.GetString(IndentPositionColumns.SupplierName.ToString());
                SupplierNameAffex = dr.GetString(IndentPositionColumns.SupplierNameAffex.ToString());
                UpdateTime = dr.GetSmartDate(IndentPositionColumns.UpdateTime.ToString(), UpdateTime.EmptyIsMin);
                Absolute = dr.GetBoolean(IndentPositionColumns.Absolute.ToString());
                HaveBetterment = dr.GetBoolean(IndentPositionColumns.HaveBetterment.ToString());
                HaveSubArticle = dr.GetBoolean(IndentPositionColumns.HaveSubArticle.ToString());
                // The primary id comes from the row; for a new position DataPortal_Fetch replaces
                // it afterwards with CreateUniqueId.
                PrimaryId = dr.GetInt64(IndentPositionColumns.IndentPositionId.ToString());
                // The quantity is loaded directly, so the Quantity setter's price recalculation
                // and betterment updates do not run while fetching.
                LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity"));
                WeightUnitFactor = dr.GetFloat(IndentPositionColumns.WeightUnitFactor.ToString());
                WeightUnitId = dr.GetInt32(IndentPositionColumns.WeightUnitId.ToString());
                WeightUnitShow = dr.GetString(IndentPositionColumns.WeightUnitShow.ToString());
                WeightValue = dr.GetDecimal(IndentPositionColumns.WeightValue.ToString());
                IsExpense = dr.GetBoolean(IndentPositionColumns.IsExpense.ToString());
                // The stock flag is stored inverted in the row; AddInsertParameters inverts it
                // again when saving.
                IsStockArticle = !dr.GetBoolean(IndentPositionColumns.StockType.ToString());
                UseMarginCalculation = dr.GetBoolean(IndentPositionColumns.UseMarginCalculation.ToString());
                StockPrice = (decimal?)dr.GetValue(TenderPositionColumns.StockPrice.ToString());
                ArticleCountryOfOriginId = (int?)dr.GetValue("ArticleCountryOfOriginId");
                PackageExpenseUnit = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PackageExpenseUnit");
                BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BuyingPriceBaseQuantity");
                SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "SellingPriceBaseQuantity");
                PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PurchaseOrderBaseQuantity");
                MinimumPurchaseOrderQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "MinimumPurchaseOrderQuantity");
                IsProductionArticle = dr.GetBoolean(IndentPositionColumns.IsProductionArticle.ToString());
                CustomerTextArticleName = dr.GetString("CustomerTextArticleName");
                CustomerTextArticleDescription = dr.GetString("CustomerTextArticleDescription");
                CustomerTextInternText = dr.GetString("CustomerTextInternText");
                CustomerTextTenderPositionText = dr.GetString("CustomerTextTenderPositionText");
                CustomerTextPackingListInvoiceText = dr.GetString("CustomerTextPackingListInvoiceText");
                CustomerTextIndentConfirmationText = dr.GetString("CustomerTextIndentConfirmationText");
                CustomerTextLanguage = (Language)dr.GetString("CustomerTextLanguage");
                SupplierTextArticleName = dr.GetString("SupplierTextArticleName");
                SupplierTextArticleDescription = dr.GetString("SupplierTextArticleDescription");
                SupplierTextInternText = dr.GetString("SupplierTextInternText");
                SupplierTextPurchaseOrderText = dr.GetString("SupplierTextPurchaseOrderText");
                SupplierTextLanguage = (Language)dr.GetString("SupplierTextLanguage");
                OwnTextArticleName = dr.GetString("OwnTextArticleName");
                OwnTextArticleDescription = dr.GetString("OwnTextArticleDescription");
                OwnTextPurchaseOrderText = dr.GetString("OwnTextPurchaseOrderText");
                OwnTextInternText = dr.GetString("OwnTextInternText");
                OwnTextTenderPositionText = dr.GetString("OwnTextTenderPositionText");
                OwnTextPackingListInvoiceText = dr.GetString("OwnTextPackingListInvoiceText");
                OwnTextIndentConfirmationText = dr.GetString("OwnTextIndentConfirmationText");
                OwnTextLanguage = (Language)dr.GetString("OwnTextLanguage");
            }
            // The lists are created only after all columns have been read, so they can use the
            // loaded values.
            CreateLists();
        }

        /// <summary>
        /// Loads the tree node.
        /// </summary>
        public void LoadTreeNode()
        {
            // Loads the file system only when FetchObject has read a tree node id other than
            // Guid.Empty.
            if (fileSystemId != Guid.Empty)
            {
                // The position passes itself as owner of the loaded file system.
                LoadProperty(FileSystemProperty, IndentPositionFileSystem.FetchIndentPositionFileSystem(fileSystemId, this));
            }
        }

        #endregion

        #region Change color

        /// <summary>
        /// Changes the size of the color.
        /// </summary>
        /// <param name="colorSizeChangeObject">The color size change object.</param>
        public void ChangeColorSizeOfPosition(ColorSizeChangeParameter colorSizeChangeObject)
        {
            // Works only while IsPositionLockedForChanges is true, which is when
            // PositionLockedForChanges is false; otherwise the call does nothing.
            if (!IsPositionLockedForChanges)
            {
                return;
            }
            // Passing OwnerId as the indent id and 1 as the storage location gives the
            // replacement row for the selected variant.
            var ip = GetIndentPosition(
                colorSizeChangeObject.SelectedLinkArticleColorSizeId,
                OwnTextLanguage,
                CustomerTextLanguage,
                OwnerId,
                1);
            // ChangeColorSize gets the new position built for the selected variant and takes over
            // its data.
            ChangeColorSize(colorSizeChangeObject, ip);
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Sets the indent minimum quantity.
        /// </summary>
        /// <param name="indentMinimumQuantity">The indent minimum quantity.</param>
        internal void SetIndentMinimumQuantity(Quantity indentMinimumQuantity)
        {
            // Uses LoadProperty, so the minimum is set without marking the object dirty and
            // without running rules; the quantity rule sees it on the next check.
            LoadProperty(IndentMinimumQuantityProperty, indentMinimumQuantity);
        }

        /// <summary>
        /// Sets the new handle LACS.
        /// </summary>
        /// <param name="newHandleLacs">The new handle LACS.</param>
        public void SetHandleLacs(long newHandleLacs)
        {
            // Loaded directly, so changing the handle does not mark the position dirty or run
            // rules.
            LoadProperty(HandleLacsProperty, newHandleLacs);
        }
        #endregion

        #region IArticleCRM Members

        /// <summary>
        /// Gets the parent info, if a CRM article with ProductionAdd data has been added.
        /// </summary>
        public ParentInfo GetParentInfo()
        {
            // Only positions with a set AutoAdd flag have parent information; all other positions
            // return null.
            if (AutoAddWithUseProductSupplier == null)
            {
                return null;
            }

            // The parent is searched in the list this position belongs to; when the position sits
            // in no IndentPositionList, null is returned.
            IndentPositionList parentPositionList = Parent as IndentPositionList;
            if (parentPositionList == null)
            {
                return null;
            }

            // BelongsToPosition is the id of the position this one was added for.
            IndentPosition parent = parentPositionList.GetIndentPosition(BelongsToPosition);

            // A parent without any selling or buying relays gives null instead of empty lists.
            if (parent.SellingRelays.Count == 0 && parent.BuyingRelays.Count == 0)
            {
                return null;
            }

            ParentInfo pinfo = new ParentInfo();

            pinfo.ProductName = parent.ArticleText1;

            // Each selling and buying relay contributes its amount of units, in relay order.
            foreach (var sr in parent.SellingRelays)
            {
                pinfo.SellingAmountOfUnits.Add(sr.AmountOfUnits);
            }

            foreach (var br in parent.BuyingRelays)
            {
                pinfo.BuyingAmountOfUnits.Add(br.AmountOfUnits);
            }

            return pinfo;
        }

        #region Csla member

        protected override void OnPropertyChanged( string propertyName )
        {
            // The CSLA status properties are filtered out before the base runs, so they raise no
            // change notification from this object and never trigger text synchronization.
            var knownSystemProperties = new List<string>()
            {
                "IsSelfValid"
                , "IsValid"
                , "IsSavable"
                , "IsNew"
                , "IsSelfDirty"
                , "IsDirty",
            };

            // Do not process any of the system properties
            if( knownSystemProperties.Contains( propertyName ) )
            {
                return;
            }

            // The base is called first, so listeners are told about the change before the text is
            // synchronized.
            base.OnPropertyChanged( propertyName );

            // Turning synchronization on starts a synchronization right away.
            if( propertyName == SyncArticleTextProperty.Name && SyncArticleText )
            {
                DoSyncArticleText();
            }

            // so changes triggered within an instance of Indentposition apply just in time (like modifying the betterment text)
            if( propertyName == POPositionBettermentBase<IndentPosition>.CustomerTextArticleNameProperty.Name && SyncArticleText )
            {
                // Changes to the customer article name or description also synchronize right away
                // while synchronization is on, so the texts are kept in step within this object.
                DoSyncArticleText();
            }
            if( propertyName == POPositionBettermentBase<IndentPosition>.CustomerTextArticleDescriptionProperty.Name && SyncArticleText )
            {
                DoSyncArticleText();
            }
        }

        #endregion

        #endregion

    }

}
