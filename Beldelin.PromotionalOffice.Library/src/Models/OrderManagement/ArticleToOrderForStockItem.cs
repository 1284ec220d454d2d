/*
 * Holds one article variant, a colour and size combination, that is to be ordered for stock, with
 * its quantity, supplier and storage location. Instances come only from the factory methods.
 * GetObject hands a SafeDataReader already positioned on a row to DataPortal.FetchChild, which
 * calls Child_Fetch to copy that row's named columns into the properties. Most setters are private
 * or internal, so outside the library only LinkArticleColorSizeId and PurchaseOrderBaseQuantity
 * can be changed.
 */
using System;
using System.Data.Common;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    [Serializable]
    public class ArticleToOrderForStockItem : DisposableBusinessBase<ArticleToOrderForStockItem>
    {
        private static readonly PropertyInfo<Int64> LinkArticleColorSizeIdProperty =
            RegisterProperty<Int64>(p => p.LinkArticleColorSizeId);
        public Int64 LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityToOrderProperty =
            RegisterProperty<Quantity>(p => p.QuantityToOrder);
        public Quantity QuantityToOrder
        {
            get { return GetProperty(QuantityToOrderProperty); }
            // Settable only within the library; because it goes through SetProperty, a change
            // marks the object dirty and runs rules.
            internal set { SetProperty(QuantityToOrderProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleNameProperty =
            RegisterProperty<string>(p => p.ArticleName);
        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            private set { SetProperty(ArticleNameProperty, value); }
        }

        private static readonly PropertyInfo<Int64> SupplierIdProperty =
            RegisterProperty<Int64>(p => p.SupplierId);
        /// <summary>
        /// Internal, like ArticleNumber, so only library code can read it.
        /// </summary>
        internal Int64 SupplierId
        {
            get { return GetProperty(SupplierIdProperty); }
            private set { SetProperty(SupplierIdProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleNumberProperty =
            RegisterProperty<string>(p => p.ArticleNumber);
        internal string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            private set { SetProperty(ArticleNumberProperty, value); }
        }

        private static readonly PropertyInfo<Int64> ColorIdProperty =
            RegisterProperty<Int64>(p => p.ColorId);
        public Int64 ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            private set { SetProperty(ColorIdProperty, value); }
        }

        private static readonly PropertyInfo<string> ColorNameProperty =
            RegisterProperty<string>(p => p.ColorName);
        public string ColorName
        {
            get { return GetProperty(ColorNameProperty); }
            private set { SetProperty(ColorNameProperty, value); }
        }

        private static readonly PropertyInfo<Int64> SizeIdProperty =
            RegisterProperty<Int64>(p => p.SizeId);
        public Int64 SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            private set { SetProperty(SizeIdProperty, value); }
        }

        private static readonly PropertyInfo<string> SizeNameProperty =
            RegisterProperty<string>(p => p.SizeName);
        public string SizeName
        {
            get { return GetProperty(SizeNameProperty); }
            private set { SetProperty(SizeNameProperty, value); }
        }

        private static readonly PropertyInfo<int> StorageLocationIdProperty =
            RegisterProperty<int>(p => p.StorageLocationId);
        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            private set { SetProperty(StorageLocationIdProperty, value); }
        }

        /// <summary>
        /// Joins the two names, e.g. Red and XL give "Red / XL"; a null name concatenates as empty,
        /// giving " / XL".
        /// </summary>
        public string ColorSizeName { get { return ColorName + " / " + SizeName; } }

        /// <summary>
        /// Plain auto-property outside CSLA's field manager: setting it does not mark the object
        /// dirty, run rules or raise change notification.
        /// </summary>
        public Quantity PurchaseOrderBaseQuantity { get; set; }

        /// <summary>
        /// Private so code outside the class cannot call new on it; the data portal still
        /// constructs it by reflection.
        /// </summary>
        private ArticleToOrderForStockItem()
        {

        }

        #region DataAccess

        private void Child_Fetch(SafeDataReader dr)
        {
            // Lets the private setters assign without the authorization and rule checks
            // SetProperty would otherwise run.
            using (BypassPropertyChecks)
            {
                ArticleName = dr.GetString("ArticleName");
                ArticleNumber = dr.GetString("ArticleNumber");
                ColorId = dr.GetInt64("ColorId");
                ColorName = dr.GetString("ColorName");
                LinkArticleColorSizeId = dr.GetInt64("LinkArticleColorSizeId");
                QuantityToOrder = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "QuantityToOrder");
                SizeId = dr.GetInt64("SizeId");
                SizeName = dr.GetString("SizeName");
                // Read as a 32-bit integer to match the int property, unlike the 64-bit ids;
                // SafeDataReader yields 0 for a NULL column.
                StorageLocationId = dr.GetInt32("StorageLocationId");
                SupplierId = dr.GetInt64("SupplierId");
                PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PurchaseOrderBaseQuantity");
            }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Returns a new child whose managed properties hold their defaults, 0 for ids and null for
        /// names, since nothing in the class sets them on creation.
        /// </summary>
        public static ArticleToOrderForStockItem NewObject()
        {
            return DataPortal.CreateChild<ArticleToOrderForStockItem>();
        }

        /// <summary>
        /// Child_Fetch does not call Read, so the caller must already have moved the reader onto
        /// the wanted row; being internal, only library code can call it.
        /// </summary>
        internal static ArticleToOrderForStockItem GetObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<ArticleToOrderForStockItem>(dr);
        }

        #endregion
    }
}
