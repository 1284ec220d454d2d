/*
 * Models one article line of a tender as a CSLA child business object. On top of the shared
 * position base it carries betterment children, optional sub-article positions and article-group
 * links. It is built in one of three ways: empty through DataPortal_Create, from a saved row by
 * FetchObject, or as a new line for an article colour/size through the criteria fetch, which
 * reuses FetchNewObject for the article columns. Saving runs Insert, which writes the row with a
 * stored command, takes the generated key, marks the object old and then saves betterments and
 * sub-articles. Changes to quantity, customer and price groups are pushed down into the
 * betterments, and the position's price totals add the betterments' prices on top of its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.BusinessRules;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.DialogModels.SelectArticleDetailModel;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.FileManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SelectionLists;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// Serializable so the data portal can move the whole object graph; fields such as prices,
    /// relays and texts used below are inherited from POPositionBase&lt;TenderPosition&gt;, not
    /// declared here.
    /// </summary>
    [Serializable]
    public class TenderPosition : POPositionBase<TenderPosition>, IPositionArticle, IArticleCRM, IRelayListDialogBinding, ITreeNodeOwner, IXmlPosition, ILanguageEdit
    {
        /// <summary>
        /// Once true, later Dispose calls skip disposing the betterment and sub-article lists but
        /// still reach base.Dispose.
        /// </summary>
        private bool disposedValue; // Dient zur Erkennung redundanter Aufrufe.

        /// <summary>
        /// Tree node key read from the TreeNodeId column in FetchObject; LoadTreeNode uses it, and
        /// Guid.Empty means no file system is fetched.
        /// </summary>
        private Guid fileSystemId;

        /// <summary>
        /// Backing value for RootId; only whether it has a value matters to
        /// BelongsToProductionArticle.
        /// </summary>
        private long? rootId;

        /// <summary>
        /// Not registered as a child relationship; the value is filled on demand by LoadTreeNode,
        /// and the insert writes its TreeNodeId or NULL when it is absent.
        /// </summary>
        private static readonly PropertyInfo<TenderPositionFileSystem> FileSystemProperty = RegisterProperty<TenderPositionFileSystem>(p => p.FileSystem, "File System");

        /// <summary>
        /// Tri-state flag: null together with a RootId marks a position as belonging to a
        /// production article, while any value lets GetParentInfo look up the owning position.
        /// </summary>
        private static readonly PropertyInfo<bool?> AutoAddWithUseProductSupplierProperty =
            RegisterProperty<bool?>(p => p.AutoAddWithUseProductSupplier);

        /// <summary>
        /// Created empty with the object and readonly, so saving and disposal always work on this
        /// same list; it is saved after this position's own row.
        /// </summary>
        private readonly TenderPositionList subArticles = TenderPositionList.GetNewList();

        /// <summary>
        /// Article groups linked to this position; SetDiscount matches group-specific tender
        /// discounts against their ArticleGroupId.
        /// </summary>
        private readonly LinkTenderArticleGroupList linkTenderArticleGroups = LinkTenderArticleGroupList.GetNewList();

        public TenderPositionFileSystem FileSystem
        {
            get { return GetProperty(FileSystemProperty); }
            // Settable only inside the library; LoadTreeNode uses LoadProperty instead, which does
            // not go through this setter.
            internal set { SetProperty(FileSystemProperty, value); }
        }

        public bool? AutoAddWithUseProductSupplier
        {
            get { return GetProperty(AutoAddWithUseProductSupplierProperty); }
            set { SetProperty(AutoAddWithUseProductSupplierProperty, value); }
        }

        /// <summary>
        /// Registered as a child so CSLA tracks the list's dirty and valid state and raises
        /// OnChildChanged for its items and for the collection itself.
        /// </summary>
        private static readonly PropertyInfo<TenderBettermentList> TenderBettermentsProperty =
          RegisterProperty<TenderBettermentList>(p => p.TenderBetterments, RelationshipTypes.Child);

        public TenderBettermentList TenderBetterments
        {
            get
            {
                // Loads an empty list on first access when none was loaded, so the CustomerId and
                // Quantity setters, the price sums and the insert never see null; LoadProperty
                // does not mark the object dirty.
                if (!FieldManager.FieldExists(TenderBettermentsProperty)) LoadProperty(TenderBettermentsProperty, TenderBettermentList.GetNewList());
                return GetProperty(TenderBettermentsProperty);
            }
        }

        private static readonly PropertyInfo<bool> SyncArticleTextProperty =
            RegisterProperty<bool>(p => p.SyncArticleText);

        public bool SyncArticleText
        {
            get { return GetProperty(SyncArticleTextProperty); }
            set
            {
                // When SyncArticleTextAllowed is false the assignment is ignored and the old value
                // stays. This also applies to assignments from FetchObject, DataPortal_Fetch and
                // CopyContent.
                if (SyncArticleTextAllowed == false)
                {
                    return;
                }

                SetProperty(SyncArticleTextProperty, value);
            }
        }

        #region Properties
        public long TenderPositionId
        {
            // Alias for PrimaryId, which ExecuteInsert replaces with the key returned by the
            // database.
            get { return PrimaryId; }
        }

        public long AmountOfUnits
        {
            // The getter divides the quantity by the selling-price base quantity and casts the
            // result to long; the setter multiplies back, so setting 3 with a base quantity of 100
            // stores a quantity of 300 through the Quantity setter, which also recalculates
            // prices.
            get { return (long)(Quantity / SellingPriceBaseQuantity); }
            set { Quantity = value * SellingPriceBaseQuantity; }
        }

        public TenderPositionList TenderSubArticles
        {
            get { return subArticles; }
        }

        public decimal SellingPriceWithTax
        {
            // Recomputed on every read, not stored, from CalculateSellingPriceWithTax.
            get { return CalculateSellingPriceWithTax(); }
        }

        internal LinkTenderArticleGroupList LinkTenderArticleGroups
        {
            get { return linkTenderArticleGroups; }
        }

        internal override long CustomerId
        {
            get { return base.CustomerId; }
            set
            {
                // Keeps the betterment list's customer equal to the position's, so betterments
                // added later and existing ones see the same customer.
                base.CustomerId = value;
                TenderBetterments.CustomerId = value;
            }
        }

        internal override List<long> PriceGroupSignIdList
        {
            get { return base.PriceGroupSignIdList; }
            set
            {
                // Passes the same list instance to the betterment list, so both refer to one
                // price-group list.
                base.PriceGroupSignIdList = value;
                TenderBetterments.PriceGroupSignIdList = value;
            }
        }

        public long? RootId
        {
            get { return rootId; }
            set
            {
                // Any assignment, even one that repeats the current value, re-evaluates production
                // membership; clearing the value does not undo earlier direct-dispatch changes.
                rootId = value;
                if (BelongsToProductionArticle)
                {
                    // For a production position, direct dispatch is blocked on the position itself
                    // when it has no betterments, otherwise only on the last betterment.
                    // OnChildChanged and AddNewTenderBetterment apply the same rule.
                    if (TenderBetterments.Count == 0)
                    {
                        SetDirectDispatchAllowed(false);
                    }
                    else
                    {
                        TenderBetterments[TenderBetterments.Count - 1].SetDirectDispatchAllowed(false);
                    }
                }
            }
        }

        public bool BelongsToProductionArticle
        {
            // True only when RootId has a value and AutoAddWithUseProductSupplier is null; e.g.
            // RootId 5 with the flag null gives true, and RootId 5 with the flag set to false
            // gives false.
            get
            {
                if (!rootId.HasValue) return false;
                return AutoAddWithUseProductSupplier.HasValue == false;
            }
        }

        public override bool IsPositionLockedForChanges
        {
            get { return true; } // jetzt muss immer alles über die PositionArticle gehen, keiner kann Artikel außerhalb löschen, ändernt etc.
        }


        public override Quantity Quantity
        {
            get
            {
                return GetProperty(QuantityProperty);
            }
            set
            {
                // The value is stored first, so CalculatePricesFromRelays and the betterments
                // already read the new quantity.
                SetProperty(QuantityProperty, value);
                CalculatePricesFromRelays(value);
                // Every betterment receives the position quantity through SetQuantity after each
                // change, which keeps betterment quantities tied to the position.
                foreach (var tb in TenderBetterments)
                {
                    tb.SetQuantity(Quantity);
                }
            }
        }

        IDirectoryInfo ITreeNodeOwner.FileSystem
        {
            // Hands the typed file system to ITreeNodeOwner; it is null until LoadTreeNode finds a
            // tree node.
            get { return this.FileSystem; }
        }

        public override decimal BuyingPricePosition
        {
            get { return GetProperty(BuyingPricePositionProperty); }
            set
            {
                // Acts only on a real change, so assigning the same price never recalculates the
                // margin. The setter code also runs inside FetchObject's BypassPropertyChecks
                // block, before FetchNewObject has loaded UseMarginCalculation from the row.
                if (BuyingPricePosition != value)
                {
                    SetProperty(BuyingPricePositionProperty, value);
                    if (UseMarginCalculation)
                    {
                        // The margin is looked up from the total buying price. A result of zero
                        // leaves both Margin and SellingPriceList unchanged.
                        var newMargin = MarginCalculationList.GetMarginForPositionBuyingPrice(BuyingPricePositionTotal);
                        if (newMargin != 0)
                        {
                            Margin = newMargin;
                            // Copies SellingPricePosition into SellingPriceList after Margin has
                            // been assigned.
                            SellingPriceList = SellingPricePosition;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Adds the position rules after the base rules. The two delivery dates re-check each other
        /// through Dependency in both directions. The quantity rule at priority 0 runs before the
        /// selling price rule at priority 1. A change to DirectDispatch re-runs the IsStockArticle
        /// rules, and a change to PrintPosition re-runs the SellingPricePosition rules.
        /// </summary>
        protected override void AddCustomRules()
        {
            base.AddCustomRules();
            BusinessRules.AddRule(
                new CheckDeliveryDatesRule(EarlyDeliveryDateInternalProperty, LatestDeliveryDateInternalProperty));
            BusinessRules.AddRule(
                new Dependency(EarlyDeliveryDateInternalProperty, LatestDeliveryDateInternalProperty));
            BusinessRules.AddRule(
                new Dependency(LatestDeliveryDateInternalProperty, EarlyDeliveryDateInternalProperty));
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(QuantityProperty) { Priority = 0 });
            BusinessRules.AddRule(new TenderPositionCheckCheckBettermentsRule(TenderBettermentsProperty));
            BusinessRules.AddRule(new CheckOrderAllowedRule(DirectDispatchProperty));
            BusinessRules.AddRule(new PrintPositionOnlyPriceChangedRule(PrintPositionOnlyPriceProperty));
            BusinessRules.AddRule(new Dependency(DirectDispatchProperty, IsStockArticleProperty));
            BusinessRules.AddRule(new SellingPricePositionRule(SellingPricePositionProperty) { Priority = 1 });
            BusinessRules.AddRule(new Dependency(PrintPositionProperty, SellingPricePositionProperty));

        }

        /// <summary>
        /// Non-public so instances come only from the data portal or the factory methods.
        /// </summary>
        protected TenderPosition() { }

        /// <summary>
        /// Reader constructor for an existing row; GetObject(SafeDataReader) marks the result old
        /// afterwards.
        /// </summary>
        protected TenderPosition(SafeDataReader dr) : base(dr) { }

        #endregion Properties

        #region Datenbankzugriff

        #region DataPortal
        /// <summary>
        /// Starts with quantity 1, a fresh unique id and an empty betterment list, and marks the
        /// object as a child. MarkNew runs after the base create so the object ends up flagged as
        /// new.
        /// </summary>
        protected override void DataPortal_Create()
        {
            LoadProperty(QuantityProperty, new Quantity(1L));
            CreateUniqueId();
            LoadProperty(TenderBettermentsProperty, TenderBettermentList.GetNewList());
            MarkAsChild();
            base.DataPortal_Create();
            MarkNew();
        }

        /// <summary>
        /// Builds a new, unsaved position for one article colour/size of a tender rather than
        /// loading a saved position. The stored command is parameterised from the criteria,
        /// including both languages as VarChar(15) and the storage location.
        /// </summary>
        protected void DataPortal_Fetch(PositionRowCriteria critera)
        {
            using (var cm1 = Database.GetConnectionManager()) // get the connection from the pool
            {
                using (var cmd = cm1.CreateCommand())
                {
                    SQLTenderPosition.GetByLinkArticleColorSizeIdId.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(
                        SQLParams.CreateParamString(
                            CSLA_Tender_SelectArticleForPositionParameter.LinkArticleColorSizeId),
                            critera.LinkArticleColorSizeId);
                    cmd.Parameters.AddWithValue(
                        SQLParams.CreateParamString(
                            CSLA_Tender_SelectArticleForPositionParameter.tenderId),
                            critera.ParentId);
                    cmd.Parameters.Add("@AgentLanguageId", SqlType.VarChar, 15).Value = critera.AgentLanguageId;
                    cmd.Parameters.Add("@ContactPersonLanguageId", SqlType.VarChar, 15).Value = critera.ContactPersonLanguageId;
                    cmd.Parameters.AddWithValue(
                        SQLParams.CreateParamString(
                            CSLA_Tender_SelectArticleForPositionParameter.StorageLocationId),
                            critera.StorageLocationId);


                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        // Only the first row is used. A row flagged IsBetterment aborts the fetch,
                        // and GetObject rethrows that as the business exception
                        // BettermentsCantBeUsedAsArticle.
                        dr.Read();
                        var isBetterment = dr.GetBoolean("IsBetterment");

                        if (isBetterment)
                        {
                            throw new InvalidOperationException("BettermentsCantBeUsedAsArticle");
                        }

                        FetchNewObject(dr);
                    }
                    // Because only FetchNewObject ran, the belongs-to numerator is set to a zero
                    // quantity in the purchase-order unit. A new unique id is created and the
                    // object is flagged as unsaved.
                    BelongsToQuantityNumerator = PurchaseOrderBaseQuantity.CreateZero();

                    CreateUniqueId();

                    MarkNew();
                }

                // Reads the default for text syncing from the settings. A missing setting is
                // swallowed and leaves SyncArticleText unchanged, and the setter may still drop
                // the value when syncing is not allowed.
                try
                {
                    var posettings = POSettings.GetSettingObject(false);
                    SyncArticleText = posettings.GetSettingBool("AutomaticSettings", "UseSyncArticleText");
                }
                catch (SettingsNotFoundException) { }
            }
        }


        /// <summary>
        /// Loads a saved row in two steps: first the price, date, relay and flag columns specific
        /// to stored positions, then the article columns shared with new positions through
        /// FetchNewObject. BypassPropertyChecks suppresses rule and authorization checks, but
        /// custom setter code such as in BuyingPricePosition and SyncArticleText still runs.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                BuyingPriceList = dr.GetDecimal(TenderPositionColumns.BuyingPriceList.ToString());
                BuyingPricePosition = dr.GetDecimal(TenderPositionColumns.BuyingPricePosition.ToString());
                EarlyDeliveryDateInternal = dr.GetPODate(TenderPositionColumns.EarlyDeliveryDate.ToString());
                SetLatestDeliveryDateInternal(dr.GetPODate(TenderPositionColumns.LatestDeliveryDate.ToString()));
                // PrintPosition and the price summary are loaded directly, so no rule or change
                // handling fires for them during the read.
                LoadProperty(PrintPositionProperty, dr.GetBoolean(TenderPositionColumns.PrintPosition.ToString()));
                Relay = dr.GetString(TenderPositionColumns.Relay.ToString());
                RelayComplete = dr.GetBoolean(TenderPositionColumns.RelayComplete.ToString());
                SellingPriceDiscountType = dr.GetBoolean(TenderPositionColumns.DiscountType.ToString());
                SellingPriceDiscountValue = dr.GetDecimal(TenderPositionColumns.DiscountValue.ToString());
                SellingPriceList = dr.GetDecimal(TenderPositionColumns.SellingPriceList.ToString());
                SellingPricePosition = dr.GetDecimal(TenderPositionColumns.SellingPricePosition.ToString());

                PrintPositionOnlyPrice = dr.GetBoolean(TenderPositionColumns.PrintPositionOnlyPrice.ToString());
                DirectDispatch = dr.GetBoolean(TenderPositionColumns.DirectDispatch.ToString());
                // The quantity type is stored by enum name; Enum.Parse throws if the column holds
                // a name that QuantityTypeEnum does not define.
                BelongsToQuantityType = (QuantityTypeEnum)
                    Enum.Parse(typeof(QuantityTypeEnum), dr.GetString("BelongsToQuantityTypeName"));
                CustomerToAppoint = dr.GetBoolean(TenderPositionColumns.CustomerToAppoint.ToString());
                ToHoldOutForCustomer = dr.GetBoolean(TenderPositionColumns.ToHoldOutForCustomer.ToString());
                IsTemp = dr.GetBoolean(TenderPositionColumns.IsTemp.ToString());
                RelayEK = dr.GetString(TenderPositionColumns.RelayEK.ToString());
                BelongsToPosition = dr.GetInt64(TenderPositionColumns.BelongsToPosition.ToString());
                LoadProperty(PrintPriceSummaryProperty, dr.GetBoolean(TenderPositionColumns.PrintBettermentPriceSummary.ToString()));
                // Only the key is kept here; the file system object is fetched later by
                // LoadTreeNode.
                fileSystemId = dr.GetGuid(TenderPositionColumns.TreeNodeId.ToString());
                BelongsToQuantityNumerator = dr.CreateQuantityFromDataReader("BelongsToQuantityNumerator");
                BelongsToQuantityDenominator = dr.CreateQuantityFromDataReader("BelongsToQuantityDenominator");
                BelongsToResultRoundDigits = dr.GetInt32("BelongsToResultRoundDigits");
                // The nullable cast keeps a database NULL as null, and BelongsToProductionArticle
                // depends on exactly that null.
                AutoAddWithUseProductSupplier = (bool?)dr.GetValue("AutoAddWithUseProductSupplier");
                SyncArticleText = dr.GetBoolean("SyncArticleText");
            }
            FetchNewObject(dr);
        }


        /// <summary>
        /// Reads the article, supplier, unit, weight and text columns. This serves both saved rows
        /// and the new-position fetch, so every column used here must exist in both result sets.
        /// </summary>
        private void FetchNewObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                Absolute = dr.GetBoolean(TenderPositionColumns.Absolute.ToString());
                AgentColorName = dr.GetString(TenderPositionColumns.AgentColorName.ToString());
                AgentSizeName = dr.GetString(TenderPositionColumns.AgentSizeName.ToString());
                ArticleId = dr.GetInt64(TenderPositionColumns.ArticleId.ToString());
                ArticleNumber = dr.GetString(TenderPositionColumns.ArticleNumber.ToString());
                ColorId = dr.GetInt64(TenderPositionColumns.ColorId.ToString());
                ContactPersonColorName = dr.GetString(TenderPositionColumns.ContactPersonColorName.ToString());
                ContactPersonSizeName = dr.GetString(TenderPositionColumns.ContactPersonSizeName.ToString());
                SupplierColorName = dr.GetString(TenderPositionColumns.CustomerColorName.ToString());
                SupplierSizeName = dr.GetString(TenderPositionColumns.CustomerSizeName.ToString());
                // Converts the column to a SmartDate while reusing the current value's EmptyIsMin
                // setting; UpdateTime below does the same.
                DateInsert = dr.GetSmartDate(TenderPositionColumns.DateInsert.ToString(), DateInsert.EmptyIsMin);
                DiscountArticle = dr.GetBoolean(TenderPositionColumns.DiscountArticle.ToString());
                HaveBetterment = dr.GetBoolean(TenderPositionColumns.HaveBetterment.ToString());
                HaveSubArticle = dr.GetBoolean(TenderPositionColumns.HaveSubArticle.ToString());
                LinkArticleColorSizeId = dr.GetInt64(TenderPositionColumns.LinkArticleColorSizeId.ToString());
                MarginValue = dr.GetInt32(TenderPositionColumns.MarginValue.ToString());
                MyArticleNumber = dr.GetString(TenderPositionColumns.MyArticleNumber.ToString());
                ArticleWarning = dr.GetString("ArticleWarning");
                ArticleNotice = dr.GetString("ArticleNotice");
                OwnerId = dr.GetInt64(TenderPositionColumns.TenderId.ToString());
                ParentPositionId = dr.GetInt64(TenderPositionColumns.ParentArticle.ToString());
                PremiumAllowed = dr.GetBoolean(TenderPositionColumns.PremiumAllowed.ToString());
                SalePercent = dr.GetDecimal(TenderPositionColumns.SalePercent.ToString());
                SaleTaxId = dr.GetInt64(TenderPositionColumns.SaleTaxId.ToString());
                SaleTaxIsActiv = dr.GetBoolean(TenderPositionColumns.SaleTaxIsActive.ToString());
                SelfDefined1 = dr.GetString(TenderPositionColumns.SelfDefined1.ToString());
                SelfDefined2 = dr.GetString(TenderPositionColumns.SelfDefined2.ToString());
                SelfDefined3 = dr.GetString(TenderPositionColumns.SelfDefined3.ToString());
                SelfDefined4 = dr.GetString(TenderPositionColumns.SelfDefined4.ToString());
                SelfDefined5 = dr.GetString(TenderPositionColumns.SelfDefined5.ToString());
                ShowBetterment = dr.GetBoolean(TenderPositionColumns.ShowBetterment.ToString());
                SizeId = dr.GetInt64(TenderPositionColumns.SizeId.ToString());
                SortNumber = dr.GetInt32(TenderPositionColumns.SortNumber.ToString());
                SupplierCurrencyId = dr.GetInt64("SupplierCurrencyId");
                SupplierCurrencyFactor = dr.GetDecimal("SupplierCurrencyFactor");
                SupplierCurrencyDialogSign = dr.GetString("SupplierCurrencyDialogSign");

                SupplierId = dr.GetInt64(TenderPositionColumns.SupplierId.ToString());
                SupplierName = dr.GetString(TenderPositionColumns.SupplierName.ToString());
                SupplierNameAffex = dr.GetString(TenderPositionColumns.SupplierNameAffex.ToString());
                UpdateTime = dr.GetSmartDate(TenderPositionColumns.UpdateTime.ToString(), UpdateTime.EmptyIsMin);
                WeightUnitFactor = dr.GetFloat(TenderPositionColumns.WeightUnitFactor.ToString());
                WeightUnitId = dr.GetInt32(TenderPositionColumns.WeightUnitId.ToString());
                WeightUnitShow = dr.GetString(TenderPositionColumns.WeightUnitShow.ToString());
                WeightValue = dr.GetDecimal(TenderPositionColumns.WeightValue.ToString());

                PrimaryId = dr.GetInt64(TenderPositionColumns.TenderPositionId.ToString());
                // Loaded without the Quantity setter, so no relay price calculation or betterment
                // update runs while reading.
                LoadProperty(QuantityProperty, dr.CreateQuantityFromDataReader("Quantity"));

                IsExpense = dr.GetBoolean(TenderPositionColumns.IsExpense.ToString());

                // The StockType column is stored inverted, so true in the column means not a stock
                // article; AddInsertParameters writes it back inverted the same way.
                IsStockArticle = !dr.GetBoolean(TenderPositionColumns.StockType.ToString());

                UseMarginCalculation = dr.GetBoolean(TenderPositionColumns.UseMarginCalculation.ToString());
                // Both nullable columns are cast directly, so a database NULL becomes null rather
                // than zero.
                StockPrice = (decimal?)dr.GetValue(TenderPositionColumns.StockPrice.ToString());
                ArticleCountryOfOriginId = (int?)dr.GetValue("ArticleCountryOfOriginId");

                PackageExpenseUnit = dr.CreateQuantityFromDataReader("PackageExpenseUnit");
                MinimumPurchaseOrderQuantity = dr.CreateQuantityFromDataReader("MinimumPurchaseOrderQuantity");
                BuyingPriceBaseQuantity = dr.CreateQuantityFromDataReader("BuyingPriceBaseQuantity");
                SellingPriceBaseQuantity = dr.CreateQuantityFromDataReader("SellingPriceBaseQuantity");
                PurchaseOrderBaseQuantity = dr.CreateQuantityFromDataReader("PurchaseOrderBaseQuantity");

                IsProductionArticle = dr.GetBoolean(TenderPositionColumns.IsProductionArticle.ToString());

                CustomerTextArticleName = dr.GetString("CustomerTextArticleName");
                CustomerTextArticleDescription = dr.GetString("CustomerTextArticleDescription");
                CustomerTextInternText = dr.GetString("CustomerTextInternText");
                CustomerTextTenderPositionText = dr.GetString("CustomerTextTenderPositionText");
                CustomerTextPackingListInvoiceText = dr.GetString("CustomerTextPackingListInvoiceText");
                CustomerTextIndentConfirmationText = dr.GetString("CustomerTextIndentConfirmationText");
                // Language is built by conversion from the stored string; the supplier and own
                // text languages below follow the same pattern.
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
            // Runs only after every column has been assigned.
            CreateLists();
        }
        #endregion

        #region Update und Insert

        /// <summary>
        /// Sets the owner to the tender and writes the row before the children. This way PrimaryId
        /// already holds the new key when betterments and sub-articles are saved, and sub-articles
        /// take this position as their parent.
        /// </summary>
        internal void Insert(SqlConnection cn, Tender tender, TenderPosition parent)
        {
            // the one we know
            OwnerId = tender.TenderId;
            // secure
            ExecuteInsert(cn, tender, parent);
            // Marked old right after the row is written, before the children are saved.
            MarkOld();

            UpdateChildren(cn, tender);
        }

        /// <summary>
        /// Runs the CreateNew command and copies the generated key from the newTenderPosId output
        /// parameter into PrimaryId.
        /// </summary>
        private void ExecuteInsert(SqlConnection cn, Tender tender, TenderPosition parent)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLTenderPosition.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm, tender, parent);
                cm.ExecuteNonQuery();
                PrimaryId = (long)cm.Parameters["newTenderPosId"].Value;
            }
        }

        #region ParameterHinzufügen
        /// <summary>
        /// Binds every persisted field by parameter name for the CreateNew command, so the names
        /// here must match the command's parameters.
        /// </summary>
        private void AddInsertParameters(SqlCommand cm, Tender tender, TenderPosition parent)
        {
            cm.Parameters.AddWithValue("Absolute", Absolute);
            cm.Parameters.AddWithValue("ArticleId", ArticleId);
            cm.Parameters.AddWithValue("ArticleNumber", ArticleNumber);
            cm.Parameters.AddWithValue("BuyingPriceList", BuyingPriceList);
            cm.Parameters.AddWithValue("BuyingPricePosition", BuyingPricePosition);
            cm.Parameters.AddWithValue("ColorId", ColorId);
            cm.Parameters.AddWithValue("DiscountArticle", DiscountArticle);
            cm.Parameters.AddWithValue("DiscountType", SellingPriceDiscountType);
            cm.Parameters.AddWithValue("DiscountValue", SellingPriceDiscountValue);
            cm.Parameters.AddWithValue("EarlyDeliveryDate", EarlyDeliveryDateInternal.DBValue);
            // Derived from the betterment list instead of the HaveBetterment property, so it
            // reflects betterments added or removed since loading.
            cm.Parameters.AddWithValue("HaveBetterment", !(TenderBetterments.Count == 0));
            cm.Parameters.AddWithValue("HaveSubArticle", HaveSubArticle);
            cm.Parameters.AddWithValue("LatestDeliveryDate", LatestDeliveryDateInternal.DBValue);
            cm.Parameters.AddWithValue("LinkArticleColorSizeId", LinkArticleColorSizeId);
            cm.Parameters.AddWithValue("MarginValue", MarginValue);
            cm.Parameters.AddWithValue("MyArticleNumber", MyArticleNumber);
            cm.Parameters.AddWithValue("ArticleWarning", ArticleWarning);
            cm.Parameters.AddWithValue("ArticleNotice", ArticleNotice);
            // A top-level position sends 0. A sub-article sends its parent's key, which already
            // exists because Insert writes the parent row before UpdateChildren.
            cm.Parameters.AddWithValue("ParentArticle", parent == null ? 0 : parent.TenderPositionId);
            cm.Parameters.AddWithValue("PremiumAllowed", PremiumAllowed);
            cm.Parameters.AddWithValue("PrintPosition", PrintPosition);
            cm.Parameters.AddWithValue("PrintPositionOnlyPrice", PrintPositionOnlyPrice);
            // The relay strings are built from the relay collections, not taken from the Relay and
            // RelayEK strings loaded by FetchObject.
            cm.Parameters.AddWithValue("Relay", SellingRelays.GetRelayString());
            cm.Parameters.AddWithValue("RelayComplete", RelayComplete);
            cm.Parameters.AddWithValue("SalePercent", SalePercent);
            cm.Parameters.AddWithValue("SaleTaxId", SaleTaxId);
            cm.Parameters.AddWithValue("SaleTaxIsActive", SaleTaxIsActiv);
            cm.Parameters.AddWithValue("SelfDefined1", SelfDefined1);
            cm.Parameters.AddWithValue("SelfDefined2", SelfDefined2);
            cm.Parameters.AddWithValue("SelfDefined3", SelfDefined3);
            cm.Parameters.AddWithValue("SelfDefined4", SelfDefined4);
            cm.Parameters.AddWithValue("SelfDefined5", SelfDefined5);
            cm.Parameters.AddWithValue("SellingPriceList", SellingPriceList);
            cm.Parameters.AddWithValue("SellingPricePosition", SellingPricePosition);
            cm.Parameters.AddWithValue("ShowBetterment", ShowBetterment);
            cm.Parameters.AddWithValue("SizeId", SizeId);
            cm.Parameters.AddWithValue("SortNumber", SortNumber);
            cm.Parameters.AddWithValue("SupplierId", SupplierId);
            cm.Parameters.AddWithValue("TenderId", tender.TenderId);
            cm.Parameters.AddWithValue("WeightUnitFactor", WeightUnitFactor);
            cm.Parameters.AddWithValue("WeightUnitId", WeightUnitId);
            cm.Parameters.AddWithValue("WeightUnitShow", WeightUnitShow);
            cm.Parameters.AddWithValue("WeightValue", WeightValue);
            cm.Parameters.AddWithValue("IsExpense", IsExpense);
            cm.Parameters.AddWithValue("IsProductionArticle", IsProductionArticle);
            cm.Parameters.AddWithValue("CustomerToAppoint", CustomerToAppoint);
            cm.Parameters.AddWithValue("ToHoldOutForCustomer", ToHoldOutForCustomer);
            cm.Parameters.AddWithValue("IsTemp", IsTemp);
            cm.Parameters.AddWithValue("RelayEK", BuyingRelays.GetRelayString());
            // Inverted back to match the stored StockType convention read in FetchNewObject.
            cm.Parameters.AddWithValue("StockType", IsStockArticle == false);
            cm.Parameters.AddWithValue("BelongsToPosition", BelongsToPosition);
            cm.Parameters.AddWithValue("UseMarginCalculation", UseMarginCalculation);
            cm.Parameters.AddWithValue("PrintBettermentPriceSummary", ReadProperty(PrintPriceSummaryProperty));
            cm.Parameters.AddWithValue("DirectDispatch", DirectDispatch);
            // A missing stock price is sent as DBNull rather than zero; TreeNodeId below is
            // handled the same way.
            cm.Parameters.AddWithValue("StockPrice", StockPrice.HasValue ? (object)StockPrice.Value : DBNull.Value);
            if (FileSystem != null)
            {
                cm.Parameters.AddWithValue("TreeNodeId", FileSystem.TreeNodeId);
            }
            else
            {
                cm.Parameters.AddWithValue("TreeNodeId", DBNull.Value);
            }
            // Registered as an output parameter; the value sent in is the current PrimaryId, and
            // ExecuteInsert reads back the replacement.
            var outputparam = cm.Parameters.AddWithValue("newTenderPosId", PrimaryId);
            outputparam.Direction = ParameterDirection.Output;
            // Reads inside this block skip CSLA read-authorization checks for the properties read
            // below.
            using (base.BypassPropertyChecks)
            {
                cm.Parameters.Add("ArticleCountryOfOriginId", SqlType.Int).Value = ArticleCountryOfOriginId.HasValue
             ? (object)ArticleCountryOfOriginId.Value
             : DBNull.Value;

                // The contact person language is taken from the tender's indent address, so the
                // tender needs a postal address with a language set.
                cm.Parameters.Add("languageContactPersonId", SqlType.VarChar, 15).Value = tender.TenderIndentAddress.PostAddress.Language;
                // Each quantity is written through QuantitySqlConverter under its base name.
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PackageExpenseUnit", PackageExpenseUnit);
                QuantitySqlConverter.FillCommand(cm, "Quantity", Quantity);
                QuantitySqlConverter.FillCommand(cm, "BelongsToQuantityNumerator", BelongsToQuantityNumerator);
                QuantitySqlConverter.FillCommand(cm, "BelongsToQuantityDenominator", BelongsToQuantityDenominator);
                QuantitySqlConverter.FillCommand(cm, "MinimumPurchaseOrderQuantity", MinimumPurchaseOrderQuantity);
                cm.Parameters.Add("BelongsToResultRoundDigits", SqlType.Int).Value = BelongsToResultRoundDigits;
                cm.Parameters.Add("BelongsToQuantityTypeName", SqlType.VarChar, 20).Value = BelongsToQuantityType;
                cm.Parameters.Add("SupplierCurrencyId", SqlType.BigInt).Value = SupplierCurrencyId;
                // The currency factor parameter is given precision 16 and scale 6 explicitly, so
                // it is sent with six decimal places.
                var supplierCurrencyFactor = cm.Parameters.Add("SupplierCurrencyFactor", SqlType.Decimal);
                supplierCurrencyFactor.Value = SupplierCurrencyFactor;
                supplierCurrencyFactor.Precision = 16;
                supplierCurrencyFactor.Scale = 6;
                // A null flag goes out as DBNull, which FetchObject reads back as null.
                cm.Parameters.Add("AutoAddWithUseProductSupplier", SqlType.Bit).Value = AutoAddWithUseProductSupplier.HasValue ? (object)AutoAddWithUseProductSupplier.Value : DBNull.Value;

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

        /// <summary>
        /// Betterments are saved before sub-articles, and both use the same open connection.
        /// </summary>
        private void UpdateChildren(SqlConnection cn, Tender parent)
        {
            TenderBetterments.Update(cn, this, parent);

            subArticles.Update(cn, parent, this);
        }
        #endregion
        #endregion

        #region Factory-Methoden
        /// <summary>
        /// Wraps the reader constructor and marks the result old, so the object is treated as an
        /// existing database row.
        /// </summary>
        internal static TenderPosition GetObject(SafeDataReader dr)
        {
            var pos = new TenderPosition(dr);
            pos.MarkOld();
            return pos;
        }

        /// <summary>
        /// Fetches a new position for an article colour/size through the data portal and sets both
        /// delivery dates to today. A DataPortalException is unwrapped so callers receive the inner
        /// business exception.
        /// </summary>
        internal static TenderPosition GetObject(long linkArticleColorSizeId, Language agentLanguageId,
            Language contactPersonLanguageId, long tenderId, int storageLocationId)
        {
            try
            {
                var pos = DataPortal.Fetch<TenderPosition>(new PositionRowCriteria(linkArticleColorSizeId, agentLanguageId, contactPersonLanguageId, tenderId, storageLocationId));
                pos.MarkNew();
                pos.EarlyDeliveryDateInternal = new PODate(DateTime.Today);
                pos.SetLatestDeliveryDateInternal(new PODate(DateTime.Today));
                return pos;
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Runs DataPortal_Create, so the result has quantity 1, a unique id and an empty
        /// betterment list.
        /// </summary>
        public static TenderPosition NewObject()
        {
            return DataPortal.Create<TenderPosition>();
        }

        #endregion

        #region FormatierungsMethoden

        /// <summary>
        /// Returns this position when the id is its own, otherwise searches the sub-article list.
        /// </summary>
        internal TenderPosition GetPositionByPosition(long id)
        {
            if (TenderPositionId == id) return this;
            return TenderSubArticles.GetPosition(id);
        }

        protected override decimal CalculateSellingPrice()
        {
            // Starts from the discounted position price and adds each betterment's selling price;
            // e.g. 100 with betterments at 10 and 5 gives 115.
            var localSum = SellingPricePositionWithDiscount;
            foreach (var bett in TenderBetterments)
            {
                localSum += bett.SellingPrice;
            }
            return localSum;
        }

        protected decimal CalculateSellingPriceWithTax()
        {
            decimal localSum = CalculateSellingPrice();
            if (SaleTaxIsActiv)
            {
                // Tax is applied to the combined sum, betterments included; e.g. 200 at a
                // SalePercent of 19 gives 200 + 38 = 238. With tax inactive the net sum is
                // returned.
                localSum += localSum*SalePercent/(decimal)100.0;
            }
            return localSum;
        }

        protected override decimal CalculateBuyingPrice()
        {
            // Adds each betterment's buying price to the total buying price of the position.
            var localSum = BuyingPricePositionTotal;
            foreach (var bett in TenderBetterments)
            {
                localSum += bett.BuyingPrice;
            }
            return localSum;
        }

        protected override decimal CalculateBuyingPriceEuro()
        {
            // Same as CalculateBuyingPrice, but uses the euro totals of the position and of each
            // betterment.
            var localSum = BuyingPricePositionTotalEuro;
            foreach (var bett in TenderBetterments)
            {
                localSum += bett.BuyingPriceEuro;
            }
            return localSum;
        }


        /// <summary>
        /// Lets other library code flag this position as new through the protected MarkNew.
        /// </summary>
        internal void MarkAsNew()
        {
            MarkNew();
        }

        public TenderBetterment AddNewTenderBetterment(long linkArticleColorSizeId, Language agentLanguageId,
            Language contactPersonLanguageId, long bettermentPositionId, long bettermentDetailId,
            int storageLocationId, string setupCostDescription, decimal setupCostEK, decimal setupCostVK,
            UnitRatio ratio = null)
        {
            // Delegates all checks and the creation to the main overload, then stores the setup
            // cost description and the buying and selling setup costs on the result.
            var result = AddNewTenderBetterment(linkArticleColorSizeId, agentLanguageId, contactPersonLanguageId,
                bettermentPositionId, bettermentDetailId, storageLocationId, ratio);
            result.SetupCostDescription = setupCostDescription;
            result.SetupCostEK = setupCostEK;
            result.SetupCostVK = setupCostVK;
            return result;
        }

        /// <summary>
        /// Creates a betterment for an article colour/size and attaches it to this position. It
        /// throws when the same combination already exists with a position id below 9000000, when
        /// the position is an expense or production article, or when a piece-priced betterment
        /// would be added to a non-piece article.
        /// </summary>
        public TenderBetterment AddNewTenderBetterment(long linkArticleColorSizeId, Language agentLanguageId,
            Language contactPersonLanguageId, long bettermentPositionId, long bettermentDetailId,
            int storageLocationId, UnitRatio ratio = null)
        {
            if (TenderBetterments.Contains(linkArticleColorSizeId, bettermentPositionId, bettermentDetailId))
            {
                // For ids of 9000000 and up, a duplicate is resolved by adding one per existing
                // betterment with the same colour/size and detail id; e.g. asking for 9000000 with
                // two such betterments yields 9000002.
                if (bettermentPositionId >= 9000000L)
                {
                    foreach (var bettermentItem in TenderBetterments)
                    {
                        if (bettermentItem.LinkArticleColorSizeId == linkArticleColorSizeId &&
                            bettermentItem.BettermentDetailsId == bettermentDetailId)
                        {
                            bettermentPositionId++;
                        }
                    }

                    // After the bump, any id of 9000020 or more raises
                    // CantHandleSoMuchBetterments.
                    if (bettermentPositionId >= 9000020L)
                    {
                        throw new InvalidOperationException("CantHandleSoMuchBetterments");
                    }
                }
                else
                {
                    throw new InvalidOperationException("BettermentAlreadyIn");
                }
            }

            // These checks run after the duplicate check, so a duplicate error is raised before
            // the expense or production error.
            if (IsExpense)
            {
                throw new InvalidOperationException("AddBettermentToExpenseNotPossible");
            }
            if (IsProductionArticle)
            {
                throw new InvalidOperationException("AddBettermentToProductionArticleNotPossible");
            }

            // Set before the betterment is fetched, so the position allows direct dispatch once it
            // has betterments.
            DirectDispatchAllowed = true;

            var newBetterment = TenderBetterment.GetObject(linkArticleColorSizeId, agentLanguageId,
                contactPersonLanguageId, OwnerId, storageLocationId);
            // Compares unit type names. Only a piece betterment combined with a non-piece article
            // is rejected; every other combination passes.
            if (newBetterment.BuyingPriceBaseQuantity.Unit.UnitType == "piece" &&
                BuyingPriceBaseQuantity.Unit.UnitType != "piece")
            {
                throw new InvalidOperationException("PiceBettermentsNotAllowedToAddToNonPiceArticles");
            }

            newBetterment.LatestDeliveryDateFromPosition = LatestDeliveryDateInternal;
            newBetterment.InsertDateForPriceCalculation = InsertDateForPriceCalculation;
            newBetterment.CustomerId = CustomerId;
            newBetterment.PriceGroupSignIdList = PriceGroupSignIdList;
            if (ratio == null)
            {
                // Without an explicit ratio, the betterment is given the position's amount in its
                // own selling unit over the position quantity; e.g. a position of 50 pieces yields
                // 50 in the betterment's unit against 50 pieces.
                newBetterment.RatioToPosition = new UnitRatio(newBetterment.SellingPriceBaseQuantity.CreateNewWithAmount(Quantity.Amount), Quantity);

            }
            else
            {
                newBetterment.RatioToPosition = ratio;
            }
            newBetterment.SetQuantity(Quantity);
            newBetterment.BettermentDetailsId = bettermentDetailId;
            newBetterment.BettermentPositionId = bettermentPositionId;

            // Links the betterment to this position's current PrimaryId.
            newBetterment.ParentPositionId = PrimaryId;

            // In production positions the newest betterment never allows direct dispatch, matching
            // RootId and the removal handling in OnChildChanged.
            if (BelongsToProductionArticle)
            {
                newBetterment.DirectDispatchAllowed = false;
            }

            // The previous last betterment becomes a middle one and may dispatch directly again.
            // The new betterment copies its PrintPositionOnlyPrice, and when both share a supplier
            // the previous one is switched to direct dispatch.
            if (TenderBetterments.Count > 0)
            {
                var tenderBettermentItem = TenderBetterments[TenderBetterments.Count - 1];
                tenderBettermentItem.DirectDispatchAllowed = true;

                newBetterment.PrintPositionOnlyPrice = tenderBettermentItem.PrintPositionOnlyPrice;

                if (tenderBettermentItem.SupplierId == newBetterment.SupplierId)
                {
                    TenderBetterments[TenderBetterments.Count - 1].DirectDispatch = true;
                }
            }
            else
            {
                // With no betterments yet, the position itself switches to direct dispatch when it
                // shares the betterment's supplier.
                if (SupplierId == newBetterment.SupplierId)
                {
                    DirectDispatch = true;
                }
            }

            // The item is added last, after all flags are set. PropertyHasChanged then runs the
            // rules on TenderBettermentsProperty, including the duplicate check, with the new item
            // present.
            TenderBetterments.Add(newBetterment);

            HaveBetterment = true;
            PropertyHasChanged(TenderBettermentsProperty);
            return newBetterment;
        }

        /// <summary>
        /// Adds the customer's default betterment detail at position id 9000000 and storage
        /// location 0, so repeated calls are numbered upward by the duplicate handling.
        /// OwnTextLanguage is passed as the agent language and CustomerTextLanguage as the contact
        /// person language.
        /// </summary>
        public IXmlBetterment AddNewBetterment(long lacsId)
        {
            var betterments = BettermentDetailsSelectionList.GetList(CustomerId);
            var defaultBetterment = betterments.GetDefaultItem();
            var betDetails = BettermentDetails.GetByPrimaryId(defaultBetterment.BettermentDetailsId);
            return AddNewTenderBetterment(lacsId, OwnTextLanguage, CustomerTextLanguage, 9000000L, betDetails.BettermentDetailsId, 0, null);
        }

        /// <summary>
        /// Reacts to property changes on single betterments and to changes of the betterment
        /// collection, after the base handling.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            if (e.ChildObject is TenderBetterment)
            {
                var childObject = e.ChildObject as TenderBetterment;
                if (childObject.Parent is TenderBettermentList && e.PropertyChangedArgs != null)
                {
                    var bettermentItem = childObject.Parent as TenderBettermentList;
                    // With exactly one betterment, its PrintPositionOnlyPrice is copied up to the
                    // position. The rule registered on PrintPositionOnlyPrice then sets the same
                    // value on the betterments.
                    if (e.PropertyChangedArgs.PropertyName == "PrintPositionOnlyPrice" &&
                        bettermentItem != null &&
                        bettermentItem.Count == 1)
                    {
                        //nur 1 Zeile
                        var newBetterment = bettermentItem[0];
                        if (newBetterment != null)
                        {
                            PrintPositionOnlyPrice = newBetterment.PrintPositionOnlyPrice;
                        }
                    }
                    // Turns the price summary on as soon as any betterment asks not to be printed
                    // when a summary exists. This handler never switches it off.
                    if (e.PropertyChangedArgs.PropertyName == "DoNotPrintIfPriceSummaryOnPosition" &&
                        PrintPriceSummary == false &&
                        bettermentItem != null)
                    {
                        //Preiszusammenfassung aktivieren wenn die Option auf der Zeile gesetzt wird. 
                        foreach (var betItem in bettermentItem)
                        {
                            if (betItem.DoNotPrintIfPriceSummaryOnPosition)
                            {
                                PrintPriceSummary = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Handles changes of the collection itself. A removal from a production position
            // re-allows direct dispatch on all remaining betterments except the last, which loses
            // it. With no betterments left, the position itself drops direct dispatch.
            if (e.ChildObject == TenderBetterments && e.CollectionChangedArgs != null)
            {
                // Hier muss beim Löschen von Veredelungen dafür gesorgt werde, dass die verbliebene Letzte nicht mehr als DD anzeigt wird . Aber nur, wenn es Produktartikel war.
                // ggf Direktlieferung auch zurücksetzen.
                if (e.CollectionChangedArgs.Action == NotifyCollectionChangedAction.Remove &&
                    BelongsToProductionArticle)
                {
                    if (TenderBetterments.Count == 0)
                    {
                        DirectDispatch = false;
                        DirectDispatchAllowed = false;

                    }
                    else
                    {
                        foreach (var aBetterment in TenderBetterments)
                        {
                            aBetterment.DirectDispatchAllowed = true;
                        }
                        TenderBetterments[TenderBetterments.Count - 1].DirectDispatch = false;
                        TenderBetterments[TenderBetterments.Count - 1].DirectDispatchAllowed = false;
                    }


                }

                // Every collection change, not only removals, re-runs the rules on the betterment
                // list.
                PropertyHasChanged(TenderBettermentsProperty);
            }
        }

        /// <summary>
        /// Resets the discount, then for discountable articles keeps the highest value among
        /// applicable tender discounts. An ArticleGroupId of 0 applies to all articles; other
        /// entries apply only when the position is linked to that group. E.g. a general 3 and a
        /// matching group 5 leave 5.
        /// </summary>
        public void SetDiscount(TenderDiscountList tenderDiscountList)
        {
            SellingPriceDiscountValue = 0.0M;
            if (DiscountArticle == false)
            {
                return;
            }
            foreach (var td in tenderDiscountList)
            {
                var discountValue = 0.0M;
                if (td.ArticleGroupId == 0L)
                {
                    discountValue = GetDiscountValue(td);
                }
                else
                {
                    foreach (var link in LinkTenderArticleGroups)
                    {
                        if (td.ArticleGroupId == link.ArticleGroupId)
                        {
                            discountValue = GetDiscountValue(td);
                        }
                    }
                }
                // Only a strictly higher value replaces the current one, so an article matching no
                // discount ends at 0.
                if (discountValue > SellingPriceDiscountValue)
                {
                    SellingPriceDiscountValue = discountValue;
                }
            }
        }

        /// <summary>
        /// All four bounds must hold, and a limit of zero means no limit on that side. E.g. Min 10,
        /// Max 0 units and 12 units passes the unit check; the order value is then checked the same
        /// way against the position total.
        /// </summary>
        private decimal GetDiscountValue(TenderDiscount tenderDiscount)
        {
            var result = 0.0M;
            var currentAmount = Quantity/SellingPriceBaseQuantity;
            if (currentAmount >= tenderDiscount.OrderAmountOfUnitsMin || tenderDiscount.OrderAmountOfUnitsMin == 0)
            {
                if (currentAmount <= tenderDiscount.OrderAmountOfUnitsMax || tenderDiscount.OrderAmountOfUnitsMax == 0)
                {
                    if (SellingPricePositionTotal >= (decimal)tenderDiscount.OrderValueMin ||
                        tenderDiscount.OrderValueMin == 0)
                    {
                        if (SellingPricePositionTotal <= (decimal)tenderDiscount.OrderValueMax ||
                            tenderDiscount.OrderValueMax == 0)
                        {
                            result = (decimal)tenderDiscount.Value;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Recalculates the position prices first, then passes the latest delivery date to each
        /// betterment and recalculates its prices with its own quantity.
        /// </summary>
        protected override void SetLatestDeliveryDateToBetterments()
        {
            CalculatePricesFromRelays(Quantity);
            foreach (var tenderBerterment in TenderBetterments)
            {
                tenderBerterment.LatestDeliveryDateFromPosition = LatestDeliveryDateInternal;
                tenderBerterment.CalculatePricesFromRelays(tenderBerterment.Quantity);
            }
        }

        #endregion



        #region IDisposable Support

        /// <summary>
        /// Disposes the betterment and sub-article lists only on the first explicit dispose;
        /// base.Dispose runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (TenderBetterments != null)
                    {
                        TenderBetterments.Dispose();
                    }
                    if (subArticles != null)
                    {
                        subArticles.Dispose();
                    }
                }
            }
            disposedValue = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Copies the base content from an indent position, then the two fields this class adds.
        /// The target's SyncArticleText setter still applies its SyncArticleTextAllowed check.
        /// </summary>
        public virtual void CopyContent<TX>(IndentPosition source, TenderPosition target) where TX : POPositionBase<TX>
        {
            base.CopyContent<IndentPosition>(source, target);
            using (base.BypassPropertyChecks)
            {
                target.AutoAddWithUseProductSupplier = source.AutoAddWithUseProductSupplier;
                target.SyncArticleText = source.SyncArticleText;
            }
        }

        #endregion

        #region TreeNodeFileSystem

        /// <summary>
        /// Fetches the file system only when a tree node key was read. Otherwise FileSystem keeps
        /// its current value.
        /// </summary>
        public void LoadTreeNode()
        {
            if (fileSystemId != Guid.Empty)
            {
                LoadProperty(FileSystemProperty, TenderPositionFileSystem.FetchTenderPositionFileSystem(fileSystemId, this));
            }
        }

        #endregion TreeNodeFileSystem

        /// <summary>
        /// Loads a fresh position for the selected colour/size with this position's languages, its
        /// tender and storage location 1, and passes it to ChangeColorSize.
        /// IsPositionLockedForChanges is always true here, so the early return is not taken.
        /// </summary>
        public void ChangeColorSizeOfPosition(ColorSizeChangeParameter colorSizeChangeObject)
        {
            if (IsPositionLockedForChanges == false)
            {
                return;
            }

            var newpos = GetObject(colorSizeChangeObject.SelectedLinkArticleColorSizeId, OwnTextLanguage, CustomerTextLanguage,
                OwnerId, 1);
            ChangeColorSize(colorSizeChangeObject, newpos);
        }

        /// <summary>
        /// Applies only to auto-added positions held in a TenderPositionList. It finds the position
        /// named by BelongsToPosition and returns that position's article text plus the unit
        /// amounts of its selling and buying relays. It returns null when a step does not apply or
        /// the parent has no relays.
        /// </summary>
        public ParentInfo GetParentInfo()
        {
            if (AutoAddWithUseProductSupplier.HasValue == false)
            {
                return null;
            }

            var parentCollection = Parent as TenderPositionList;
            if (parentCollection == null)
            {
                return null;
            }

            var parentPos = parentCollection.GetPosition(BelongsToPosition);
            if (parentPos.SellingRelays.Count == 0 && parentPos.BuyingRelays.Count == 0)
            {
                return null;
            }

            var parentinfo = new ParentInfo();
            parentinfo.ProductName = parentPos.ArticleText1;

            foreach (var rel in parentPos.SellingRelays)
            {
                parentinfo.SellingAmountOfUnits.Add(rel.AmountOfUnits);
            }

            foreach (var rel in parentPos.BuyingRelays)
            {
                parentinfo.BuyingAmountOfUnits.Add(rel.AmountOfUnits);
            }

            return parentinfo;

        }

        /// <summary>
        /// Drops notifications for the listed CSLA status properties entirely, so they never reach
        /// the base handler. For any other property, after the base call, enabling SyncArticleText
        /// or changing the customer article name or description runs DoSyncArticleText while
        /// syncing is on.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            var bypassPropeties = new List<string>
            {
                "IsSelfValid",
                "IsValid",
                "IsSavable",
                "IsNew",
                "IsSelfDirty",
                "IsDirty"
            };
            if (bypassPropeties.Contains(propertyName))
            {
                return;
            }
            base.OnPropertyChanged(propertyName);

            if (propertyName == SyncArticleTextProperty.Name && SyncArticleText)
            {
                DoSyncArticleText();
            }

            if (propertyName == CustomerTextArticleNameProperty.Name && SyncArticleText)
            {
                DoSyncArticleText();
            }

            if (propertyName == CustomerTextArticleDescriptionProperty.Name && SyncArticleText)
            {
                DoSyncArticleText();
            }
        }

        #region RuleClasses

        /// <summary>
        /// Copies the position's PrintPositionOnlyPrice to every betterment. List-changed events
        /// are off during the loop so the bulk update raises no per-item list notifications, and
        /// they are switched back on afterwards.
        /// </summary>
        private class PrintPositionOnlyPriceChangedRule : Csla.Rules.BusinessRule
        {
            public PrintPositionOnlyPriceChangedRule(IPropertyInfo primaryProperty)
              : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { primaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var tenderPosition = context.Target as TenderPosition;
                if (tenderPosition == null)
                {
                    return;
                }
                tenderPosition.TenderBetterments.RaiseListChangedEvents = false;
                foreach (var betterment in tenderPosition.TenderBetterments)
                {
                    betterment.PrintPositionOnlyPrice = tenderPosition.PrintPositionOnlyPrice;
                }
                tenderPosition.TenderBetterments.RaiseListChangedEvents = true;
            }
        }

        /// <summary>
        /// Finds betterments that occur more than once with the same colour/size, position id and
        /// detail id. Ids from 9000000 up move to the first id in 9000000 to 9000020 that differs
        /// from their own and is unused. An id of 9000020 or more afterwards throws. Lower ids add
        /// an error on the betterment list.
        /// </summary>
        private class TenderPositionCheckCheckBettermentsRule : Csla.Rules.BusinessRule
        {
            public TenderPositionCheckCheckBettermentsRule(IPropertyInfo primaryProperty)
              : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { primaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var tenderposition = context.Target as TenderPosition;
                if (tenderposition == null)
                {
                    return;
                }

                foreach (var tb in tenderposition.TenderBetterments)
                {
                    var numhits = tenderposition.TenderBetterments.CountItems(tb.LinkArticleColorSizeId, tb.BettermentPositionId, tb.BettermentDetailsId);
                    if (numhits > 1)
                    {
                        if (tb.BettermentPositionId >= 9000000L)
                        {
                            for (int pos = 9000000; pos <= 9000020; pos++)
                            {
                                if (tb.BettermentPositionId != pos &&
                                    tenderposition.TenderBetterments.Contains(tb.LinkArticleColorSizeId, pos, tb.BettermentDetailsId) == false)
                                {
                                    tb.BettermentPositionId = pos;
                                    break;
                                }
                            }

                            if (tb.BettermentPositionId >= 9000020L)
                            {
                                throw new InvalidOperationException("CantHandleSoMuchBetterments");
                            }

                        }
                        else
                        {
                            // The error text is looked up through the translator service of the
                            // current rules context.
                            var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                            var errorMessage = translator.GetLanguageString("OneOrMoreBettermentDoubles");
                            context.AddErrorResult(PrimaryProperty, errorMessage);
                        }
                    }

                }

            }
        }

        #endregion
    }
}
