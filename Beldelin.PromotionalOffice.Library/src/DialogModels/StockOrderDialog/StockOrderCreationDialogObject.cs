/*
 * Holds the editable state of a dialog that creates a stock order: supplier, dates, texts,
 * currency, delivery address, payment modes and a collection of articles whose color/size items
 * carry the quantities to order. Public properties are backed by CSLA managed properties
 * registered once in static fields. The address and payment-mode list are created the first time
 * they are read, while the article collection is loaded in DataPortal_Create, so instances must
 * come from Create. A validation rule on Articles reports an error when nothing is to be ordered.
 * OnChildChanged rechecks that rule when a child reports TotalQuantityToOrder and moves
 * WishDeliveryDate to the earliest latest-delivery date of the items being ordered.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog
{
    using System;
    using System.Linq;
    using Csla;
    using Csla.Core;
    using Csla.Rules;
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Library.Commands.Factories;
    using Beldelin.PromotionalOffice.Library.Models.StockManagement;
    using Beldelin.PromotionalOffice.Module.Translator;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.Models.Common;

    /// <summary>
    /// Marked serializable so CSLA's data portal can serialize and clone the object graph.
    /// </summary>
    [Serializable]
    public class StockOrderCreationDialogObject : BusinessBase<StockOrderCreationDialogObject>
    {
        #region PropertyInfo definitions

        private static readonly PropertyInfo<OrderDeliveryNoteAddress> AddressProperty =
         RegisterProperty<OrderDeliveryNoteAddress>(p => p.Address);

        private static readonly PropertyInfo<StockOrderCreationDialogArticleColletion> ArticlesProperty =
            RegisterProperty<StockOrderCreationDialogArticleColletion>(p => p.Articles);

        private static readonly PropertyInfo<OrderPaymentModeList> OrderPaymentModesProperty = RegisterProperty<OrderPaymentModeList>(p => p.OrderPaymentModes);
        private static readonly PropertyInfo<long> SupplierIdProperty = RegisterProperty<long>(p => p.SupplierId);
        private static readonly PropertyInfo<long> CreditorNumberProperty = RegisterProperty<long>(p => p.CreditorNumber);
        private static readonly PropertyInfo<bool> IsProductionSupplierProperty = RegisterProperty<bool>(p => p.IsProductionSupplier);
        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);
        private static readonly PropertyInfo<long?> DispatchTypeIdProperty = RegisterProperty<long?>(p => p.DispatchTypeId);
        private static readonly PropertyInfo<long?> DeliveryTermIdProperty = RegisterProperty<long?>(p => p.DeliveryTermId);
        private static readonly PropertyInfo<string> HeaderTextProperty = RegisterProperty<string>(p => p.HeaderText);
        private static readonly PropertyInfo<string> FooterTextProperty = RegisterProperty<string>(p => p.FooterText);
        private static readonly PropertyInfo<string> InternOrderNoticeProperty = RegisterProperty<string>(p => p.InternOrderNotice);
        /// <summary>
        /// The DateTime.Today default is evaluated once, when these static fields initialize, so
        /// every instance created later in the same process starts with the date of that moment,
        /// not the current day.
        /// </summary>
        private static readonly PropertyInfo<DateTime> SupplierDateProperty = RegisterProperty<DateTime>(p => p.SupplierDate, "SupplierDate", DateTime.Today);
        private static readonly PropertyInfo<DateTime> WishDeliveryDateProperty = RegisterProperty<DateTime>(p => p.WishDeliveryDate, "WishDeliveryDate", DateTime.Today);
        private static readonly PropertyInfo<string> SupplierNameProperty = RegisterProperty<string>(p => p.SupplierName);
        /// <summary>
        /// These PODate-backed fields are internal, so other types in the same assembly can reach
        /// them; the matching public properties expose them as DateTime? and convert on set.
        /// </summary>
        internal static readonly PropertyInfo<PODate> ClosingDateProperty = RegisterProperty<PODate>(p => p.ClosingDate);
        internal static readonly PropertyInfo<PODate> IncomingDateProperty = RegisterProperty<PODate>(p => p.IncomingDate);
        internal static readonly PropertyInfo<PODate> SendingOutDateProperty = RegisterProperty<PODate>(p => p.SendingOutDate);
        internal static readonly PropertyInfo<string> OwnOrderNumberProperty = RegisterProperty<string>(p => p.OwnOrderNumber);
        internal static readonly PropertyInfo<string> ProformaNumberProperty = RegisterProperty<string>(p => p.ProformaNumber);
        internal static readonly PropertyInfo<string> SupplierInvoiceNumberProperty = RegisterProperty<string>(p => p.SupplierInvoiceNumber);
        internal static readonly PropertyInfo<string> AdditionalCostTextProperty = RegisterProperty<string>(p => p.AdditionalCostText);
        internal static readonly PropertyInfo<string> AdditionalCostCurrencyProperty = RegisterProperty<string>(p => p.AdditionalCostCurrency);
        internal static readonly PropertyInfo<string> AdditionalCostValueProperty = RegisterProperty<string>(p => p.AdditionalCostValue);
        private static readonly PropertyInfo<decimal> CurrencyFactorProperty = RegisterProperty<decimal>(p => p.CurrencyFactor);

        /// <summary>
        /// Attaches the order-quantity check to Articles; it runs on every full rule check and when
        /// OnChildChanged rechecks Articles.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            BusinessRules.AddRule(new CheckOrderQuantityRule(ArticlesProperty));
        }

        /// <summary>
        /// Validation rule that fails the Articles property when the collection reports no quantity
        /// to order.
        /// </summary>
        private class CheckOrderQuantityRule : BusinessRule
        {
            public CheckOrderQuantityRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                // Declares the primary property as input, so CSLA supplies its value to the rule
                // context; Execute itself reads the collection through the target instead.
                InputProperties = new System.Collections.Generic.List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // If the rule is attached to any other type, the cast yields null and the rule
                // passes without adding a result.
                StockOrderCreationDialogObject target = context.Target as StockOrderCreationDialogObject;
                if (target == null)
                {
                    return;
                }

                if (!target.Articles.HasQuantityToOrder)
                {
                    // The message text is resolved at run time through the translator service from
                    // the current rules context, using the key "NothingToOrderFound", so it is
                    // shown in the user's language.
                    var translateService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

                    string errorMessage = translateService.GetLanguageString("NothingToOrderFound");
                    context.AddErrorResult(PrimaryProperty, errorMessage);
                }
            }
        }

        private static readonly PropertyInfo<string> CurrencyShowProperty = RegisterProperty<string>(p => p.CurrencyShow);

        private static readonly PropertyInfo<long> CurrencyIdProperty = RegisterProperty<long>(p => p.CurrencyId);

        #endregion

        public long SupplierId
        {
            get { return GetProperty(SupplierIdProperty); }
            set { SetProperty(SupplierIdProperty, value); }
        }

        public long CreditorNumber
        {
            get { return GetProperty(CreditorNumberProperty); }
            set { SetProperty(CreditorNumberProperty, value); }
        }

        public bool IsProductionSupplier
        {
            get { return GetProperty(IsProductionSupplierProperty); }
            set { SetProperty(IsProductionSupplierProperty, value); }
        }

        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        /// <summary>
        /// Read-only: the collection is loaded only in DataPortal_Create, and callers add to it
        /// through AddArticle.
        /// </summary>
        public StockOrderCreationDialogArticleColletion Articles
        {
            get { return GetProperty(ArticlesProperty); }
        }

        public OrderPaymentModeList OrderPaymentModes
        {
            get
            {
                // Lazy creation on first read; LoadProperty stores the new list without marking
                // the object dirty or running rules, so merely reading the property leaves the
                // dialog unchanged.
                if (!FieldManager.FieldExists(OrderPaymentModesProperty))
                {
                    LoadProperty(OrderPaymentModesProperty, OrderPaymentModeList.NewAssignedPaymentModeList());
                }
                return GetProperty(OrderPaymentModesProperty);
            }
        }

        public OrderDeliveryNoteAddress Address
        {
            get
            {
                // Same lazy pattern as the payment modes: a fresh address is created and loaded
                // silently on first access.
                if (!FieldManager.FieldExists(AddressProperty))
                {
                    LoadProperty(AddressProperty, OrderDeliveryNoteAddress.Create());
                }
                return GetProperty(AddressProperty);
            }
        }

        public long? DispatchTypeId
        {
            get { return GetProperty(DispatchTypeIdProperty); }
            set { SetProperty(DispatchTypeIdProperty, value); }
        }

        public long? DeliveryTermId
        {
            get { return GetProperty(DeliveryTermIdProperty); }
            set { SetProperty(DeliveryTermIdProperty, value); }
        }

        public string HeaderText
        {
            get { return GetProperty(HeaderTextProperty); }
            set { SetProperty(HeaderTextProperty, value); }
        }

        public string FooterText
        {
            get { return GetProperty(FooterTextProperty); }
            set { SetProperty(FooterTextProperty, value); }
        }

        public string InternOrderNotice
        {
            get { return GetProperty(InternOrderNoticeProperty); }
            set { SetProperty(InternOrderNoticeProperty, value); }
        }

        public DateTime SupplierDate
        {
            get { return GetProperty(SupplierDateProperty); }
            set { SetProperty(SupplierDateProperty, value); }
        }

        public DateTime WishDeliveryDate
        {
            get { return GetProperty(WishDeliveryDateProperty); }
            set { SetProperty(WishDeliveryDateProperty, value); }
        }

        public string SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
            set { SetProperty(SupplierNameProperty, value); }
        }

        /// <summary>
        /// The value is stored as PODate; SetPropertyConvert converts the incoming DateTime? to
        /// that type, and the getter relies on a conversion from PODate back to DateTime?.
        /// </summary>
        public DateTime? ClosingDate
        {
            get { return GetProperty(ClosingDateProperty); }
            set { SetPropertyConvert(ClosingDateProperty, value); }
        }

        public DateTime? IncomingDate
        {
            get { return GetProperty(IncomingDateProperty); }
            set { SetPropertyConvert(IncomingDateProperty, value); }
        }

        public DateTime? SendingOutDate
        {
            get { return GetProperty(SendingOutDateProperty); }
            set { SetPropertyConvert(SendingOutDateProperty, value); }
        }

        public string OwnOrderNumber
        {
            get { return GetProperty(OwnOrderNumberProperty); }
            set { SetProperty(OwnOrderNumberProperty, value); }
        }

        public string ProformaNumber
        {
            get { return GetProperty(ProformaNumberProperty); }
            set { SetProperty(ProformaNumberProperty, value); }
        }

        public string SupplierInvoiceNumber
        {
            get { return GetProperty(SupplierInvoiceNumberProperty); }
            set { SetProperty(SupplierInvoiceNumberProperty, value); }
        }

        public string AdditionalCostText
        {
            get { return GetProperty(AdditionalCostTextProperty); }
            set { SetProperty(AdditionalCostTextProperty, value); }
        }

        public string AdditionalCostCurrency
        {
            get { return GetProperty(AdditionalCostCurrencyProperty); }
            set { SetProperty(AdditionalCostCurrencyProperty, value); }
        }

        public string AdditionalCostValue
        {
            get { return GetProperty(AdditionalCostValueProperty); }
            set { SetProperty(AdditionalCostValueProperty, value); }
        }

        public decimal CurrencyFactor
        {
            get { return GetProperty(CurrencyFactorProperty); }
            set { SetProperty(CurrencyFactorProperty, value); }
        }

        public string CurrencyShow
        {
            get { return GetProperty(CurrencyShowProperty); }
            set { SetProperty(CurrencyShowProperty, value); }
        }

        /// <summary>
        /// Scans every color/size item with a nonzero quantity and keeps the earliest
        /// LatestDeliveryDate; if nothing is ordered it returns null. For example, items with
        /// amounts 5, 0 and 3 and dates on days 10, 1 and 4 give day 4, because the day-1 item has
        /// no quantity.
        /// </summary>
        public DateTime? MinimumDateOfAllItemsToOrder
        {
            get
            {
                DateTime? minimumDeliveryDate = null;
                foreach (StockOrderCreationDialogArticleItem article in Articles)
                {
                    foreach (StockOrderCreationDialogColorSizeItem colorSizeItem in article.ColorSizes)
                    {
                        if (colorSizeItem.QuantityToOrder.Amount != 0)
                        {
                            if (!minimumDeliveryDate.HasValue)
                            {
                                minimumDeliveryDate = colorSizeItem.LatestDeliveryDate;
                            }
                            else if (minimumDeliveryDate.Value > colorSizeItem.LatestDeliveryDate)
                            {
                                minimumDeliveryDate = colorSizeItem.LatestDeliveryDate;
                            }
                        }
                    }
                }
                return minimumDeliveryDate;
            }
        }

        /// <summary>
        /// True when all ordered items share one LatestDeliveryDate; it also returns true when no
        /// item has a quantity. It stops at the first date that differs from the first ordered
        /// item's date.
        /// </summary>
        public bool AllItemsToOrderHaveSameDate
        {
            get
            {
                DateTime? compareDate = null;
                foreach (StockOrderCreationDialogArticleItem article in Articles)
                {
                    foreach (StockOrderCreationDialogColorSizeItem colorSizeItem in article.ColorSizes)
                    {
                        if (colorSizeItem.QuantityToOrder.Amount != 0)
                        {
                            if (!compareDate.HasValue)
                            {
                                compareDate = colorSizeItem.LatestDeliveryDate;
                            }
                            else if (compareDate.Value != colorSizeItem.LatestDeliveryDate)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }

        public long CurrencyId
        {
            get { return GetProperty(CurrencyIdProperty); }
            set { SetProperty(CurrencyIdProperty, value); }
        }

        #region Business methods

        /// <summary>
        /// Adding an article that is already present returns the existing item instead of adding a
        /// duplicate.
        /// </summary>
        public StockOrderCreationDialogArticleItem AddArticle(long articleId)
        {
            if (Articles.Contains(articleId))
            {
                return Articles.GetItem(articleId);
            }

            var new_article = OrderFactory.CreateStockOrderDialogArticle(articleId);

            // The factory may return null; in that case nothing is added and null is passed back
            // to the caller.
            if (new_article != null)
                Articles.Add(new_article);
            return new_article;
        }

        /// <summary>
        /// Runs every registered rule, including the order-quantity check, so the caller can read
        /// validity after editing quantities.
        /// </summary>
        public void CheckRules()
        {
            BusinessRules.CheckRules();
        }

        #endregion

        #region Factory methods

        /// <summary>
        /// Goes through the data portal so DataPortal_Create runs; the constructor is private, so
        /// this is the way to get an instance.
        /// </summary>
        public static StockOrderCreationDialogObject Create()
        {
            return DataPortal.Create<StockOrderCreationDialogObject>();
        }

        /// <summary>
        /// RunLocal keeps creation on the calling side instead of sending it through a remote data
        /// portal.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Articles must be loaded before the base call, because CSLA's base DataPortal_Create
            // checks all rules, and the quantity rule reads target.Articles.
            LoadProperty(ArticlesProperty,
                StockOrderCreationDialogArticleColletion.Create());
            base.DataPortal_Create();
        }

        private StockOrderCreationDialogObject()
        {
            // Prevent direct creation
        }
        #endregion


        /// <summary>
        /// Rules are rechecked only for the TotalQuantityToOrder notification; other child changes
        /// skip validation but still update the wish date.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            if (e.PropertyChangedArgs != null && e.PropertyChangedArgs.PropertyName != null)
            {
                if (e.PropertyChangedArgs.PropertyName == "TotalQuantityToOrder")
                {
                    BusinessRules.CheckRules(ArticlesProperty);
                }
            }
            // Runs after every child change, so a WishDeliveryDate the user typed is overwritten
            // whenever a child item changes and some item has a quantity.
            UpdateLatestDeliveryDate();
        }

        /// <summary>
        /// Same minimum as MinimumDateOfAllItemsToOrder, computed with DateTime.MaxValue as the "no
        /// item found" marker instead of null.
        /// </summary>
        private void UpdateLatestDeliveryDate()
        {
            DateTime minDateToDeliver = DateTime.MaxValue;
            foreach (StockOrderCreationDialogArticleItem article in Articles)
            {
                foreach (StockOrderCreationDialogColorSizeItem colorSize in article.ColorSizes)
                {
                    if (colorSize.QuantityToOrder.Amount != 0 && colorSize.LatestDeliveryDate < minDateToDeliver)
                    {
                        minDateToDeliver = colorSize.LatestDeliveryDate;
                    }
                }
            }

            // When no item has a quantity, WishDeliveryDate keeps its current value. Otherwise the
            // setter marks the object dirty and raises PropertyChanged.
            if (minDateToDeliver != DateTime.MaxValue)
            {
                WishDeliveryDate = minDateToDeliver;
            }
        }

        /// <summary>
        /// Raises the quantity of each single color/size article first to the article's minimum
        /// purchase quantity, then to the next step of its base quantity. For example, with minimum
        /// 50, base 12 and 30 ordered, 20 is added to reach 50; 50 % 12 leaves 2, which is passed
        /// with 12 to Quantity.SaveSub, and a non-null, nonzero result is added as well.
        /// </summary>
        public void UpdateQuantitiesToMatchMinimumAndBasePurchaseOrderQuantities()
        {
            foreach (var article in Articles)
            {
                //if order is not single color,
                //do not fix missing quantities, so the user have to select quantities for each color
                if (article.ColorSizes.Count != 1)
                {
                    continue;
                }

                var colorSizeItem = article.ColorSizes[0];
                // The whole shortfall goes onto the single color/size item, because it is the
                // article's only item.
                if (article.TotalQuantityToOrder < article.MinimumPurchaseOrderQuantity)
                {
                    var missingQuantity = article.MinimumPurchaseOrderQuantity - article.TotalQuantityToOrder;
                    colorSizeItem.QuantityToOrder += missingQuantity;
                }

                // Reads TotalQuantityToOrder again after the first adjustment, so this relies on
                // the article total already reflecting the increased item quantity.
                var quantityToFillBase = article.TotalQuantityToOrder % article.PurchaseOrderBaseQuantity;

                if (quantityToFillBase.Amount != 0)
                {
                    var missingQuantity = Quantity.SaveSub(article.PurchaseOrderBaseQuantity, 
                        quantityToFillBase);
                    // Nothing is added when SaveSub returns null or a zero amount, so the quantity
                    // is left unchanged in those cases.
                    if (missingQuantity != null && missingQuantity.Amount != 0)
                    {
                        colorSizeItem.QuantityToOrder += missingQuantity;
                    }
                }
            }
        }
    }
}
