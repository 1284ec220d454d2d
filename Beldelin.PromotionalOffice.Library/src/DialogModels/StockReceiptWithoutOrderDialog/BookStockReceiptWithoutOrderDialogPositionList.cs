/*
 * Drops zero-quantity positions and forgets their deletions before the list goes to the server,
 * then lets each remaining position trim itself through its own OptimizeForTransfer.
 */
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptWithoutOrderDialog
{
    [System.Serializable()]
    public class BookStockReceiptWithoutOrderDialogPositionList :
        Models.DisposableBusinessListBase<BookStockReceiptWithoutOrderDialogPositionList, BookStockReceiptWithoutOrderDialogPositionItem>
    {
        // Remove child items whose quantity equals zero. Should be called before sending this list to the server.
        internal void OptimizeForTransfer()
        {
            RaiseListChangedEvents = false;
            // Removal is deferred to a second loop because changing the list inside the foreach
            // would throw.
            List<BookStockReceiptWithoutOrderDialogPositionItem> itemsToRemove = new List<BookStockReceiptWithoutOrderDialogPositionItem>();
            foreach (var item in this)
                if (item.QuantityToBook.Amount == 0)
                    itemsToRemove.Add(item);
            foreach (var item in itemsToRemove)
                Remove(item);
            // Remove moves items that are not new into DeletedList, and clearing it keeps the
            // dropped positions from being sent as deletions.
            DeletedList.Clear();

            foreach (var item in this)
                item.OptimizeForTransfer();

            RaiseListChangedEvents = true;
        }

        public new static BookStockReceiptWithoutOrderDialogPositionList Create()
        {
            return Csla.DataPortal.CreateChild<BookStockReceiptWithoutOrderDialogPositionList>();
        }
    }
}
