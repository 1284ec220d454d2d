/*
 * Models one betterment attached to an order position as a CSLA child object, holding article,
 * color, size, supplier, price, setup cost and delivery data. Values come from a SafeDataReader
 * through GetObject and FetchObject, or start empty through NewObject. PrepareInsert/PostInsert
 * and PrepareUpdate write them back, with the owning position passed in as parent and its
 * PrimaryId stored as the position id. Only the total buying price is persisted; the
 * per-base-quantity price is derived back from it on load, so OrderedAmount,
 * BuyingPriceBaseQuantity and IsExisting must be set first. An 8-byte timestamp read on fetch goes
 * into each update as the row version and is refreshed from output parameters, and IsExisting both
 * zeroes BuyingPrice and makes the price setters ignore writes.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;
using System.Text;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    /// <summary>
    /// Represents an betterment of a position
    /// </summary>
    [Serializable]
    public class OrderBetterment : POChildBase<OrderBetterment>
    {
        #region Attributes

        /// <summary>
        /// Row version of the database record, sized for SQL Server's 8-byte timestamp. FetchObject
        /// fills it and PostInsert replaces it. PrepareUpdate sends it as the version the object
        /// was read with and registers an output slot for the new one.
        /// </summary>
        private byte[] _timestamp = new byte[8];

        // For special purpose such as print output we need to know in which language class properties should be represent.
        // Because a lot of class properties are taken from other business classes and also must work in XMLSchema generation where language is undefined, 
        // it's impossible knowing the right language at run time. So language code should be set from within.
        private Language _showLanguage = Language.DefaultLanguage;

        #endregion


        #region Business Methods

        #region Properties


        /// <summary>
        /// The setter is private and only FetchObject assigns it. Insert and update take the
        /// position id from the parent passed in, not from this property.
        /// </summary>
        private static readonly PropertyInfo<long> OrderPositionIdProperty = RegisterProperty<long>(p => p.OrderPositionId);
        /// <summary>
        /// Id of the position (e.g. 483736)
        /// </summary>
        public long OrderPositionId
        {
            get { return GetProperty(OrderPositionIdProperty); }
            private set { SetProperty(OrderPositionIdProperty, value); }
        }


        /// <summary>
        /// Persisted as-is on insert and update. Nothing in this class uses it to look up or check
        /// the article, color or size values stored alongside it.
        /// </summary>
        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        /// <summary>
        /// Id of Formerly Article-Color-Size combination
        /// </summary>
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }


        private static readonly PropertyInfo<Quantity> OrderedAmountProperty = RegisterProperty<Quantity>(p => p.OrderedAmount);
        /// <summary>
        /// The number of articles that the customer wants
        /// </summary>
        public Quantity OrderedAmount
        {
            get { return GetProperty(OrderedAmountProperty); }
            set { SetProperty(OrderedAmountProperty, value); }
        }


        /// <summary>
        /// Read from and written to the "DeliveredQuantity" columns through QuantitySqlConverter.
        /// The setter is internal, so only this assembly changes it.
        /// </summary>
        private static readonly PropertyInfo<Quantity> DeliveredAmountProperty = RegisterProperty<Quantity>(p => p.DeliveredAmount);
        /// <summary>
        /// The number of articles that have been delivered already. They are represented as full packes
        /// </summary>
        public Quantity DeliveredAmount
        {
            get { return GetProperty(DeliveredAmountProperty); }
            internal set { SetProperty(DeliveredAmountProperty, value); }
        }


        /// <summary>
        /// Holds the price for one BuyingPriceBaseQuantity, not for one article and not for the
        /// whole order. BuyingPriceTotal scales it up by the ordered amount.
        /// </summary>
        private static readonly PropertyInfo<decimal> BuyingPricePositionProperty = RegisterProperty<decimal>(p => p.BuyingPricePosition);
        /// <summary>
        /// The buying price, per <see cref="BuyingPriceBaseQuantity" /> articles in this position
        /// </summary>
        public decimal BuyingPricePosition
        {
            get { return GetProperty(BuyingPricePositionProperty); }
            set
            {
                // For an existing betterment the write is silently dropped. The property then
                // keeps whatever value it already had, which is the default 0 after a fetch,
                // because BuyingPriceTotal's setter is blocked the same way.
                if (!IsExisting) SetProperty(BuyingPricePositionProperty, value);
            }
        }


        /// <summary>
        /// Kept as PODate so that insert and update can send its DBValue. EarlyDeliveryDate is the
        /// DateTime view over this property.
        /// </summary>
        private static readonly PropertyInfo<PODate> EarlyDeliveryDateInternalProperty = RegisterProperty<PODate>(p => p.EarlyDeliveryDateInternal);
        /// <summary>
        /// The earliest date as database object
        /// </summary>
        public PODate EarlyDeliveryDateInternal
        {
            get { return GetProperty(EarlyDeliveryDateInternalProperty); }
            set { SetProperty(EarlyDeliveryDateInternalProperty, value); }
        }


        private static readonly PropertyInfo<PODate> LatestDeliveryDateInternalProperty = RegisterProperty<PODate>(p => p.LatestDeliveryDateInternal);
        /// <summary>
        /// The latest date as database object
        /// </summary>
        public PODate LatestDeliveryDateInternal
        {
            get { return GetProperty(LatestDeliveryDateInternalProperty); }
            set { SetProperty(LatestDeliveryDateInternalProperty, value); }
        }


        /// <summary>
        /// Divisor in BuyingPriceTotal. AddBusinessRules attaches a positive-quantity rule to it,
        /// so zero or negative values show up as broken rules rather than being rejected by the
        /// setter.
        /// </summary>
        private static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);
        /// <summary>
        /// How many articles should this betterment be for
        /// </summary>
        public Quantity BuyingPriceBaseQuantity
        {
            get { return GetProperty(BuyingPriceBaseQuantityProperty); }
            set { SetProperty(BuyingPriceBaseQuantityProperty, value); }
        }


        /// <summary>
        /// Only stored and persisted through the "RatioToPosition" converter columns. No
        /// calculation in this class reads it.
        /// </summary>
        private static readonly PropertyInfo<UnitRatio> RatioToPositionProperty = RegisterProperty<UnitRatio>(p => p.RatioToPosition);
        /// <summary>
        /// Describes the quantity ratio between the position and the betterment
        /// </summary>
        public UnitRatio RatioToPosition
        {
            get { return GetProperty(RatioToPositionProperty); }
            set { SetProperty(RatioToPositionProperty, value); }
        }


        /// <summary>
        /// Kept as free text, unlike the decimal setup costs. It is passed to the database
        /// unchanged.
        /// </summary>
        private static readonly PropertyInfo<string> RelayEKProperty = RegisterProperty<string>(p => p.RelayEK);
        /// <summary>
        /// The relay-purchase-price, that has been set by the customer 
        /// </summary>
        public string RelayEK
        {
            get { return GetProperty(RelayEKProperty); }
            set { SetProperty(RelayEKProperty, value); }
        }


        private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);
        /// <summary>
        /// The article number of the base article
        /// </summary>
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            internal set { SetProperty(ArticleNumberProperty, value); }
        }


        private static readonly PropertyInfo<string> MyArticleNumberProperty = RegisterProperty<string>(p => p.MyArticleNumber);
        /// <summary>
        /// My article number of the base article
        /// </summary>
        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            internal set { SetProperty(MyArticleNumberProperty, value); }
        }


        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);
        /// <summary>
        /// The name of the base article
        /// </summary>
        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            internal set { SetProperty(ArticleNameProperty, value); }
        }


        private static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);
        /// <summary>
        /// The size id of the size
        /// </summary>
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            internal set { SetProperty(SizeIdProperty, value); }
        }
        

        private static readonly PropertyInfo<string> SizeNameProperty = RegisterProperty<string>(p => p.SizeName);
        /// <summary>
        /// The size name of the size
        /// </summary>
        public string SizeName
        {
            get { return GetProperty(SizeNameProperty); }
            internal set { SetProperty(SizeNameProperty, value); }
        }


        private static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);
        /// <summary>
        /// The color id of the color
        /// </summary>
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            internal set { SetProperty(ColorIdProperty, value); }
        }
        

        private static readonly PropertyInfo<string> ColorNameProperty = RegisterProperty<string>(p => p.ColorName);
        /// <summary>
        /// The color name of the color
        /// </summary>
        public string ColorName
        {
            get { return GetProperty(ColorNameProperty); }
            internal set { SetProperty(ColorNameProperty, value); }
        }


        private static readonly PropertyInfo<string> WhoIsTheSupplierProperty = RegisterProperty<string>(p => p.WhoIsTheSupplier);
        /// <summary>
        /// Who you get the article from
        /// </summary>
        public string WhoIsTheSupplier
        {
            get { return GetProperty(WhoIsTheSupplierProperty); }
            set { SetProperty(WhoIsTheSupplierProperty, value); }
        }


        /// <summary>
        /// Controls pricing. When true, BuyingPrice returns 0, and both BuyingPricePosition and
        /// BuyingPriceTotal ignore assignments. FetchObject sets it before BuyingPriceTotal, so the
        /// stored total of an existing betterment is not turned back into a position price.
        /// </summary>
        private static readonly PropertyInfo<bool> IsExistingProperty = RegisterProperty<bool>(p => p.IsExisting);
        /// <summary>
        /// Is the betterment an existing one (no extra costs; configurations can be changed)
        /// </summary>
        public bool IsExisting
        {
            get { return GetProperty(IsExistingProperty); }
            internal set { SetProperty(IsExistingProperty, value); }
        }


        /// <summary>
        /// Key for BettermentDetails.GetByPrimaryId. BettermentDetailsObject and every detail-text
        /// property below resolve through it.
        /// </summary>
        private static readonly PropertyInfo<long> BettermentDetailsIdProperty = RegisterProperty<long>(p => p.BettermentDetailsId);
        /// <summary>
        /// The id of the betterment-details
        /// </summary>
        public long BettermentDetailsId
        {
            get { return GetProperty(BettermentDetailsIdProperty); }
            internal set { SetProperty(BettermentDetailsIdProperty, value); }
        }


        /// <summary>
        /// Key looked up in BettermentPositionList by BettermentPositionObject.
        /// </summary>
        private static readonly PropertyInfo<long> BettermentPositionIdProperty = RegisterProperty<long>(p => p.BettermentPositionId);
        /// <summary>
        /// The id of the tender-betterment-position
        /// </summary>
        public long BettermentPositionId
        {
            get { return GetProperty(BettermentPositionIdProperty); }
            internal set { SetProperty(BettermentPositionIdProperty, value); }
        }


        private static readonly PropertyInfo<string> SetupCostDescriptionProperty = RegisterProperty<string>(p => p.SetupCostDescription);
        /// <summary>
        /// The setup costs description, (e.g. for printing plates)
        /// </summary>
        public string SetupCostDescription
        {
            get { return GetProperty(SetupCostDescriptionProperty); }
            set { SetProperty(SetupCostDescriptionProperty, value); }
        }


        /// <summary>
        /// Added to BuyingPriceTotal in BuyingPrice for betterments that are not existing ones.
        /// </summary>
        private static readonly PropertyInfo<decimal> SetupCostEKProperty = RegisterProperty<decimal>(p => p.SetupCostEK);
        /// <summary>
        /// The buying setup costs
        /// </summary>
        public decimal SetupCostEK
        {
            get { return GetProperty(SetupCostEKProperty); }
            set { SetProperty(SetupCostEKProperty, value); }
        }
        

        private static readonly PropertyInfo<decimal> SetupCostVKProperty = RegisterProperty<decimal>(p => p.SetupCostVK);
        /// <summary>
        /// The selling setup costs
        /// </summary>
        public decimal SetupCostVK
        {
            get { return GetProperty(SetupCostVKProperty); }
            set { SetProperty(SetupCostVKProperty, value); }
        }


        private static readonly PropertyInfo<string> ArticleDescriptionProperty = RegisterProperty<string>(p => p.ArticleDescription);
        /// <summary>
        /// The customer description
        /// </summary>
        public string ArticleDescription
        {
            get { return GetProperty(ArticleDescriptionProperty); }
            set { SetProperty(ArticleDescriptionProperty, value); }
        }


        private static readonly PropertyInfo<string> ArticleOrderTextProperty = RegisterProperty<string>(p => p.ArticleOrderText);
        /// <summary>
        /// The customer order text
        /// </summary>
        public string ArticleOrderText
        {
            get { return GetProperty(ArticleOrderTextProperty); }
            set { SetProperty(ArticleOrderTextProperty, value); }
        }

        #region Calculated Common Properties

        /// <summary>
        /// The ID of this object. Due to OrderPosition should have a one-to-many-relationship to orderbetterment, it can be equal to MasterID
        /// </summary>
        public long OrderBettermentId
        {
            // Alias of PrimaryId. On a new object it holds the value set by CreateUniqueId in
            // NewObject until PostInsert overwrites it with the id the database returns.
            get { return PrimaryId; }
        }


        #endregion

        #region Calculated Selling Properties

        /// <summary>
        /// The total buying price as sum for all <see cref="OrderedAmount"/> articles in this position
        /// </summary>
        public decimal BuyingPriceTotal
        {
            // Total = price per base quantity × (ordered ÷ base quantity). For example, a price of
            // 2.50 per 10 pieces with 100 ordered gives 100 / 10 = 10 and 2.50 × 10 = 25.00,
            // assuming both quantities are in the same unit.
            get { return BuyingPricePosition * (OrderedAmount / BuyingPriceBaseQuantity); }
            set
            {
                // Reverses the getter to store a per-base-quantity price. For example, 25.00 for
                // 100 ordered at base 10 gives 25.00 / 10 = 2.50. Nothing changes when the ordered
                // amount is 0 or the betterment is an existing one.
                if (OrderedAmount.Amount != 0 && !IsExisting)
                {
                    decimal baseQuantityCount = OrderedAmount / BuyingPriceBaseQuantity;
                    // Guards the division. A quotient of zero stores a price of 0 instead of
                    // throwing.
                    if (baseQuantityCount != decimal.Zero)
                        BuyingPricePosition = value / baseQuantityCount;
                    else
                        BuyingPricePosition = 0;
                }
            }
        }


        /// <summary>
        /// The buying price for this position, including additional setup add
        /// </summary>
        public decimal BuyingPrice
        {
            get
            {
                // Existing betterments cost nothing here. Otherwise the result is the scaled total
                // plus the buying setup cost, e.g. 25.00 + 40.00 = 65.00.
                if (IsExisting)
                    return 0;
                else
                    return BuyingPriceTotal + SetupCostEK;
            }
        }


        /// <summary>
        /// The earliest delivery date
        /// </summary>
        public DateTime EarlyDeliveryDate
        {
            get { return EarlyDeliveryDateInternal.Date; }
            // Wraps the DateTime in a new PODate, so the change goes through the registered
            // property and is persisted from EarlyDeliveryDateInternal.
            set { EarlyDeliveryDateInternal = new PODate(value); }
        }


        /// <summary>
        /// The latest delivery date
        /// </summary>
        public DateTime LatestDeliveryDate
        {
            get { return LatestDeliveryDateInternal.Date; }
            // Same wrapping as EarlyDeliveryDate, writing into LatestDeliveryDateInternal.
            set { LatestDeliveryDateInternal = new PODate(value); }
        }

        #endregion

        #region Calculated Buying Properties

        /// <summary>
        /// The buying price per single article
        /// </summary>
        public decimal BuyingPriceSingle
        {
            get
            {
                // Returns the stored price per BuyingPriceBaseQuantity unchanged. It matches a
                // one-article price only when that base quantity is a single article.
                return BuyingPricePosition;
            }
        }


        /// <summary>
        /// Returns the object to the bettermentdetail
        /// </summary>
        public BettermentDetails BettermentDetailsObject
        {
            get
            {
                // Calls GetByPrimaryId on every access. Each of the detail properties below
                // therefore performs its own lookup by BettermentDetailsId.
                return BettermentDetails.GetByPrimaryId(BettermentDetailsId);
            }
        }


        /// <summary>
        /// The name of the betterment (e.g. embroidery)
        /// </summary>
        public string BettermentDetailName
        {
            get
            {
                return BettermentDetailsObject.BettermentTypeName;
            }
        }


        /// <summary>
        /// The available colors of the betterment (e.g. 15 color embroidery)
        /// </summary>
        public string BettermentDetailColors
        {
            get
            {
                return BettermentDetailsObject.Colors;
            }
        }


        /// <summary>
        /// The available size of the logo
        /// </summary>
        public string FormatDetails
        {
            get { return BettermentDetailsObject.Format; }
        }


        /// <summary>
        /// Description of the version
        /// </summary>
        public string FreeTextDetails
        {
            get { return BettermentDetailsObject.BettermentPositionText; }
        }


        /// <summary>
        /// Some additional text the customer need to know
        /// </summary>
        public string DetailsNotice
        {
            get { return BettermentDetailsObject.BettermentDetailsNotice; }
        }


        /// <summary>
        /// The betterment position
        /// </summary>
        public BettermentPosition BettermentPositionObject
        {
            get
            {
                // Loads the list with GetList(true) on each access and then picks the entry
                // matching BettermentPositionId.
                BettermentPositionList bettermentPositions = BettermentPositionList.GetList(true);
                BettermentPosition bettermentPosition = bettermentPositions.GetItem(BettermentPositionId);
                // Stamps this betterment's display language onto the returned item, so its texts
                // follow the language set on this object rather than the default.
                bettermentPosition.ShowLanguage = ShowLanguage;
                return bettermentPosition;
            }
        }

        /// <summary>
        /// Internal only. In this class its value is read solely to pass on to
        /// BettermentPositionObject, and it is not persisted.
        /// </summary>
        internal Language ShowLanguage
        {
            get { return _showLanguage; }
            set { _showLanguage = value; }
        }

        #endregion

        #endregion

        #endregion


        #region Database Connect


#pragma warning disable 169
        /// <summary>
        /// RunLocal makes CSLA run this factory in the calling process instead of sending it
        /// through the data portal.
        /// </summary>
        [RunLocal]
        public static OrderBetterment NewObject()
        {
            OrderBetterment obj = new OrderBetterment();
            // Assigns the provisional primary id before the rules run, so the new object is
            // identifiable even before it is saved.
            obj.CreateUniqueId();
            // Runs the rules once on the fresh object. A base quantity that is still empty is
            // reported as broken right away instead of after the first edit.
            obj.CheckValidationRules();
            return obj;
        }


        /// <summary>
        /// Private, so outside code creates instances through NewObject or GetObject.
        /// </summary>
        private OrderBetterment()
        {
        }


        /// <summary>
        /// Internal factory for loading from a reader that is already positioned on a row. The
        /// reader is handed to the base constructor.
        /// </summary>
        internal static OrderBetterment GetObject(SafeDataReader dr)
        {
            return new OrderBetterment(dr);
        }


        private OrderBetterment(SafeDataReader dr)
            : base(dr)
        {
        }
#pragma warning restore 169

        #endregion


        #region Common

        /// <summary>
        /// Base rules are registered first, then the quantity checks with priority 0. The ordered
        /// amount must be non-negative and the price base quantity must be positive.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(OrderedAmountProperty) { Priority = 0 });
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(OrderedAmountProperty) { Priority = 0 });
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(BuyingPriceBaseQuantityProperty) { Priority = 0 });
        }


        protected override void FetchObject(SafeDataReader dr)
        {
            // BypassPropertyChecks lets the loaded values be assigned without triggering
            // authorization or rule checks for each one.
            using (BypassPropertyChecks)
            {
                // Quantities are built by QuantitySqlConverter from column-name prefixes rather
                // than from OrderBettermentColumns. These names must match the ones used with
                // FillCommand in insert and update.
                BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BuyingPriceBaseQuantity");
                RatioToPosition = QuantitySqlConverter.CreateRatioFromDataReader(dr, "RatioToPosition");
                SetupCostDescription = dr.GetString(OrderBettermentColumns.SetupCostDescription.ToString());
                SetupCostEK = dr.GetDecimal(OrderBettermentColumns.SetupCostEK.ToString());
                SetupCostVK = dr.GetDecimal(OrderBettermentColumns.SetupCostVK.ToString());
                ArticleName = dr.GetString(OrderBettermentColumns.ArticleName.ToString());
                ArticleNumber = dr.GetString(OrderBettermentColumns.ArticleNumber.ToString());
                BettermentDetailsId = dr.GetInt64(OrderBettermentColumns.DetailsId.ToString());
                BettermentPositionId = dr.GetInt64(OrderBettermentColumns.BettermenpositionId.ToString());
                ColorId = dr.GetInt64(OrderBettermentColumns.ColorId.ToString());
                ColorName = dr.GetString(OrderBettermentColumns.ColorName.ToString());
                DeliveredAmount = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "DeliveredQuantity");
                EarlyDeliveryDateInternal = dr.GetPODate(OrderBettermentColumns.EarlyDeliveryDate.ToString());
                // Set before BuyingPriceTotal at the end of this block, because that setter does
                // nothing when IsExisting is true.
                IsExisting = dr.GetBoolean(OrderBettermentColumns.IsExisting.ToString());
                LatestDeliveryDateInternal = dr.GetPODate(OrderBettermentColumns.LatestDeliveryDate.ToString());
                LinkArticleColorSizeId = dr.GetInt64(OrderBettermentColumns.LinkArticleColorSizeId.ToString());
                MyArticleNumber = dr.GetString(OrderBettermentColumns.MyArticleNumber.ToString());
                OrderPositionId = dr.GetInt64(OrderBettermentColumns.OrderPositionId.ToString());
                // Must come before the BuyingPriceTotal assignment. A zero ordered amount makes
                // that setter skip, leaving BuyingPricePosition at its default.
                OrderedAmount = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "OrderedQuantity");
                PrimaryId = dr.GetInt64(OrderBettermentColumns.OrderBettermentId.ToString());
                SizeId = dr.GetInt64(OrderBettermentColumns.SizeId.ToString());
                SizeName = dr.GetString(OrderBettermentColumns.SizeName.ToString());
                // A direct cast of the column value. The column is expected to hold a byte array.
                _timestamp = (byte[])dr[OrderBettermentColumns.TIMESTAMP.ToString()];
                WhoIsTheSupplier = dr.GetString(OrderBettermentColumns.WhoIsTheSupplier.ToString());
                ArticleDescription = dr.GetString(OrderBettermentColumns.ArticleDescription.ToString());
                ArticleOrderText = dr.GetString(OrderBettermentColumns.ArticleOrderText.ToString());
                RelayEK = dr.GetString(OrderBettermentColumns.RelayEK.ToString());
                // Kept last because the setter divides the stored total by OrderedAmount /
                // BuyingPriceBaseQuantity to recover BuyingPricePosition. Moving it above those
                // assignments would compute the price from unset quantities.
                BuyingPriceTotal = dr.GetDecimal(OrderPositionColumns.BuyingPriceTotal.ToString());
            }
        }

        #endregion


        #region Insert

        protected override void PrepareInsert<T>(SqlCommand cm, T parent)
        {
            // Loads the command definition for the insert before any parameters are added.
            SQLOrderBetterment.CreateNew.PrepareSqlCommand(cm);
            using (BypassPropertyChecks)
            {
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.ArticleName), ArticleName);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.ArticleNumber), ArticleNumber);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.BettermenpositionId), BettermentPositionId);
                // The derived total is what gets stored, not BuyingPricePosition. FetchObject
                // rebuilds the position price from this value.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.BuyingPriceTotal), BuyingPriceTotal);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.ColorId), ColorId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.ColorName), ColorName);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.DetailsId), BettermentDetailsId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.EarlyDeliveryDate), EarlyDeliveryDateInternal.DBValue);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.IsExisting), IsExisting);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.LatestDeliveryDate), LatestDeliveryDateInternal.DBValue);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.LinkArticleColorSizeId), LinkArticleColorSizeId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.MyArticleNumber), MyArticleNumber);
                // The owning position comes from the parent's PrimaryId, so the row is linked to
                // whichever parent saves it.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.OrderPositionId), parent.PrimaryId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.SetupCostDescription), SetupCostDescription);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.SetupCostEK), SetupCostEK);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.SetupCostVK), SetupCostVK);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.SizeId), SizeId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.SizeName), SizeName);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.WhoIsTheSupplier), WhoIsTheSupplier);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.ArticleDescription), ArticleDescription);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.ArticleOrderText), ArticleOrderText);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.RelayEK), RelayEK);
                // Each quantity is expanded into its parameters by QuantitySqlConverter under a
                // name prefix. The same prefixes are read back in FetchObject.
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "OrderedQuantity", OrderedAmount);
                QuantitySqlConverter.FillCommand(cm, "DeliveredQuantity", DeliveredAmount);
                QuantitySqlConverter.FillCommand(cm, "RatioToPosition", RatioToPosition);
            }
            // Output parameter that receives the database-generated id. Its starting value is just
            // the provisional id.
            SqlParameter _primaryKeyParameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.NewOrderBettermentId), PrimaryId);
            _primaryKeyParameter.Direction = ParameterDirection.Output;
            // Output parameter typed as Timestamp that receives the new row version. PostInsert
            // copies it into _timestamp.
            SqlParameter _timestampParameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.NewTIMESTAMP), _timestamp);
            _timestampParameter.Direction = ParameterDirection.Output;
            _timestampParameter.SqlType = SqlType.Timestamp;
        }


        protected override void PostInsert<P>(SqlConnection con, SqlCommand cm, P parent)
        {
            // Reads both output values after the insert has run. The new timestamp is needed so
            // that the next PrepareUpdate sends the current row version.
            _timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.NewTIMESTAMP)].Value;
            // Cast directly to long, so the id output must come back as a 64-bit integer.
            PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_OrderBetterment_InsertParameter.NewOrderBettermentId)].Value;
        }

        #endregion


        #region Update

        /// <summary>
        /// Loads the update command definition before filling parameters. The row is identified by
        /// PrimaryId below.
        /// </summary>
        protected override void PrepareUpdate<TP>(SqlCommand cm, TP parent)
        {
            SQLOrderBetterment.Update.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.ArticleName), ArticleName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.ArticleNumber), ArticleNumber);
            // As in the insert, the total is sent rather than the per-base-quantity price.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.BuyingPriceTotal), BuyingPriceTotal);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.ColorId), ColorId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.ColorName), ColorName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.EarlyDeliveryDate), EarlyDeliveryDateInternal.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.IsExisting), IsExisting);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.LatestDeliveryDate), LatestDeliveryDateInternal.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.LinkArticleColorSizeId), LinkArticleColorSizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.MyArticleNumber), MyArticleNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.OrderBettermentId), PrimaryId);
            // Reattaches the row to the saving parent's position id on every update.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.OrderPositionId), parent.PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.SizeId), SizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.SizeName), SizeName);
            // The row version read with the object goes in as an input, so the update is tied to
            // the version that was loaded.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.TIMESTAMP), _timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.WhoIsTheSupplier), WhoIsTheSupplier);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.ArticleDescription), ArticleDescription);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.ArticleOrderText), ArticleOrderText);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.SetupCostDescription), SetupCostDescription);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.SetupCostEK), SetupCostEK);
            using (BypassPropertyChecks)
            {
                // Quantities go through the same converter prefixes as in the insert and fetch,
                // inside BypassPropertyChecks.
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "OrderedQuantity", OrderedAmount);
                QuantitySqlConverter.FillCommand(cm, "DeliveredQuantity", DeliveredAmount);
                QuantitySqlConverter.FillCommand(cm, "RatioToPosition", RatioToPosition);
            }
            // Output slot for the new row version after the update, initialised with the current
            // bytes and typed as Timestamp.
            SqlParameter _timestampParameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderBetterment_UpdateParameter.NewTIMESTAMP), _timestamp);
            _timestampParameter.SqlType = SqlType.Timestamp;
            _timestampParameter.Direction = ParameterDirection.Output;
        }

        #endregion
    }
}
