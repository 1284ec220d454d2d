/*
 * Defines an abstract CSLA business base for a document position that holds article, weight,
 * delivery-date, stock and customer-appointment flags as managed properties. From these it derives
 * buying totals, using either a stock price or the buying price scaled by quantity and by
 * SupplierCurrencyFactor. Margin, MarginEuro and MarginPercent read those totals back and, when
 * written, recompute SellingPricePositionTotal. CalculatePricesFromRelays refills list prices from
 * relay and special-price lists. Nested rules keep CustomerToAppoint, ToHoldOutForCustomer,
 * DirectDispatch and the two position prices consistent, and check delivery dates and
 * direct-dispatch permissions.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Csla;
    using Csla.Core;
    using Csla.Rules;
    using Csla.Rules.CommonRules;
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Common.RightsManagement;
    using Beldelin.PromotionalOffice.Common.Security;
    using Beldelin.PromotionalOffice.Library.DialogModels;
    using Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel;
    using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
    using Beldelin.PromotionalOffice.Library.DialogModels.SelectArticleDetailModel;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
    using Beldelin.PromotionalOffice.Library.Models.Common;
    using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
    using Beldelin.PromotionalOffice.Module.Translator;

    /// <summary>
    /// The self-referencing constraint on T lets the nested rules cast context.Target to the
    /// concrete position type and reach its properties without reflection.
    /// </summary>
    [Serializable]
    public abstract class POPositionBase<T> : POPositionBettermentBase<T> where T : POPositionBase<T>
    {
        private static int dummy;

        /// <summary>
        /// Defaults to false, so a new position does not print a price summary unless it is
        /// switched on.
        /// </summary>
        protected static readonly PropertyInfo<bool> PrintPriceSummaryProperty = RegisterProperty<bool>(p => p.PrintPriceSummary, "PrintPriceSummary", false);
        private static readonly PropertyInfo<int?> ArticleCountryOfOriginIdProperty = RegisterProperty<int?>(p => p.ArticleCountryOfOriginId);
        /// <summary>
        /// Defaults to true. The public setter is protected internal and writes through
        /// LoadProperty, so only this assembly and derived types can change it.
        /// </summary>
        private static readonly PropertyInfo<bool> OrderingStockArticlesAllowedProperty = RegisterProperty<bool>(p => p.OrderingStockArticlesAllowed, "OrderingStockArticlesAllowed", true);
        private bool _orderingStockArticlesAllowed;
        protected static readonly PropertyInfo<Quantity> PackageExpenseUnitProperty = RegisterProperty<Quantity>(p => p.PackageExpenseUnit);
        private static readonly PropertyInfo<Quantity> BelongsToQuantityNumeratorProperty = RegisterProperty<Quantity>(p => p.BelongsToQuantityNumerator);
        private static readonly PropertyInfo<Quantity> BelongsToQuantityDenominatorProperty = RegisterProperty<Quantity>(p => p.BelongsToQuantityDenominator);
        private static readonly PropertyInfo<int> BelongsToResultRoundDigitsProperty = RegisterProperty<int>(p => p.BelongsToResultRoundDigits);
        private static readonly PropertyInfo<Quantity> MinimumPurchaseOrderQuantityProperty = RegisterProperty<Quantity>(p => p.MinimumPurchaseOrderQuantity);
        private static readonly PropertyInfo<bool> HaveBettermentProperty = RegisterProperty<bool>(p => p.HaveBetterment);
        private static readonly PropertyInfo<bool> HaveSubArticleProperty = RegisterProperty<bool>(p => p.HaveSubArticle);
        private static readonly PropertyInfo<long> OwnerIdProperty = RegisterProperty<long>(p => p.OwnerId);
        private static readonly PropertyInfo<decimal> WeightValueProperty = RegisterProperty<decimal>(p => p.WeightValue);
        private static readonly PropertyInfo<int> WeightUnitIdProperty = RegisterProperty<int>(p => p.WeightUnitId);
        private static readonly PropertyInfo<string> WeightUnitShowProperty = RegisterProperty<string>(p => p.WeightUnitShow);
        private static readonly PropertyInfo<float> WeightUnitFactorProperty = RegisterProperty<float>(p => p.WeightUnitFactor);
        private static readonly PropertyInfo<bool> AbsoluteProperty = RegisterProperty<bool>(p => p.Absolute);
        /// <summary>
        /// Both delivery dates default to a PODate built from DateTime.Today. A fresh position
        /// therefore starts with equal early and latest dates, which CheckDeliveryDatesRule
        /// accepts.
        /// </summary>
        protected static readonly PropertyInfo<PODate> EarlyDeliveryDateInternalProperty = RegisterProperty(p => p.EarlyDeliveryDateInternal, "EarlyDeliveryDateInternal", new PODate(DateTime.Today));
        protected static readonly PropertyInfo<PODate> LatestDeliveryDateInternalProperty = RegisterProperty(p => p.LatestDeliveryDateInternal, "LatestDeliveryDateInternal", new PODate(DateTime.Today));
        protected static readonly PropertyInfo<bool> DirectDispatchProperty = RegisterProperty<bool>(p => p.DirectDispatch);
        private static readonly PropertyInfo<bool> IsExpenseProperty = RegisterProperty<bool>(p => p.IsExpense);
        protected static readonly PropertyInfo<bool> IsProductionArticleProperty = RegisterProperty<bool>(p => p.IsProductionArticle);
        private static readonly PropertyInfo<QuantityTypeEnum> BelongsToQuantityTypeProperty = RegisterProperty<QuantityTypeEnum>(p => p.BelongsToQuantityType);
        private static readonly PropertyInfo<bool> IsTempProperty = RegisterProperty<bool>(p => p.IsTemp);
        protected static readonly PropertyInfo<bool> IsStockArticleProperty = RegisterProperty<bool>(p => p.IsStockArticle);
        private static readonly PropertyInfo<bool> CustomerToAppointProperty = RegisterProperty<bool>(p => p.CustomerToAppoint);
        private static readonly PropertyInfo<bool> ToHoldOutForCustomerProperty = RegisterProperty<bool>(p => p.ToHoldOutForCustomer);
        /// <summary>
        /// This backs the abstract BuyingPricePosition and is registered here so that
        /// BuyingPricePositionRule and the CustomerToAppoint dependency can refer to it.
        /// </summary>
        protected static readonly PropertyInfo<decimal> BuyingPricePositionProperty = RegisterProperty<decimal>(p => p.BuyingPricePosition);
        private static readonly PropertyInfo<decimal> BuyingPriceListProperty = RegisterProperty<decimal>(p => p.BuyingPriceList);
        protected static readonly PropertyInfo<long> HandleLacsProperty = RegisterProperty<long>(p => p.HandleLacs);

        private int belongsToQuantity;

        protected POPositionBase()
        {
            POPositionBase<T>.dummy = 0;
        }

        protected POPositionBase(Csla.Data.SafeDataReader dr) : base(dr)
        {
            POPositionBase<T>.dummy = 0;
        }

        /// <summary>
        /// Abstract, so each concrete position decides how the buying price is stored. The rules,
        /// margins and totals in this class read and write it only through this property.
        /// </summary>
        public abstract decimal BuyingPricePosition { get; set; }

        public bool PrintPriceSummary
        {
            get { return GetProperty(PrintPriceSummaryProperty); }
            set { SetProperty(PrintPriceSummaryProperty, value); }
        }

        public int? ArticleCountryOfOriginId
        {
            get { return GetProperty(ArticleCountryOfOriginIdProperty); }
            set { SetProperty(ArticleCountryOfOriginIdProperty, value); }
        }

        public bool OrderingStockArticlesAllowed
        {
            get { return GetProperty(OrderingStockArticlesAllowedProperty); }
            // LoadProperty stores the value without running business rules or marking the object
            // dirty.
            protected internal set { LoadProperty(OrderingStockArticlesAllowedProperty, value); }
        }

        public Quantity PackageExpenseUnit
        {
            get { return GetProperty(PackageExpenseUnitProperty); }
            set { SetProperty(PackageExpenseUnitProperty, value); }
        }

        public Quantity BelongsToQuantityNumerator
        {
            get { return GetProperty(BelongsToQuantityNumeratorProperty); }
            set { SetProperty(BelongsToQuantityNumeratorProperty, value); }
        }

        public Quantity BelongsToQuantityDenominator
        {
            get { return GetProperty(BelongsToQuantityDenominatorProperty); }
            set { SetProperty(BelongsToQuantityDenominatorProperty, value); }
        }

        public int BelongsToResultRoundDigits
        {
            get { return GetProperty(BelongsToResultRoundDigitsProperty); }
            set { SetProperty(BelongsToResultRoundDigitsProperty, value); }
        }

        public Quantity MinimumPurchaseOrderQuantity
        {
            get { return GetProperty(MinimumPurchaseOrderQuantityProperty); }
            set { SetProperty(MinimumPurchaseOrderQuantityProperty, value); }
        }

        public bool HaveBetterment
        {
            get { return GetProperty(HaveBettermentProperty); }
            set { SetProperty(HaveBettermentProperty, value); }
        }

        public bool HaveSubArticle
        {
            get { return GetProperty(HaveSubArticleProperty); }
            set { SetProperty(HaveSubArticleProperty, value); }
        }

        public long OwnerId
        {
            get { return GetProperty(OwnerIdProperty); }
            set { SetProperty(OwnerIdProperty, value); }
        }

        public decimal WeightValue
        {
            get { return GetProperty(WeightValueProperty); }
            set { SetProperty(WeightValueProperty, value); }
        }

        public int WeightUnitId
        {
            get { return GetProperty(WeightUnitIdProperty); }
            set { SetProperty(WeightUnitIdProperty, value); }
        }

        public string WeightUnitShow
        {
            get { return GetProperty(WeightUnitShowProperty); }
            set { SetProperty(WeightUnitShowProperty, value); }
        }

        public float WeightUnitFactor
        {
            get { return GetProperty(WeightUnitFactorProperty); }
            set { SetProperty(WeightUnitFactorProperty, value); }
        }

        public bool Absolute
        {
            get { return GetProperty(AbsoluteProperty); }
            set { SetProperty(AbsoluteProperty, value); }
        }

        public PODate EarlyDeliveryDateInternal
        {
            get { return GetProperty(EarlyDeliveryDateInternalProperty); }
            set { SetProperty(EarlyDeliveryDateInternalProperty, value); }
        }

        public PODate LatestDeliveryDateInternal
        {
            get { return GetProperty(LatestDeliveryDateInternalProperty); }
            set
            {
                // The value is stored first, so SetLatestDeliveryDateToBetterments sees the new
                // date when it runs. Loading through SetLatestDeliveryDateInternal skips this
                // hook.
                SetProperty(LatestDeliveryDateInternalProperty, value);
                SetLatestDeliveryDateToBetterments();
            }
        }

        public bool DirectDispatch
        {
            get { return GetProperty(DirectDispatchProperty); }
            set { SetProperty(DirectDispatchProperty, value); }
        }

        public bool IsBetterment
        {
            // Positions built on this base always report false.
            get { return false; }
        }

        public DateTime EarlyDeliveryDate
        {
            // These wrappers convert between plain DateTime values and the PODate properties.
            // Assigning through them goes through the Internal setters, so the betterment hook
            // still runs for the latest date.
            get { return EarlyDeliveryDateInternal.Date; }
            set { EarlyDeliveryDateInternal = new PODate(value); }
        }

        public DateTime LatestDeliveryDate
        {
            get { return LatestDeliveryDateInternal.Date; }
            set { LatestDeliveryDateInternal = new PODate(value); }
        }

        public bool IsExpense
        {
            get { return GetProperty(IsExpenseProperty); }
            set { SetProperty(IsExpenseProperty, value); }
        }

        public bool IsProductionArticle
        {
            get { return GetProperty(IsProductionArticleProperty); }
            set { SetProperty(IsProductionArticleProperty, value); }
        }

        public QuantityTypeEnum BelongsToQuantityType
        {
            get { return GetProperty(BelongsToQuantityTypeProperty); }
            set { SetProperty(BelongsToQuantityTypeProperty, value); }
        }

        public bool IsTemp
        {
            get { return GetProperty(IsTempProperty); }
            set { SetProperty(IsTempProperty, value); }
        }

        public bool IsStockArticle
        {
            get { return GetProperty(IsStockArticleProperty); }
            set { SetProperty(IsStockArticleProperty, value); }
        }

        public bool CustomerToAppoint
        {
            get { return GetProperty(CustomerToAppointProperty); }
            set { SetProperty(CustomerToAppointProperty, value); }
        }

        public bool ToHoldOutForCustomer
        {
            get { return GetProperty(ToHoldOutForCustomerProperty); }
            set { SetProperty(ToHoldOutForCustomerProperty, value); }
        }

        public bool IsSpecialExpense
        {
            // A position whose ArticleId equals long.MaxValue counts as a special expense.
            // CanShowArticleMainDialog refuses to open the article dialog for it.
            get { return ArticleId == long.MaxValue; }
        }

        public PrimaryReferenceType ArticleType
        {
            // The checks run in a fixed order: sub-articles win over expense, and expense wins
            // over production article. For example, a position with both HaveSubArticle and
            // IsExpense set reports ComposedArticle.
            get
            {
                if (HaveSubArticle)
                {
                    return PrimaryReferenceType.ComposedArticle;
                }

                if (IsExpense)
                {
                    return PrimaryReferenceType.Expense;
                }

                if (IsProductionArticle)
                {
                    return PrimaryReferenceType.ProductionArticle;
                }

                return PrimaryReferenceType.Article;
            }
        }

        public decimal BuyingPriceList
        {
            get { return GetProperty(BuyingPriceListProperty); }
            set
            {
                // The position price follows the list price only while the two are equal, that is,
                // while the position price has not been set to something else. For example, both
                // at 5 and the list set to 6 gives a position price of 6. With the position at 4.5
                // and the list at 5, the position stays 4.5. The comparison must come before
                // SetProperty, or the list would already hold the new value.
                if (BuyingPricePosition == BuyingPriceList)
                {
                    BuyingPricePosition = value;
                }

                SetProperty(BuyingPriceListProperty, value);
            }
        }

        public long HandleLacs
        {
            get { return GetProperty(HandleLacsProperty); }
            set { SetProperty(HandleLacsProperty, value); }
        }

        public override decimal Margin
        {
            get
            {
                // Production articles take their selling and buying values from the values stored
                // by SetProductionArticlePrices. All other positions use the discounted selling
                // price and BuyingPricePositionTotalEuro.
                var sellingPriceValue = IsProductionArticle ?
                    SellingPricePositionWithDiscountForProductionArticle
                    : SellingPricePositionWithDiscount;
                var buyingPriceValue = IsProductionArticle ?
                    BuyingPricePositionTotalEuroForProductionArticle
                    : BuyingPricePositionTotalEuro;

                return Calculation.GetMarginWith2Decimals(sellingPriceValue, buyingPriceValue);
            }

            set
            {
                // The setter does nothing unless PrintPosition is set. It also does nothing when
                // the value already equals the current margin.
                if (!PrintPosition)
                {
                    return;
                }

                if (!Margin.Equals(value))
                {
                    // The setter treats the value as a multiplier on the converted buying total
                    // and clears the discount first. Example: buying total 80 and margin 1.25 give
                    // a selling total of 100. This path always uses BuyingPricePositionTotalEuro,
                    // even for production articles.
                    SellingPriceDiscountValue = 0;
                    SellingPricePositionTotal = BuyingPricePositionTotalEuro * value;
                }
            }
        }

        public decimal MarginEuro
        {
            get
            {
                var sellingPriceValue = IsProductionArticle ?
                    SellingPricePositionWithDiscountForProductionArticle
                    : SellingPricePositionWithDiscount;
                var buyingPriceValue = IsProductionArticle ?
                    BuyingPricePositionTotalEuroForProductionArticle
                    : BuyingPricePositionTotalEuro;

                // This is the absolute difference. Example: selling 100 and buying 80 give 20.
                return sellingPriceValue - buyingPriceValue;
            }

            set
            {
                if (!PrintPosition)
                {
                    return;
                }

                // The setter adds the wanted amount to the converted buying total and clears the
                // discount. Example: buying 80 and value 20 give a selling total of 100.
                if (!MarginEuro.Equals(value))
                {
                    SellingPriceDiscountValue = 0;
                    SellingPricePositionTotal = BuyingPricePositionTotalEuro + value;
                }
            }
        }

        public decimal MarginPercent
        {
            get
            {
                var sellingPriceValue = IsProductionArticle ?
                    SellingPricePositionWithDiscountForProductionArticle
                    : SellingPricePositionWithDiscount;
                var buyingPriceValue = IsProductionArticle ?
                    BuyingPricePositionTotalEuroForProductionArticle
                    : BuyingPricePositionTotalEuro;

                return Calculation.GetMarginPercent(sellingPriceValue, buyingPriceValue);
            }

            set
            {
                if (!PrintPosition)
                {
                    return;
                }

                // Values of 100 or more are ignored: at 100 the divisor 1 - percent would be zero,
                // and above 100 it would be negative.
                if (!MarginPercent.Equals(value) && value < 100)
                {
                    SellingPriceDiscountValue = 0;
                    var percent = value / 100;
                    // The percent is treated as a share of the selling price. Example: buying
                    // total 80 and value 20 give percent 0.2, so 80 / 0.8 = 100 as the selling
                    // total.
                    SellingPricePositionTotal = BuyingPricePositionTotalEuro / (1 - percent);
                }
            }
        }

        public decimal SellingPricePositionWithDiscountForProductionArticle { get; set; }

        public decimal SellingPricePositionWithDiscountForProductionArticlePerPriceUnit
        {
            get
            {
                // A zero quantity returns 0 instead of dividing by a zero quantity ratio.
                if (Quantity.Amount == 0)
                {
                    return 0;
                }

                // The stored production total is divided by the number of selling price units.
                // Example: total 50, quantity 200 and base quantity 100 give 50 / 2 = 25 per unit.
                return SellingPricePositionWithDiscountForProductionArticle / (Quantity / SellingPriceBaseQuantity);
            }
        }

        public decimal BuyingPricePositionTotalEuroForProductionArticle { get; set; }

        public decimal BuyingPricePositionTotalEuroForProductionArticlePerPriceUnit
        {
            get
            {
                if (Quantity.Amount == 0)
                {
                    return 0;
                }

                // As with the selling value, but the ratio uses BuyingPriceBaseQuantity.
                return BuyingPricePositionTotalEuroForProductionArticle / (Quantity / BuyingPriceBaseQuantity);
            }
        }

        public decimal BuyingPricePositionTotal
        {
            get
            {
                // Stock articles use their StockPrice, but only when the company holds the
                // stock-price right and the stock price is set and non-zero. Otherwise the
                // position buying price is used.
                if (IsStockArticle && PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.Has_StockArticle_StockPrice))
                {
                    if (StockPrice != null && StockPrice != 0)
                    {
                        // The total scales the unit price by quantity over base quantity. Example:
                        // price 2.50, quantity 200 and base 100 give 2.50 * 2 = 5.00.
                        return StockPrice.Value * (Quantity / BuyingPriceBaseQuantity);
                    }
                }

                return BuyingPricePosition * (Quantity / BuyingPriceBaseQuantity);
            }
        }

        public decimal BuyingPricePositionTotalEuro
        {
            get
            {
                // A stock-price total is returned as it is, without applying
                // SupplierCurrencyFactor.
                if (IsStockArticle && PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.Has_StockArticle_StockPrice))
                {
                    if ((StockPrice != null) && (StockPrice.Value != 0))
                    {
                        return BuyingPricePositionTotal;
                    }
                }

                decimal totalEuro = BuyingPricePositionTotal;

                // A factor of zero is treated as "no conversion", so the total is kept rather than
                // zeroed. Example: total 100 and factor 1.1 give 110.
                if (this.SupplierCurrencyFactor != 0)
                {
                    totalEuro *= this.SupplierCurrencyFactor;
                }

                return totalEuro;
            }
        }

        public decimal BuyingPricePositionEuro
        {
            get
            {
                // This is the unit price counterpart of BuyingPricePositionTotalEuro. It has no
                // stock-price branch and skips the factor when the factor is zero.
                decimal buyingPriceEuro = BuyingPricePosition;

                if (this.SupplierCurrencyFactor != 0)
                {
                    buyingPriceEuro *= this.SupplierCurrencyFactor;
                }

                return buyingPriceEuro;
            }
        }

        public long BelongsToPosition { get; set; }

        protected override DateTime LatestDeliveryDateForPriceCalculation
        {
            // Price calculation in the base class is tied to the latest delivery date of this
            // position.
            get { return LatestDeliveryDate; }
        }

        public bool CanShowArticleMainDialog
        {
            get
            {
                // Temporary positions and special expenses cannot open the article main dialog.
                // Every other position can.
                if (IsTemp)
                {
                    return false;
                }

                if (IsSpecialExpense)
                {
                    return false;
                }

                return true;
            }
        }

        public string Tax
        {
            // Appends a percent sign to SalePercent, so 19 becomes "19 %".
            get { return SalePercent + " %"; }
        }

        protected override void AddBusinessRules()
        {
            // The base rules are registered first, then the rules of this class.
            base.AddBusinessRules();

            #region IntraclassRules

            // The priority 1 rules only add validation errors. The priority 2 rules change other
            // properties. CSLA runs lower priority numbers first, so validation on a property
            // happens before its change rules.
            this.BusinessRules.AddRule(new DirectDispatchAllowedRule(DirectDispatchProperty) { Priority = 1 });
            this.BusinessRules.AddRule(new BuyingPricePositionRule(BuyingPricePositionProperty) { Priority = 1 });
            this.BusinessRules.AddRule(new SellingPricePositionRule(SellingPricePositionProperty) { Priority = 1 });
            this.BusinessRules.AddRule(new DirectDispatchChangedRule(DirectDispatchProperty) { Priority = 2 });
            this.BusinessRules.AddRule(new CustomerToAppointChangedRule(CustomerToAppointProperty) { Priority = 2 });
            this.BusinessRules.AddRule(new ToHoldOutForCustomerChangedRule(ToHoldOutForCustomerProperty) { Priority = 2 });

            #endregion IntraclassRules

            #region InterclassRules

            // Each Dependency reruns the rules of the second property when the first changes. A
            // change to CustomerToAppoint re-checks both price rules, and a change to
            // OrderingStockArticlesAllowed re-checks DirectDispatch.
            this.BusinessRules.AddRule(new Dependency(OrderingStockArticlesAllowedProperty, DirectDispatchProperty));
            this.BusinessRules.AddRule(new Dependency(BuyingPricePositionProperty, CustomerToAppointProperty));
            this.BusinessRules.AddRule(new Dependency(SellingPricePositionProperty, CustomerToAppointProperty));
            #endregion InterclassRules
        }

        public virtual void CopyContent<TX>(POPositionBase<TX> source, POPositionBase<T> target)
            where TX : POPositionBase<TX>
        {
            // The base content is copied first, and then the fields of this level.
            base.CopyContent(source, target);

            // The assignments run inside the BypassPropertyChecks scope of the object the method
            // is called on.
            using (BypassPropertyChecks)
            {
                target.Absolute = source.Absolute;
                target.DirectDispatch = source.DirectDispatch;
                target.EarlyDeliveryDateInternal = source.EarlyDeliveryDateInternal;
                target.HaveBetterment = source.HaveBetterment;
                target.HaveSubArticle = source.HaveSubArticle;
                // The latest date is loaded directly, so copying does not call
                // SetLatestDeliveryDateToBetterments.
                target.SetLatestDeliveryDateInternal(source.LatestDeliveryDateInternal);
                target.OwnerId = source.OwnerId;
                target.WeightUnitFactor = source.WeightUnitFactor;
                target.WeightUnitId = source.WeightUnitId;
                target.WeightUnitShow = source.WeightUnitShow;
                target.WeightValue = source.WeightValue;
                target.IsExpense = source.IsExpense;
                target.IsProductionArticle = source.IsProductionArticle;
                target.belongsToQuantity = source.belongsToQuantity;
                target.BelongsToQuantityType = source.BelongsToQuantityType;
                target.IsTemp = source.IsTemp;
                target.IsStockArticle = source.IsStockArticle;
                // BuyingPriceList is copied before BuyingPricePosition. If the list setter pulls
                // the position price along, the next line overwrites it with the source value.
                target.BuyingPriceList = source.BuyingPriceList;
                target.BuyingPricePosition = source.BuyingPricePosition;
                target._orderingStockArticlesAllowed = source._orderingStockArticlesAllowed;
                target.PrintPriceSummary = source.PrintPriceSummary;
                target.ArticleCountryOfOriginId = source.ArticleCountryOfOriginId;
                target.PackageExpenseUnit = source.PackageExpenseUnit;
                target.MinimumPurchaseOrderQuantity = source.MinimumPurchaseOrderQuantity;
                target.BelongsToQuantityDenominator = source.BelongsToQuantityDenominator;
                target.BelongsToQuantityNumerator = source.BelongsToQuantityNumerator;
                target.BelongsToResultRoundDigits = source.BelongsToResultRoundDigits;
            }
        }

        internal void SetLatestDeliveryDateInternal(PODate value)
        {
            // LoadProperty sets the value without running rules and without calling the betterment
            // hook in the property setter.
            LoadProperty(LatestDeliveryDateInternalProperty, value);
        }

        protected virtual void SetLatestDeliveryDateToBetterments()
        {
            // for inheritance purposes
        }

        protected void CalculatePricesFromRelays(Quantity quantity)
        {
            // A null or zero quantity leaves all prices untouched.
            if (quantity == null || quantity.Amount == 0)
            {
                return;
            }

            // Temporary positions and positions without a linked article color/size have no relay
            // prices, so nothing is recalculated.
            if (this.IsTemp || this.LinkArticleColorSizeId == 0)
            {
                return;
            }

            // The quantity ratio is cast to long, which drops the fraction. Example: quantity 250
            // and base 100 give 2.5, which becomes 2 for the price lookup.
            var buyingQuantityRatio = quantity / BuyingPriceBaseQuantity;
            // The list price is set before the margin lookup. Through the BuyingPriceList setter
            // it may also update BuyingPricePosition, which feeds BuyingPricePositionTotal below.
            BuyingPriceList = this.RelayListArticle.GetPrice((long)buyingQuantityRatio, false, this.LatestDeliveryDate);

            decimal marginForListPrice = 0;

            if (this.UseMarginCalculation)
            {
                // A margin is looked up only when margin calculation is enabled. A result of 0
                // means the relay selling price is used.
                marginForListPrice = MarginCalculationList.GetMarginForPositionBuyingPrice(this.BuyingPricePositionTotal);
            }

            // Special prices are filtered by the insert date. Relay prices use LatestDeliveryDate.
            var speacialPrices = this.SpecialPriceListArticle.GetDateDependentList(this.InsertDateForPriceCalculation);

            var sellingQuantityRatio = (long)(quantity / SellingPriceBaseQuantity);

            // Special prices take precedence when the company holds the SpecialPrice right and the
            // list has entries. The position is then marked as not a discount article.
            if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.SpecialPrice) && speacialPrices.HasSpeacialPrices)
            {
                SellingPriceList = speacialPrices.GetPrice(sellingQuantityRatio, InsertDateForPriceCalculation);
                DiscountArticle = false;
            }
            else
            {
                if (marginForListPrice != 0)
                {
                    // Setting Margin rewrites SellingPricePositionTotal through the Margin setter,
                    // and only when PrintPosition is set. The resulting position price is then
                    // copied into the list price.
                    Margin = marginForListPrice;
                    SellingPriceList = SellingPricePosition;
                }
                else
                {
                    SellingPriceList = this.RelayListArticle.GetPrice(sellingQuantityRatio, true, this.LatestDeliveryDate);
                }
            }
        }

        public void ChangeSupplier(long supplierId, bool freeSelected, string articleNumber)
        {
            Supplier supplier;
            // A regular position with no free choice must switch to one of the article's alternate
            // suppliers. Its article number then comes from that supplier entry, and the
            // articleNumber argument is ignored.
            if (!this.IsTemp && !freeSelected)
            {
                var allAlternateSuppliers = AlternateSupplierList.GetListByArticleId(this.ArticleId);
                var selectedAlternateSupplier = allAlternateSuppliers.FirstOrDefault(item => item.SupplierId == supplierId);

                if (selectedAlternateSupplier == null)
                {
                    // The supplier was not found among the article's alternate suppliers.
                    throw new InvalidOperationException("SupplierNotSpecifiedAsAlternateSupplier");
                }

                supplier = Supplier.GetSupplier(selectedAlternateSupplier.SupplierId);
                ArticleNumber = selectedAlternateSupplier.ArticleNumber;
            }
            else
            {
                // For temporary positions or a free choice, the supplier is loaded directly by id.
                // The article number is replaced only when a non-empty one is passed.
                supplier = Supplier.GetSupplier(supplierId);

                if (!string.IsNullOrEmpty(articleNumber))
                {
                    ArticleNumber = articleNumber;
                }
            }

            // Both paths end in the overload that takes the loaded Supplier object.
            this.ChangeSupplier(supplier);
        }

        public void ChangeSupplier(long supplierId)
        {
            // This uses the alternate-supplier path, unless the position is temporary.
            this.ChangeSupplier(supplierId, false, string.Empty);
        }

        internal void SetProductionArticlePrices(decimal buyingPricePositionTotalEuro, decimal sellingPricePositionWithDiscount)
        {
            // These values are what the margin getters and the per-price-unit properties use when
            // IsProductionArticle is set.
            this.BuyingPricePositionTotalEuroForProductionArticle = buyingPricePositionTotalEuro;
            this.SellingPricePositionWithDiscountForProductionArticle = sellingPricePositionWithDiscount;
        }

        internal void ChangeColorSize(ColorSizeChangeParameter colorSizeChangeObject, POPositionBase<T> newPosition)
        {
            // The base change runs first. Prices are recalculated only when the caller did not ask
            // to keep them.
            base.ChangeColorSize(colorSizeChangeObject, newPosition);

            if (!colorSizeChangeObject.KeepPrices)
            {
                // The relay list article is cleared before the prices are recalculated from relays
                // for the current Quantity.
                this.ClearRelayListArticle();
                this.CalculatePricesFromRelays(this.Quantity);
            }
        }

        public static Quantity GetChildQuantityForParentQuantity(
            POPositionBase<T> position,
            Quantity parentQuantity)
        {
            Quantity quantity;

            // A Unique quantity type returns the numerator as a fixed child quantity, whatever the
            // parent quantity is.
            if (position.BelongsToQuantityType == QuantityTypeEnum.Unique)
            {
                quantity = position.BelongsToQuantityNumerator;
            }
            else
            {
                // Every other type passes the parent quantity, the denominator, the numerator, the
                // rounding digits and the type to ChildElement.CalculateRoundetQuantity.
                quantity = ChildElement.CalculateRoundetQuantity(
                    parentQuantity,
                    position.BelongsToQuantityDenominator,
                    position.BelongsToQuantityNumerator,
                    position.BelongsToResultRoundDigits,
                    position.BelongsToQuantityType);
            }

            return quantity;
        }

        public string GetArticleWarning(ITranslatorModule translator, GetArticleActiveInfoCommandResult getArticleActiveInfoCommandResult)
        {
            // Temporary positions never produce a warning.
            if (this.IsTemp)
            {
                return null;
            }

            // Only the first matching problem is reported: an inactive article, then a disabled
            // color/size, then an inactive supplier. When a lookup returns null, that check is
            // skipped, and null means no warning.
            var activeInfo = getArticleActiveInfoCommandResult.GetByLinkArticleColorSizeId(this.LinkArticleColorSizeId);

            if (activeInfo != null)
            {
                if (!activeInfo.ArticleIsActive)
                {
                    // This yields the translated text, then ": ", then the position's article
                    // number.
                    return string.Format("{0}: {1}", translator.GetLanguageString("DeactivatedArticleIsUsed"), this.MyArticleNumber);
                }

                if (!activeInfo.ColorSizeIsEnabled)
                {
                    return string.Format(
                        "{0}: {1}({2})",
                        translator.GetLanguageString("DeactivatedArticleColorSizeIsUsed"),
                        this.MyArticleNumber,
                        this.ColorSizeName);
                }
            }

            // The supplier check runs even when the article information is missing.
            var supplierInfo = getArticleActiveInfoCommandResult.GetBySupplierId(this.SupplierId);

            if (supplierInfo != null && !supplierInfo.SupplierIsActive)
            {
                return string.Format(
                    "{0}: {1}({2})",
                    translator.GetLanguageString("ArticleWithDeactivatedSupplierUsed"),
                    this.MyArticleNumber,
                    this.SupplierName);
            }

            return null;
        }

        /// <summary>
        /// Adds an error on BuyingPricePosition when CustomerToAppoint is set and the buying price
        /// is not zero. Through the Dependency rule, it is re-checked whenever CustomerToAppoint
        /// changes.
        /// </summary>
        private class BuyingPricePositionRule : BusinessRule
        {
            public BuyingPricePositionRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { primaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // If the target is not of type T, the rule does nothing and adds no result.
                var target = context.Target as T;

                if (target == null)
                {
                    return;
                }

                if (target.CustomerToAppoint && target.BuyingPricePosition != 0)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string message = translator.GetLanguageString("BuyingPricePositionWithCustomerToAppointNotAllowed");
                    context.AddErrorResult(this.PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// This is the same check as the buying rule, applied to SellingPricePosition.
        /// </summary>
        private class SellingPricePositionRule : BusinessRule
        {
            public SellingPricePositionRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { primaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as T;

                if (target == null)
                {
                    return;
                }

                if (target.CustomerToAppoint && target.SellingPricePosition != 0)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string message = translator.GetLanguageString("SellingPricePositionWithCustomerToAppointNotAllowed");
                    context.AddErrorResult(this.PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// Keeps the appointment flags and prices in step. Setting CustomerToAppoint forces
        /// hold-out, zero prices, no direct dispatch and stock-article status. Clearing it clears
        /// hold-out.
        /// </summary>
        private class CustomerToAppointChangedRule : BusinessRule
        {
            public CustomerToAppointChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { primaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as T;

                if (target == null)
                {
                    return;
                }

                if (target.CustomerToAppoint)
                {
                    // The zeroed prices are the only values that satisfy the two price rules while
                    // CustomerToAppoint is set.
                    target.ToHoldOutForCustomer = true;
                    target.BuyingPricePosition = 0;
                    target.SellingPricePosition = 0;
                    target.DirectDispatch = false;
                    target.IsStockArticle = true;
                }
                else
                {
                    target.ToHoldOutForCustomer = false;
                }
            }
        }

        /// <summary>
        /// This only ever sets CustomerToAppoint to true. Clearing ToHoldOutForCustomer does not
        /// clear CustomerToAppoint.
        /// </summary>
        private class ToHoldOutForCustomerChangedRule : BusinessRule
        {
            public ToHoldOutForCustomerChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { primaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as T;

                if (target == null)
                {
                    return;
                }

                if (target.ToHoldOutForCustomer)
                {
                    target.CustomerToAppoint = true;
                }
            }
        }

        /// <summary>
        /// Turning on DirectDispatch clears CustomerToAppoint. Nothing is reset when DirectDispatch
        /// is turned off.
        /// </summary>
        private class DirectDispatchChangedRule : BusinessRule
        {
            public DirectDispatchChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { primaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as T;

                if (target == null)
                {
                    return;
                }

                if (target.DirectDispatch && target.CustomerToAppoint)
                {
                    target.CustomerToAppoint = false;
                }
            }
        }

        /// <summary>
        /// Adds an error on DirectDispatch when it is set but the position's DirectDispatchAllowed
        /// is false.
        /// </summary>
        private class DirectDispatchAllowedRule : BusinessRule
        {
            public DirectDispatchAllowedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo>{ primaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as T;

                if (target == null)
                {
                    return;
                }

                if (!target.DirectDispatchAllowed && target.DirectDispatch)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string message = translator.GetLanguageString("DirectDispatchNotAllowed");
                    context.AddErrorResult(this.PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// This rule is protected, so derived positions can use it. It reports an error when a
        /// stock article is sent by direct dispatch while ordering stock articles is not allowed.
        /// </summary>
        protected class CheckOrderAllowedRule : BusinessRule
        {
            public CheckOrderAllowedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo>{ primaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as T;

                if (target == null)
                {
                    return;
                }

                if (target.DirectDispatch && target.IsStockArticle && !target.OrderingStockArticlesAllowed)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string message = translator.GetLanguageString("OrderingStockArticleWithIndentNotAllowedSoDirectDispatchNotPossible");
                    context.AddErrorResult(this.PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// The primary property is the early date, and the latest date is added as affected. Errors
        /// can therefore be attached to both fields.
        /// </summary>
        protected class CheckDeliveryDatesRule : BusinessRule
        {
            private readonly IPropertyInfo _earlyDeliveryDateProperty;
            private readonly IPropertyInfo _latestDeliveryDate;

            public CheckDeliveryDatesRule(
                IPropertyInfo earlyDeliveryDateProperty,
                IPropertyInfo latestDeliveryDate)
                : base(earlyDeliveryDateProperty)
            {
                this.AffectedProperties.Add(latestDeliveryDate);
                _earlyDeliveryDateProperty = earlyDeliveryDateProperty;
                _latestDeliveryDate = latestDeliveryDate;
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as T;

                if (target == null)
                {
                    return;
                }

                // Only if object is new
                if (target.IsNew)
                {
                    if (target.EarlyDeliveryDate < DateTime.Today)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        string message = translator.GetLanguageString("EarlyDeliveryDateIsSmallerThanToday");
                        context.AddErrorResult(_earlyDeliveryDateProperty, message);
                    }
                }

                // Equal dates pass. The error is added to both date properties when the latest
                // date falls before the early one.
                if (target.LatestDeliveryDate < target.EarlyDeliveryDate)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string message = translator.GetLanguageString("EarlyDeliveryDateIsSmallerThanLatestDeliveryDate");
                    context.AddErrorResult(_earlyDeliveryDateProperty, message);
                    context.AddErrorResult(_latestDeliveryDate, message);
                }
            }
        }
    }
}
