/*
 * Builds and trims the storage-area rows of a stock-receipt booking. FillStorageAreaList adds the
 * areas the storage location returns for an article, and FillEmptyAreas adds areas passed in by
 * the caller. Both append without clearing, start every row at a zero quantity in the given unit
 * and mark it old, so only rows the user edits become dirty. OptimizeForTransfer later drops rows
 * still at zero before the list goes to the server.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptWithoutOrderDialog
{
    [System.Serializable()]
    public class BookStockReceiptWithoutOrderDialogStorageAreaList :
        DisposableBusinessListBase<BookStockReceiptWithoutOrderDialogStorageAreaList, BookStockReceiptWithoutOrderDialogStorageAreaItem>
    {
        // Remove child items whose quantity equals zero. Should be called before sending this list to the server.
        internal void OptimizeForTransfer()
        {
            RaiseListChangedEvents = false;
            List<BookStockReceiptWithoutOrderDialogStorageAreaItem> itemsToRemove = new List<BookStockReceiptWithoutOrderDialogStorageAreaItem>();
            foreach (var item in this)
                if (item.QuantityToBook.Amount == 0)
                    itemsToRemove.Add(item);
            foreach (var item in itemsToRemove)
                Remove(item);
            // The removed rows were marked old while filling, so Remove places them in
            // DeletedList; clearing it keeps them from being sent as deletions.
            DeletedList.Clear();

            RaiseListChangedEvents = true;
        }

        public void FillStorageAreaList(int storageLocationId, long linkArticleColorSizeId, Unit initialUnit)
        {
            RaiseListChangedEvents = false;
            var tmpStorageAreaList = StorageAreaList.GetListWithArticle(storageLocationId, linkArticleColorSizeId, 0);

            foreach (StorageArea saItem in tmpStorageAreaList)
            {
                BookStockReceiptWithoutOrderDialogStorageAreaItem item = AddNew();
                item.StorageAreaId = saItem.StorageAreaId;
                item.StorageAreaName = saItem.Name;
                item.Notice = saItem.Notice;
                item.QuantityOnArea = saItem.QuantityTotal;
                item.QuantityToBook = new Quantity(0, initialUnit);
                // The area counts as reserved only when its linked article matches the requested
                // one and HandleLacs is 0; otherwise the flag keeps its default false.
                if (saItem.LinkArticlecolorSizeId == linkArticleColorSizeId && saItem.HandleLacs == 0)
                    item.IsReservedForThisArticle = true;
                // MarkAsOld comes after every assignment because StorageAreaName is accepted only
                // while the item is still new.
                item.MarkAsOld();
            }
            RaiseListChangedEvents = true;
        }
        public void FillEmptyAreas(IEnumerable<StorageArea> freeStorageAreaList, Unit initialUnit)
        {
            RaiseListChangedEvents = false;
            foreach (StorageArea saItem in freeStorageAreaList)
            {
                BookStockReceiptWithoutOrderDialogStorageAreaItem item = AddNew();
                item.StorageAreaId = saItem.StorageAreaId;
                item.StorageAreaName = saItem.Name;
                item.Notice = saItem.Notice;
                item.QuantityOnArea = saItem.QuantityTotal;
                item.QuantityToBook = new Quantity(0, initialUnit);
                item.MarkAsOld();
            }
            RaiseListChangedEvents = true;
        }
    }
}
