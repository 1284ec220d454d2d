/*
 * Holds the storage areas offered on one stock receipt dialog row, each as an item with its
 * current quantity and a QuantityToBook. FillStorageAreaList loads it from the article's areas,
 * flagging the ones assigned to this variant, and can append free areas. The other methods look up
 * one area, pick out the reserved areas, or collect only the areas with something to book.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;


namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptDialog
{
    [Serializable]
    public class StockReceiptDialogStorageAreaList:DisposableBusinessListBase
        <StockReceiptDialogStorageAreaList, StockReceiptDialogStorageAreaItem>
    {


        /// <summary>
        /// Adds items with list change events off and turns them back on at the end. Article areas
        /// come first and get IsReservedForThisArticle when both the variant and HandleLacs match.
        /// Free areas from storageAreaList are appended only when useAutoArea is false and the list
        /// is not null. Every item is created with initialUnit.
        /// </summary>
        public void FillStorageAreaList(long linkArticleColorSizeId, long handleLacs,bool useAutoArea, IEnumerable<Beldelin.PromotionalOffice.Library.Models.StockManagement.StorageArea> storageAreaList, IEnumerable<Beldelin.PromotionalOffice.Library.Models.StockManagement.StorageArea> areasForArticle,Unit initialUnit)
        {
            RaiseListChangedEvents = false;
            foreach (var storageArea in areasForArticle)
            {
                var item = StockReceiptDialogStorageAreaItem.Create(initialUnit);
                item.StorageAreaId = storageArea.StorageAreaId;
                item.StorageAreaName= storageArea.Name;
                item.QuantityOnArea = storageArea.QuantityTotal;
                if (storageArea.LinkArticlecolorSizeId == linkArticleColorSizeId && storageArea.HandleLacs == handleLacs)
                {
                    item.IsReservedForThisArticle = true;
                }
                Add(item);
            }
            if (!useAutoArea && storageAreaList != null)
            {
                foreach (var storageArea in storageAreaList)
                {
                    var item = StockReceiptDialogStorageAreaItem.Create(initialUnit);
                    item.StorageAreaId = storageArea.StorageAreaId;
                    item.StorageAreaName = storageArea.Name;
                    item.QuantityOnArea = storageArea.QuantityTotal;
                    Add(item);
                }
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Linear search; returns the first item with that id, or null.
        /// </summary>
        public StockReceiptDialogStorageAreaItem GetByStorageAreaId(int storageAreaId)
        {
            foreach (var item in this)
            {
                if (item.StorageAreaId == storageAreaId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the items whose QuantityToBook is set and not zero, negative amounts included;
        /// areas left empty in the dialog are dropped.
        /// </summary>
        internal StockReceiptDialogStorageAreaList GetOptimisedList()
        {
            var newList = new StockReceiptDialogStorageAreaList();

            foreach (var item in this)
            {
                if (item.QuantityToBook != null && item.QuantityToBook.Amount!=0)
                {
                    newList.Add(item);
                }
            }

            return newList;
        }

        /// <summary>
        /// Returns the items flagged in FillStorageAreaList, in list order; the list is empty when
        /// none matched.
        /// </summary>
        public List<StockReceiptDialogStorageAreaItem> GetReservatedAreas()
        {
            var list = new List<StockReceiptDialogStorageAreaItem>();

            foreach (var item in this)
            {
                if (item.IsReservedForThisArticle)
                {
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
