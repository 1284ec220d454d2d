/*
 * Models one article row of a stock-order creation dialog: article and supplier data, purchasing
 * quantities, and a child collection of color/size positions. When a position's QuantityToOrder
 * changes, the row re-sums the collection into TotalQuantityToOrder and then recalculates every
 * position's BuyingPricePositionTotal. A BuyingPricePerUnit change or toggling
 * UseCompleteQuantityForPriceCalculation also triggers the recalculation. Each price comes either
 * from the position's fixed per-unit price or from its BuyingRelays tier lookup. Validation uses
 * CSLA business rules: a positive-quantity rule on PurchaseOrderBaseQuantity and a
 * minimum/multiple rule on TotalQuantityToOrder, which also run again through CheckRules.
 */
using Csla;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Module.Translator;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog
{
    [Serializable]
    public class StockOrderCreationDialogArticleItem : BusinessBase<StockOrderCreationDialogArticleItem>
    {
        #region Business Methods

        private static readonly PropertyInfo<StockOrderCreationDialogColorSizeColletion> ColorSizesProperty = RegisterProperty(new Csla.PropertyInfo<StockOrderCreationDialogColorSizeColletion>("ColorSizes"));
        public StockOrderCreationDialogColorSizeColletion ColorSizes
        {
            get
            {
                // Lazily creates an empty collection on first read, so the getter never returns
                // null; LoadProperty sets the field without running rules or marking the object
                // changed.
                if (FieldManager.FieldExists(ColorSizesProperty) == false)
                    LoadProperty<StockOrderCreationDialogColorSizeColletion>(ColorSizesProperty, StockOrderCreationDialogColorSizeColletion.Create());
                return this.GetProperty(ColorSizesProperty);
            }
        }

        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty(new Csla.PropertyInfo<long>("ArticleId"));
        public long ArticleId
        {
            get { return this.GetProperty(ArticleIdProperty); }
            set { this.SetProperty(ArticleIdProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> ArticleNameProperty = RegisterProperty(new Csla.PropertyInfo<string>("ArticleName"));
        public string ArticleName
        {
            get { return this.GetProperty(ArticleNameProperty); }
            set { this.SetProperty(ArticleNameProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> ArticleDescriptionProperty = RegisterProperty(new Csla.PropertyInfo<string>("ArticleDescription"));
        public string ArticleDescription
        {
            get { return this.GetProperty(ArticleDescriptionProperty); }
            set { this.SetProperty(ArticleDescriptionProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> SupplierArticleNameProperty = RegisterProperty(new Csla.PropertyInfo<string>("SupplierArticleName"));
        public string SupplierArticleName
        {
            get { return this.GetProperty(SupplierArticleNameProperty); }
            set { this.SetProperty(SupplierArticleNameProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> SupplierArticleDescriptionProperty = RegisterProperty(new Csla.PropertyInfo<string>("SupplierArticleDescription"));
        public string SupplierArticleDescription
        {
            get { return this.GetProperty(SupplierArticleDescriptionProperty); }
            set { this.SetProperty(SupplierArticleDescriptionProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> SupplierTextProperty = RegisterProperty(new Csla.PropertyInfo<string>("SupplierText"));
        public string SupplierText
        {
            get { return this.GetProperty(SupplierTextProperty); }
            set { this.SetProperty(SupplierTextProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> ArticleNumberProperty = RegisterProperty(new Csla.PropertyInfo<string>("ArticleNumber"));
        public string ArticleNumber
        {
            get { return this.GetProperty(ArticleNumberProperty); }
            set { this.SetProperty(ArticleNumberProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> ArticleOrderNumberProperty = RegisterProperty(new Csla.PropertyInfo<string>("ArticleOrderNumber"));
        public string ArticleOrderNumber
        {
            get { return this.GetProperty(ArticleOrderNumberProperty); }
            set { this.SetProperty(ArticleOrderNumberProperty, value); }
        }

        /// <summary>
        /// When true, the price tier lookup uses the article's whole TotalQuantityToOrder instead
        /// of each position's own quantity; each position's total still scales by its own quantity.
        /// </summary>
        private static readonly Csla.PropertyInfo<bool> UseCompleteQuantityForPriceCalculationProperty = RegisterProperty(new Csla.PropertyInfo<bool>("UseCompleteQuantityForPriceCalculation"));
        public bool UseCompleteQuantityForPriceCalculation
        {
            get { return this.GetProperty(UseCompleteQuantityForPriceCalculationProperty); }
            set { this.SetProperty(UseCompleteQuantityForPriceCalculationProperty, value); }
        }

        /// <summary>
        /// Divisor for every price calculation: quantities are converted into multiples of this
        /// base before being priced.
        /// </summary>
        private static readonly Csla.PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty = RegisterProperty(new Csla.PropertyInfo<Quantity>("BuyingPriceBaseQuantity"));
        public Common.Quantity BuyingPriceBaseQuantity
        {
            get { return this.GetProperty(BuyingPriceBaseQuantityProperty); }
            set { this.SetProperty(BuyingPriceBaseQuantityProperty, value); }
        }

        /// <summary>
        /// TotalQuantityToOrder must be a positive whole multiple of this value, which is checked
        /// by CheckMinimumQuantityRule.
        /// </summary>
        private static readonly Csla.PropertyInfo<Quantity> PurchaseOrderBaseQuantityProperty = RegisterProperty(new Csla.PropertyInfo<Quantity>("PurchaseOrderBaseQuantity"));
        public Common.Quantity PurchaseOrderBaseQuantity
        {
            get { return this.GetProperty(PurchaseOrderBaseQuantityProperty); }
            set { this.SetProperty(PurchaseOrderBaseQuantityProperty, value); }
        }

        private static readonly Csla.PropertyInfo<Quantity> MinimumPurchaseOrderQuantityProperty = RegisterProperty(new Csla.PropertyInfo<Quantity>("MinimumPurchaseOrderQuantity"));
        public Common.Quantity MinimumPurchaseOrderQuantity
        {
            get { return this.GetProperty(MinimumPurchaseOrderQuantityProperty); }
            set { this.SetProperty(MinimumPurchaseOrderQuantityProperty, value); }
        }

        private static readonly Csla.PropertyInfo<Quantity> TotalQuantityToOrderProperty = RegisterProperty(new Csla.PropertyInfo<Quantity>("TotalQuantityToOrder"));
        /// <summary>
        /// Assigned only from OnChildChanged as the collection sum, so it stays null until a
        /// position's QuantityToOrder changes and is null for an empty collection.
        /// </summary>
        public Common.Quantity TotalQuantityToOrder
        {
            get
            {
                return this.GetProperty(TotalQuantityToOrderProperty);
            }
            private set
            {
                this.SetProperty(TotalQuantityToOrderProperty, value);
            }
        }

        /// <summary>
        /// Re-runs every rule on demand. The minimum rule lists only TotalQuantityToOrder as input,
        /// so changing MinimumPurchaseOrderQuantity or PurchaseOrderBaseQuantity alone does not
        /// re-evaluate it.
        /// </summary>
        public void CheckRules()
        {
            BusinessRules.CheckRules();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Switching modes changes which quantity feeds the tier lookup, so all position totals
            // must be recomputed.
            if (propertyName == "UseCompleteQuantityForPriceCalculation")
            {
                CalculatePrices();
            }
        }

        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            // Child events without property-change arguments, such as list add or remove
            // notifications, are ignored.
            if (e.PropertyChangedArgs != null && e.PropertyChangedArgs.PropertyName != null)
            {
                if (e.PropertyChangedArgs.PropertyName == "QuantityToOrder")
                {
                    // The total has to be refreshed before CalculatePrices, because
                    // complete-quantity mode reads TotalQuantityToOrder.
                    TotalQuantityToOrder = ColorSizes.TotalQuantityToOrder;
                    CalculatePrices();
                }

                if (e.PropertyChangedArgs.PropertyName == "BuyingPricePerUnit")
                {
                    CalculatePrices();
                }
            }
        }

        /// <summary>
        /// Recomputes BuyingPricePositionTotal for every position, overwriting earlier values; it
        /// depends on BuyingPriceBaseQuantity and, in complete-quantity mode, on
        /// TotalQuantityToOrder being current.
        /// </summary>
        private void CalculatePrices()
        {
            foreach (StockOrderCreationDialogColorSizeItem item in ColorSizes)
            {
                if (item.BuyingPricePerUnit != null)
                {
                    // A fixed price skips the tier lookup: with base 100, QuantityToOrder 200 and
                    // BuyingPricePerUnit 2.50, the total is 2.50 × 2 = 5.00.
                    item.BuyingPricePositionTotal = (decimal)item.BuyingPricePerUnit * (item.QuantityToOrder / BuyingPriceBaseQuantity);
                    continue;
                }

                // Example with positions of 300 and 200 and base 100: in complete mode both look
                // up the tier for 5 base units, otherwise for 3 and 2 respectively.
                var quantity = UseCompleteQuantityForPriceCalculation ? TotalQuantityToOrder : item.QuantityToOrder;
                Decimal baseQuantity = quantity / BuyingPriceBaseQuantity;
                decimal price = item.BuyingRelays.GetPrice(baseQuantity, false);
                // The tier price is per base unit, so it is multiplied by the position's own
                // base-unit count, for example 3 for a position of 300 at base 100.
                item.BuyingPricePositionTotal = price * (item.QuantityToOrder / BuyingPriceBaseQuantity);
            }
        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // The positive-quantity check on PurchaseOrderBaseQuantity is given the lower priority
            // number, so it runs ahead of the minimum rule.
            this.BusinessRules.AddRule(new PositiveQuantityRequiredRule(PurchaseOrderBaseQuantityProperty)
            {
                Priority = 1
            });
            this.BusinessRules.AddRule(new CheckMinimumQuantityRule(TotalQuantityToOrderProperty) { Priority = 2 });
        }

        /// <summary>
        /// Runs its checks in a fixed order and stops at the first failure, so at most one
        /// translated error is attached to TotalQuantityToOrder: minimum set, total set, minimum
        /// reached, base set, then total a positive multiple of the base.
        /// </summary>
        private class CheckMinimumQuantityRule : BusinessRule
        {
            public CheckMinimumQuantityRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                this.InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var item = context.Target as StockOrderCreationDialogArticleItem;
                // A target of another type yields no result, so the rule passes silently.
                if (item == null) return;

                if (item.MinimumPurchaseOrderQuantity == null)
                {
                    string errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("MinimumPurchaseOrderQuantityNotSet");
                    context.AddErrorResult(PrimaryProperty, errorText);
                    return;
                }

                if (item.TotalQuantityToOrder == null)
                {
                    string errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("TotalQuantityToOrderNotSet");
                    context.AddErrorResult(PrimaryProperty, errorText);
                    return;
                }

                // A minimum whose amount is 1 skips this check entirely. With minimum 50 and total
                // 40 the error reports 50, while a total of 50 or more passes on to the base
                // checks.
                if (item.MinimumPurchaseOrderQuantity.Amount != 1 && item.TotalQuantityToOrder < item.MinimumPurchaseOrderQuantity)
                {
                    string errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageStringFormat("MinimumPurchaseOrderQuantityIs_0_", item.MinimumPurchaseOrderQuantity);
                    context.AddErrorResult(PrimaryProperty, errorText);
                    return;
                }

                if (item.PurchaseOrderBaseQuantity == null)
                {
                    string errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("PurchaseOrderBaseQuantityNotSet");
                    context.AddErrorResult(PrimaryProperty, errorText);
                    return;
                }

                // The amount test short-circuits before the modulo, so a zero base never reaches
                // the division. With base 25, a total of 110 leaves 10 and fails, while 100 leaves
                // 0 and passes.
                if (item.PurchaseOrderBaseQuantity.Amount <= 0 || (item.TotalQuantityToOrder % item.PurchaseOrderBaseQuantity).Amount != 0)
                {
                    string errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageStringFormat("PurchaseOrderBaseQuantityIs_0_", item.PurchaseOrderBaseQuantity);
                    context.AddErrorResult(PrimaryProperty, errorText);
                }
            }
        }

        #endregion Business Methods

        #region Factory Methods

        /// <summary>
        /// The private constructor leaves the factory and data portal as the only ways to create
        /// instances.
        /// </summary>
        private StockOrderCreationDialogArticleItem() { }

        /// <summary>
        /// Runs on the client without a data portal round trip. CreateChild marks the new item as a
        /// child, so its parent collection handles persistence state.
        /// </summary>
        [Csla.RunLocalAttribute]
        public static StockOrderCreationDialogArticleItem Create()
        {
            return Csla.DataPortal.CreateChild<StockOrderCreationDialogArticleItem>();
        }


        #endregion Factory Methods
    }
}
