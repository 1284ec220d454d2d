/*
 * Entry points for the stock receipt simulation dialog of an indent. One method builds the dialog
 * object; the other two book it, either on its own or together with a new packing list.
 */
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptSimulationDialog;

using System.Collections.Generic;





namespace Beldelin.PromotionalOffice.Library.Factories
{
    public static class StockReceiptSimulationDialogFactory
    {
        public static StockReceiptSimulationDialogObject CreateByIndentId(long indentId)
        {
            return CreateStockReceiptSimulationDialogObjectCommand.Execute(indentId);

        }


        /// <summary>
        /// Runs the command through the data portal and returns the id of the packing list it
        /// creates. A DataPortalException is unwrapped to its business exception.
        /// </summary>
        public static long BookStockReceiptsAndCreatePackingList(StockReceiptSimulationDialogObject stockReceiptSimulationDialogObject)
        {
            try
            {
                var cmd = new BookStockReceiptsAndCreatePackingListByStockReceiptSimulationDialogObjectCommand(stockReceiptSimulationDialogObject);
                cmd =
                    Csla.DataPortal.Execute(cmd);
                return cmd.PackingListId;
            }
            catch (Csla.DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Books without creating a packing list and returns the list of ids the command yields.
        /// </summary>
        public static List<long> BookStockReceipts(StockReceiptSimulationDialogObject stockReceiptSimulationDialogObject)
        {
            return BookStockReceiptByStockReceiptSimulationDialogObjectCommand.Execute(stockReceiptSimulationDialogObject);
        }
    }
}
