/*
 * Holds the reservation rows of the stock receipt dialog and finds rows by their nullable
 * indent-manager keys. A row with both keys null is the storage row that GetStorageItem returns.
 * Each lookup returns the first match in list order and throws DataNotFoundException when none
 * matches. OptimizeForTransfer asks every row to shrink its own storage area list.
 */
using System;
using JetBrains.Annotations;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptDialog
{
    [Serializable]
    public class StockReceiptDialogReservationList : DisposableBusinessListBase<StockReceiptDialogReservationList, StockReceiptDialogReservationItem>
    {
        protected override object AddNewCore()
        {
            // Uses NewObject so the new row's child lists exist before it joins the list.
            var returnValue = StockReceiptDialogReservationItem.NewObject();
            Add(returnValue);
            return returnValue;
        }

        /// <summary>
        /// Builds a new list holding the same row objects whose QuantityToBook amount is non-zero.
        /// A row with no storage areas has a null QuantityToBook, so reading .Amount on it throws.
        /// </summary>
        internal StockReceiptDialogReservationList GetOptimisedList()
        {
            var returnValue = new StockReceiptDialogReservationList();
            foreach (var item in this)
            {
                if (item.QuantityToBook.Amount != 0)
                {
                    returnValue.Add(item);
                }
            }
            return returnValue;
        }

        public void OptimizeForTransfer()
        {
            foreach (var stockReceiptDialogReservationItem in this)
            {
                stockReceiptDialogReservationItem.OptimizeForTransfer();
            }
        }

        /// <summary>
        /// The comparison is lifted to Guid?, so rows whose key is null never match.
        /// </summary>
        public StockReceiptDialogReservationItem GetByIndentManagerPositionDataId([NotNull] Guid indentManagerPositionDataId)
        {
            foreach (var item in this)
            {
                if (item.IndentManagerPositionDataId == indentManagerPositionDataId)
                {
                    return item;
                }
            }
            throw new DataNotFoundException();
        }

        public StockReceiptDialogReservationItem GetByIndentManagerBettermentDataId([NotNull] Guid indentManagerBettermentDataId)
        {
            foreach (var item in this)
            {
                if (item.IndentManagerBettermentDataId == indentManagerBettermentDataId)
                {
                    return item;
                }
            }
            throw new DataNotFoundException();
        }

        public StockReceiptDialogReservationItem GetStorageItem()
        {
            foreach (var item in this)
            {
                if (item.IndentManagerBettermentDataId == null && item.IndentManagerPositionDataId == null)
                {
                    return item;
                }
            }
            throw new DataNotFoundException();
        }

        public StockReceiptDialogReservationList() { }
    }
}
