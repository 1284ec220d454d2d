/*
 * Models one article position in a stock receipt without an order: it holds the article, its
 * color-size link, prices and unit, and spreads the received quantity over a child list of storage
 * areas. The total to book is not stored; it is summed from the storage area items each time it is
 * read. Changes inside the storage area list are raised as changes of the list property, and a
 * business rule then reports QuantityToBook as changed too, so bound views refresh the total.
 * Callers fill the storage area list before calling SetAmount, because SetAmount only writes into
 * areas that are already in the list.
 */
using System;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptWithoutOrderDialog
{
    /// <summary>
    /// Represents an article position of the stock receipt without an order.
    /// </summary>
    [Serializable]
    public class BookStockReceiptWithoutOrderDialogPositionItem : DisposableBusinessBase<BookStockReceiptWithoutOrderDialogPositionItem>
    {


        #region Business Methods

        #region Fields

        private string articleNumber;
        private string articleName = string.Empty;
        private long articleId;
        private long lacsId;
        #endregion


        #region Properties

        public BookStockReceiptWithoutOrderDialogStorageAreaList StorageAreaList
        {
            get { return GetProperty(_storageAreaListProperty); }
        }

        /// <summary>
        /// The amount of the article which was booked in the different areas.
        /// </summary>
        public Quantity QuantityToBook
        {
            get
            {
                // The total stays null when the list is empty; otherwise each area's
                // QuantityToBook is folded into it through Quantity.SaveSum.
                Quantity total = null;

                foreach (BookStockReceiptWithoutOrderDialogStorageAreaItem item in StorageAreaList)
                {
                    total = Quantity.SaveSum(total, item.QuantityToBook);
                }

                return total;
            }
        }


        /// <summary>
        /// The article number.
        /// </summary>
        public string ArticleNumber
        {
            get { return articleNumber; }
            internal set { articleNumber = value; }
        }

        /// <summary>
        /// The name of the article.
        /// </summary>
        public string ArticleName
        {
            get { return articleName; }
            internal set { articleName = value; }
        }


        /// <summary>
        /// article ID 
        /// </summary>
        public long ArticleId
        {
            get { return articleId; }
            set { articleId = value; }
        }

        /// <summary>
        /// linkarticlecolorsizeId
        /// </summary>
        public long LacsId
        {
            get { return lacsId; }
            set { lacsId = value; }
        }


        /// <summary>
        /// Price in supplier currency
        /// </summary>
        public decimal BuyingPricePerUnit {get; set;}


        public decimal? PurchasingCosts { get; set; }

        /// <summary>
        /// unit of article initally.
        /// </summary>
        public Unit InititalUnit { get; set; }
        
        #endregion

        #endregion
        

        /// <summary>
        /// Create BookStockReceiptWithoutOrderDialogPositionItem.
        /// </summary>
        /// <remarks>Constructor is private because new positions
        /// are created through the position list.</remarks>
        /// <returns>Empty BookStockReceiptWithoutOrderDialogPositionItem object.</returns>
        private BookStockReceiptWithoutOrderDialogPositionItem()
        { /* require use of factory method */ }

        #region Property Definitions

        private static readonly PropertyInfo<BookStockReceiptWithoutOrderDialogStorageAreaList> _storageAreaListProperty =
            RegisterProperty(p => p.StorageAreaList, RelationshipTypes.Child);

        /// <summary>
        /// Registered only so the rule in AddBusinessRules can name it; the QuantityToBook getter
        /// does not read it and computes the sum itself.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityToBookProperty =
            RegisterProperty<Quantity>(p => p.QuantityToBook);


        #endregion

        /// <summary>
        /// Creates a new child object.
        /// </summary>
        protected override void Child_Create()
        {
            // The list must exist before FillStorageAreaList, SetAmount, FillEmptyAreas or
            // QuantityToBook run, since all of them use StorageAreaList directly.
            LoadProperty(_storageAreaListProperty, new BookStockReceiptWithoutOrderDialogStorageAreaList());
            
            base.Child_Create();
        }


        protected override object GetIdValue()
        {
            // The color-size link id serves as identity; the owning dialog's AddPosition throws on
            // a second position with the same LacsId, so it is unique within that list.
            return lacsId;
        }
        


        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            //When the underlying storage are changes, the QuantityToBook changes, need to notify that
            BusinessRules.AddRule(new NotifyChangedWhenInputChanged(_storageAreaListProperty, new[] { QuantityToBookProperty }));                   
        }

        

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            // Only changes whose child object is the storage area list are raised as a change of
            // that property, which triggers the NotifyChangedWhenInputChanged rule so that
            // QuantityToBook is reported as changed as well.
            if (e.ChildObject == StorageAreaList)
            {
                PropertyHasChanged(_storageAreaListProperty);
            }
        }


        internal void OptimizeForTransfer()
        {
            StorageAreaList.OptimizeForTransfer();
        }


        public void FillStorageAreaList(int storageLocationId, long linkArticleColorSizeId, Unit initialUnit)
        {
            StorageAreaList.FillStorageAreaList(storageLocationId, linkArticleColorSizeId, initialUnit);
            PropertyHasChanged(_storageAreaListProperty);
        }

        public void SetAmount(Quantity quantity)
        {
            foreach (BookStockReceiptWithoutOrderDialogStorageAreaItem item in StorageAreaList)
            {
                // The first area reserved for this article gets the whole quantity, and every
                // other area keeps its current value. Example: with areas [A usable, B reserved],
                // B receives the amount even though A comes first.
                if (item.IsReservedForThisArticle)
                {
                    item.QuantityToBook = quantity;
                    return;
                }
            }

            foreach (BookStockReceiptWithoutOrderDialogStorageAreaItem item in StorageAreaList)
            {
                // Used only when no area is reserved. If no area is usable either, the quantity is
                // placed nowhere and QuantityToBook does not change.
                if (item.Usable)
                {
                    item.QuantityToBook = quantity;
                    return;
                }
            }
        }

        public void FillEmptyAreas(StorageAreaList freeStorageAreaList)
        {
            // The position's initial unit is passed along with the free areas, so this must be set
            // before the call, as AddPosition in the dialog does.
            StorageAreaList.FillEmptyAreas(freeStorageAreaList, InititalUnit);
            PropertyHasChanged(_storageAreaListProperty);
        }
    }
}
