/*
 * A child business object for one article, color and size row in the list of articles to order for
 * future rotation. GetObject hands the reader to DataPortal.FetchChild, which builds the object
 * through the private constructor and runs Child_Fetch. Child_Fetch fills only the identity and
 * description fields, by column position. The four quantity properties are not read there, so they
 * keep their defaults until a caller assigns them through their public setters. NeededQuantity is
 * derived from those four quantities each time it is read, so it is only meaningful after they
 * have been set.
 */
using System;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{

    /// <summary>
    /// Business objects have to be serializable so the data portal can move them between its client
    /// and server sides.
    /// </summary>
    [Serializable]
    public class ArticleToOrderForFutureRotationItem : DisposableBusinessBase<ArticleToOrderForFutureRotationItem>
    {
        #region Datafields
        /// <summary>
        /// The identity and description properties have private setters, so in the shown code only
        /// Child_Fetch assigns them.
        /// </summary>
        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty(p => p.LinkArticleColorSizeId);
        public long LinkArticleColorSizeId
        {
            get { return GetProperty<long>(LinkArticleColorSizeIdProperty); }
            private set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty(p => p.ArticleName);
        public string ArticleName
        {
            get { return GetProperty<string>(ArticleNameProperty); }
            private set { SetProperty(ArticleNameProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty(p => p.ArticleNumber);
        public string ArticleNumber
        {
            get { return GetProperty<string>(ArticleNumberProperty); }
            private set { SetProperty(ArticleNumberProperty, value); }
        }

        private static readonly PropertyInfo<long> SupplierIdProperty = RegisterProperty(p => p.SupplierId);
        public long SupplierId
        {
            get { return GetProperty<long>(SupplierIdProperty); }
            private set { SetProperty(SupplierIdProperty, value); }
        }

        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty(p => p.StorageLocationId);
        public int StorageLocationId
        {
            get { return GetProperty<int>(StorageLocationIdProperty); }
            private set { SetProperty(StorageLocationIdProperty, value); }
        }

        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty(p => p.ArticleId);
        public long ArticleId
        {
            get { return GetProperty<long>(ArticleIdProperty); }
            private set { SetProperty(ArticleIdProperty, value); }
        }

        private static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty(p => p.SizeId);
        public long SizeId
        {
            get { return GetProperty<long>(SizeIdProperty); }
            private set { SetProperty(SizeIdProperty, value); }
        }

        private static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty(p => p.ColorId);
        public long ColorId
        {
            get { return GetProperty<long>(ColorIdProperty); }
            private set { SetProperty(ColorIdProperty, value); }
        }

        /// <summary>
        /// The quantity properties are public to set because Child_Fetch never loads them, and
        /// callers fill them in after the fetch.
        /// </summary>
        private static readonly PropertyInfo<Beldelin.PromotionalOffice.Common.Quantity> QuantityOnStockProperty = RegisterProperty(p => p.QuantityOnStock);
        public Beldelin.PromotionalOffice.Common.Quantity QuantityOnStock
        {
            get { return GetProperty<Beldelin.PromotionalOffice.Common.Quantity>(QuantityOnStockProperty); }
            set { SetProperty(QuantityOnStockProperty, value); }
        }

        private static readonly PropertyInfo<Beldelin.PromotionalOffice.Common.Quantity> QuantityInPurchaseOrdersProperty = RegisterProperty(p => p.QuantityInPurchaseOrders);
        public Beldelin.PromotionalOffice.Common.Quantity QuantityInPurchaseOrders
        {
            get { return GetProperty<Beldelin.PromotionalOffice.Common.Quantity>(QuantityInPurchaseOrdersProperty); }
            set { SetProperty(QuantityInPurchaseOrdersProperty, value); }
        }

        private static readonly PropertyInfo<Beldelin.PromotionalOffice.Common.Quantity> QuantityNeededInIndentsOrdersProperty = RegisterProperty(p => p.QuantityNeededInIndentsOrders);
        public Beldelin.PromotionalOffice.Common.Quantity QuantityNeededInIndentsOrders
        {
            get { return GetProperty<Beldelin.PromotionalOffice.Common.Quantity>(QuantityNeededInIndentsOrdersProperty); }
            set { SetProperty(QuantityNeededInIndentsOrdersProperty, value); }
        }

        private static readonly PropertyInfo<Beldelin.PromotionalOffice.Common.Quantity> StockMinimumQuantityProperty = RegisterProperty(p => p.StockMinimumQuantity);
        public Beldelin.PromotionalOffice.Common.Quantity StockMinimumQuantity
        {
            get { return GetProperty<Beldelin.PromotionalOffice.Common.Quantity>(StockMinimumQuantityProperty); }
            set { SetProperty(StockMinimumQuantityProperty, value); }
        }

        /// <summary>
        /// The value is recomputed on every read as indents plus stock minimum, minus purchase
        /// orders, minus stock. Example: indents 10, minimum 5, in purchase orders 3, on stock 4
        /// gives 10 + 5 − 3 − 4 = 8.
        /// </summary>
        public Beldelin.PromotionalOffice.Common.Quantity NeededQuantity
        {
            get
            {
                Beldelin.PromotionalOffice.Common.Quantity neededQuantity = QuantityNeededInIndentsOrders;
                // The SaveSum and SaveSub helpers are used instead of operators so each step goes
                // through Beldelin.PromotionalOffice.Common.Quantity; their handling of unset values is theirs, not this
                // property's.
                neededQuantity = Beldelin.PromotionalOffice.Common.Quantity.SaveSum(neededQuantity, StockMinimumQuantity);
                neededQuantity = Beldelin.PromotionalOffice.Common.Quantity.SaveSub(neededQuantity, QuantityInPurchaseOrders);
                neededQuantity = Beldelin.PromotionalOffice.Common.Quantity.SaveSub(neededQuantity, QuantityOnStock);
                return neededQuantity;
            }
        }
        #endregion

        #region GetObject

        /// <summary>
        /// The constructor is private, so instances come only through GetObject and the data
        /// portal.
        /// </summary>
        private ArticleToOrderForFutureRotationItem() { }

        private void Child_Fetch(SafeDataReader dr)
        {
            // BypassPropertyChecks lets the private setters write values without running
            // authorization and business rules for each assignment during the load.
            using (BypassPropertyChecks)
            {
                // Columns are read by position, in this order: storage location, link id, article,
                // size, color, name, number and supplier. The query that feeds this reader has to
                // return its columns in exactly that order, or values land in the wrong properties
                // or the typed getters fail.
                StorageLocationId = dr.GetInt32(0);
                LinkArticleColorSizeId = dr.GetInt64(1);
                ArticleId = dr.GetInt64(2);
                SizeId = dr.GetInt64(3);
                ColorId = dr.GetInt64(4);
                ArticleName = dr.GetString(5);
                ArticleNumber = dr.GetString(6);
                SupplierId = dr.GetInt64(7);
            }
        }

        /// <summary>
        /// This reads only the row the reader is on now. The caller advances the reader and calls
        /// this once per row.
        /// </summary>
        public static ArticleToOrderForFutureRotationItem GetObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<ArticleToOrderForFutureRotationItem>(dr);
        }
        #endregion
    }
}
