/*
 * Holds the dialog's positions. New rows added through binding are created as proper CSLA
 * children, single positions can be looked up by order position id, and the list can be reduced to
 * positions that have a quantity to book before transfer.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptDialog
{
    [Serializable]
    public class StockReceiptDialogPositionList : DisposableBusinessListBase<StockReceiptDialogPositionList, StockReceiptDialogPositionItem>
    {

        /// <summary>
        /// Rows added through list binding are created with NewObject, so each one goes through
        /// Child_Create and gets its reservation list.
        /// </summary>
        protected override object AddNewCore()
        {
            StockReceiptDialogPositionItem item = StockReceiptDialogPositionItem.NewObject();
            base.Add(item);
            return item;
        }

        /// <summary>
        /// Linear search that returns the first match, or null when no position has that id.
        /// </summary>
        public StockReceiptDialogPositionItem GetItemByOrderPositionId(long orderPositionId)
        {
            foreach (var positionItem in this)
            {
                if (positionItem.OrderPositionId == orderPositionId)
                {
                    return positionItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new list from the existing item instances rather than copies of them.
        /// </summary>
        internal StockReceiptDialogPositionList GetOptimisedList()
        {
            StockReceiptDialogPositionList toReturn = new StockReceiptDialogPositionList();

            foreach (StockReceiptDialogPositionItem position in this)
            {
                // Positions with nothing to book are dropped; a position with no reservations has
                // a null QuantityToBook and is dropped as well.
                if (position.QuantityToBook != null && position.QuantityToBook.Amount != 0)
                    toReturn.Add(position);
            }
            return toReturn;
        }

        public void OptimizeForTransfer()
        {
            foreach (var item in this)
            {
                item.OptimizeForTransfer();
            }
        }
    }
}
