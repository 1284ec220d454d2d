/*
 * Books the stock receipts of a simulation dialog and then creates a packing list from the same
 * dialog object, both inside one transaction scope and one connection manager. The new packing
 * list's id is kept in packingListId and exposed through PackingListId.
 */
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptSimulationDialog;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [System.Serializable]
    class BookStockReceiptsAndCreatePackingListByStockReceiptSimulationDialogObjectCommand : POCommandBase<BookStockReceiptsAndCreatePackingListByStockReceiptSimulationDialogObjectCommand>
    {
        private readonly StockReceiptSimulationDialogObject stockReceiptSimulationDialogObject;
        private long packingListId;

        public BookStockReceiptsAndCreatePackingListByStockReceiptSimulationDialogObjectCommand(
            StockReceiptSimulationDialogObject stockReceiptSimulationDialogObject)
        {
            this.stockReceiptSimulationDialogObject = stockReceiptSimulationDialogObject;
        }

        public long PackingListId
        {
            get { return packingListId; }
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            using (Database.GetConnectionManager())
            {
                // Must run first. Its returned id list is discarded, but the booked ids are
                // appended to the dialog object's StockReceiptCollectionIdList before that object
                // is passed to the packing list command.
                BookStockReceiptByStockReceiptSimulationDialogObjectCommand.Execute(stockReceiptSimulationDialogObject);
                packingListId = CreatePackingListByStockReceiptSimulationDialogObjectCommand.Execute(stockReceiptSimulationDialogObject);
            }
        }
    }
}
