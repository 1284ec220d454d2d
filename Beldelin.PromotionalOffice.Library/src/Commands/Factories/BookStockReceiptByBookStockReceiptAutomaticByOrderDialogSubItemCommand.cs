/*
 * Books stock for one sub-item of the automatic stock receipt by order dialog. It builds a full
 * stock receipt dialog object for the sub-item's order, finds the order position and picks the
 * reservation that matches the sub-item. It then sets the quantity to book on the sub-item's
 * storage area. When a free-storage quantity is given, it also sets that quantity on the same
 * storage area of the position's storage reservation. StockReceiptFactory.BookStockReceipts then
 * books the prepared object, and Result becomes true only after that call returns.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    using System;
    using System.IO;

    using Common;
    using DialogModels.StockReceiptAutomatic;
    using DialogModels.StockReceiptDialog;
    using Models.Base;

    [Serializable]
    internal class BookStockReceiptByBookStockReceiptAutomaticByOrderDialogSubItemCommand : POCommandBase<BookStockReceiptByBookStockReceiptAutomaticByOrderDialogSubItemCommand>
    {
        private readonly BookStockReceiptAutomaticByOrderDialogSubItem dialogItem;

        private readonly Quantity quantityForFreeStorage;

        /// <summary>
        /// Stays false until DataPortal_Execute reaches its end; each failure path throws instead
        /// of returning false.
        /// </summary>
        private bool result;

        public BookStockReceiptByBookStockReceiptAutomaticByOrderDialogSubItemCommand(
            BookStockReceiptAutomaticByOrderDialogSubItem dialogItem,
            Quantity quantityForFreeStorage)
        {
            this.dialogItem = dialogItem;
            this.quantityForFreeStorage = quantityForFreeStorage;
        }

        public bool Result
        {
            get
            {
                return this.result;
            }
        }

        protected override void DataPortal_Execute()
        {
            StockReceiptDialogObject stockReceiptDialogObject =
                StockReceiptFactory.CreateStockReceiptDialogObjectByOrderId(
                    this.dialogItem.OrderId, false);

            StockReceiptDialogPositionItem stockReceiptDialogPositionItem =
                stockReceiptDialogObject.Positions.GetItemByOrderPositionId(this.dialogItem.OrderPositionId);

            StockReceiptDialogReservationItem stockReceiptDialogReservationItem;
            // The position data id takes precedence when both ids are set; a sub-item with neither
            // id raises InvalidDataException before anything is changed.
            if (this.dialogItem.IndentManagerPositionDataId != null)
            {
                stockReceiptDialogReservationItem =
                    stockReceiptDialogPositionItem.ReservationList.GetByIndentManagerPositionDataId(
                        this.dialogItem.IndentManagerPositionDataId.Value);
            }
            else if (this.dialogItem.IndentManagerBettermentDataId != null)
            {
                stockReceiptDialogReservationItem =
                    stockReceiptDialogPositionItem.ReservationList.GetByIndentManagerBettermentDataId(
                        this.dialogItem.IndentManagerBettermentDataId.Value);
            }
            else
            {
                throw new InvalidDataException();
            }

            // The sub-item's PutChangedQuantity is copied onto the chosen reservation before its
            // storage area is looked up.
            stockReceiptDialogReservationItem.PutChangedQuantity = this.dialogItem.PutChangedQuantity;

            StockReceiptDialogStorageAreaItem stockReceiptDialogStorageAreaItem =
                stockReceiptDialogReservationItem.StorageAreas.GetByStorageAreaId(
                    this.dialogItem.StorageAreaId);
            // When the storage area is not found in the reservation, a BookStockReceiptException
            // is thrown and nothing is booked.
            if (stockReceiptDialogStorageAreaItem == null)
            {
                throw new Beldelin.PromotionalOffice.Library.Models.Exceptions.BookStockReceiptException("NoUsableStorageAreaFound");
            }

            stockReceiptDialogStorageAreaItem.QuantityToBook = this.dialogItem.QuantityToBookOnIndent;

            // A free-storage amount of zero skips this block, so only the reservation quantity is
            // booked. Any other amount goes to the storage reservation item, in the same storage
            // area id as the sub-item, and needs that area to exist there too.
            if (this.quantityForFreeStorage.Amount != 0)
            {
                StockReceiptDialogReservationItem freeStorageReservationItem =
                    stockReceiptDialogPositionItem.ReservationList.GetStorageItem();

                StockReceiptDialogStorageAreaItem freeStorageStorageAreaItem =
                    freeStorageReservationItem.StorageAreas.GetByStorageAreaId(
                        this.dialogItem.StorageAreaId);
                if (freeStorageStorageAreaItem == null)
                {
                    throw new Beldelin.PromotionalOffice.Library.Models.Exceptions.BookStockReceiptException("NoUsableStorageAreaFound");
                }

                freeStorageStorageAreaItem.QuantityToBook =
                    this.quantityForFreeStorage;
            }

            StockReceiptFactory.BookStockReceipts(stockReceiptDialogObject);

            this.result = true;
        }
    }
}
