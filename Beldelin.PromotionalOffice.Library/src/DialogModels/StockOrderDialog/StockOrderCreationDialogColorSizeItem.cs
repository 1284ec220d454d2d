/*
 * Holds one color and size row of a stock order creation dialog: the quantity to order, color and
 * size ids and names (own and supplier), buying price figures, a latest delivery date, a text
 * value and a list of buying relays. Each value is registered once as a static PropertyInfo and
 * kept in the CSLA field manager, so SetProperty runs the rules attached to that property and
 * tracks changes. The constructor marks the object as a child, so its parent saves it. The only
 * rule added here keeps the quantity to order non-negative.
 */
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using System;
using Csla;
using System.Data.SqlClient;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog
{
    /// <summary>
    /// CSLA needs the object to be serializable so it can clone it for undo and move it through the
    /// data portal.
    /// </summary>
    [Serializable]
    public class StockOrderCreationDialogColorSizeItem : BusinessBase<StockOrderCreationDialogColorSizeItem>
    {
        #region Properties

        /// <summary>
        /// RegisterProperty ties this static descriptor to QuantityToOrder through the lambda;
        /// GetProperty and SetProperty use it as the key into the field manager, and the
        /// non-negative rule is bound to it.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityToOrderProperty = RegisterProperty<Quantity>(p => p.QuantityToOrder);
        public Quantity QuantityToOrder
        {
            get { return GetProperty(QuantityToOrderProperty); }
            set { SetProperty(QuantityToOrderProperty, value); }
        }
        private static readonly PropertyInfo<int> ColorIdProperty = RegisterProperty<int>(p => p.ColorId);
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }
        private static readonly PropertyInfo<string> ColorNameProperty = RegisterProperty<string>(p => p.ColorName);
        public string ColorName
        {
            get { return GetProperty(ColorNameProperty); }
            set { SetProperty(ColorNameProperty, value); }
        }
        private static readonly PropertyInfo<int> LinkArticleColorSizeIdProperty = RegisterProperty<int>(p => p.LinkArticleColorSizeId);
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }
        private static readonly PropertyInfo<int> SizeIdProperty = RegisterProperty<int>(p => p.SizeId);
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }
        private static readonly PropertyInfo<string> SizeNameProperty = RegisterProperty<string>(p => p.SizeName);
        public string SizeName
        {
            get { return GetProperty(SizeNameProperty); }
            set { SetProperty(SizeNameProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierColorNameProperty = RegisterProperty<string>(p => p.SupplierColorName);
        public string SupplierColorName
        {
            get { return GetProperty(SupplierColorNameProperty); }
            set { SetProperty(SupplierColorNameProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierSizeNameProperty = RegisterProperty<string>(p => p.SupplierSizeName);
        public string SupplierSizeName
        {
            get { return GetProperty(SupplierSizeNameProperty); }
            set { SetProperty(SupplierSizeNameProperty, value); }
        }

        /// <summary>
        /// Read-only from outside: it has no setter, so callers fill the list the getter returns
        /// instead of replacing it.
        /// </summary>
        private static readonly PropertyInfo<RelayList> BuyingRelaysProperty = RegisterProperty<RelayList>(p => p.BuyingRelays);
        public RelayList BuyingRelays
        {
            get
            {
                // The list is created lazily on first read; later reads return the same instance.
                if (!FieldManager.FieldExists(BuyingRelaysProperty))
                {
                    // LoadProperty stores the new empty list without running rules or marking the
                    // object dirty, so merely reading BuyingRelays does not change the object's
                    // state.
                    LoadProperty(BuyingRelaysProperty, RelayList.NewRelayList());
                }
                return GetProperty(BuyingRelaysProperty);
            }
        }

        private static readonly PropertyInfo<decimal> BuyingPricePositionTotalProperty = RegisterProperty<decimal>(p => p.BuyingPricePositionTotal);
        public decimal BuyingPricePositionTotal
        {
            get { return GetProperty(BuyingPricePositionTotalProperty); }
            set { SetProperty(BuyingPricePositionTotalProperty, value); }
        }

        private static readonly PropertyInfo<DateTime> LatestDeliveryDateProperty = RegisterProperty<DateTime>(p => p.LatestDeliveryDate);
        public DateTime LatestDeliveryDate
        {
            get { return GetProperty(LatestDeliveryDateProperty); }
            set { SetProperty(LatestDeliveryDateProperty, value); }
        }


        /// <summary>
        /// Nullable, so a row can have no unit price at all, which is kept apart from a price of
        /// zero.
        /// </summary>
        private static readonly PropertyInfo<decimal?> BuyingPricePerUnitProperty = RegisterProperty<decimal?>(p => p.BuyingPricePerUnit);
        public decimal? BuyingPricePerUnit
        {
            get { return GetProperty(BuyingPricePerUnitProperty); }
            set { SetProperty(BuyingPricePerUnitProperty, value); }
        }


        private static readonly PropertyInfo<string> AdditionalEkProperty = RegisterProperty<string>(p => p.AdditionalEk);
        public string AdditionalEk
        {
            get { return GetProperty(AdditionalEkProperty); }
            set { SetProperty(AdditionalEkProperty, value); }
        }

        #endregion

        #region ChildFactory

        /// <summary>
        /// A public constructor with no factory call; MarkAsChild means the object cannot be saved
        /// on its own and is saved only through its parent.
        /// </summary>
        public StockOrderCreationDialogColorSizeItem()
        {
            MarkAsChild();
        }

        #endregion

        #region BusinessRules

        /// <summary>
        /// Rules are registered once per type, not once per instance, and then run for every
        /// instance.
        /// </summary>
        protected override void AddBusinessRules()
        {
            // Priority 0 puts this rule in the first group CSLA runs when QuantityToOrder changes
            // or all rules are checked.
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(QuantityToOrderProperty) { Priority = 0 });
            // The base call keeps the rules that BusinessBase registers by itself.
            base.AddBusinessRules();
        }

        #endregion
    }
}
