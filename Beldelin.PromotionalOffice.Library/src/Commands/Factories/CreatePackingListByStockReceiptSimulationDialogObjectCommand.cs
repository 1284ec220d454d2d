/*
 * Creates and saves a packing list for an indent, keeping only the quantities chosen in a stock
 * receipt simulation dialog. Execute returns the id of the saved list. When called on the client,
 * it runs DataPortal_Execute through the data portal; otherwise it calls the method directly.
 * DataPortal_Execute lets PackingListFactory build a list from the indent and matches each packing
 * position to a dialog item by indent position id. Unmatched or zero-quantity positions are
 * removed, and the rest receive the wanted quantity. The dialog's stock receipt collection ids are
 * attached before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptSimulationDialog;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Creates a packing list from the given data.
    /// </summary>
    [Serializable]
    class CreatePackingListByStockReceiptSimulationDialogObjectCommand : CommandBase<CreatePackingListByStockReceiptSimulationDialogObjectCommand>
    {
        #region private member variables
        /// <summary>
        /// Member variable for the StockReceiptSimulationDialogObject
        /// </summary>
        private readonly StockReceiptSimulationDialogObject _stockReceiptSimulationDialogObject;
        /// <summary>
        /// Member Variable vor the Result = PackingListId  
        /// </summary>
        private long _packingListId;
        #endregion
        #region private constructor
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="stockReceiptSimulationDialogObject">Data for packing list creation.</param>
        private CreatePackingListByStockReceiptSimulationDialogObjectCommand(StockReceiptSimulationDialogObject stockReceiptSimulationDialogObject)
        {
            _stockReceiptSimulationDialogObject = stockReceiptSimulationDialogObject;
        }
        #endregion
        #region DataPortal_Execute
        /// <summary>
        /// Creates the packing list from the given data.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            // The indent is loaded only to pass its id to the factory.
            Indent indent = Indent.GetByPrimaryId(_stockReceiptSimulationDialogObject.IndentId);

            PackingList packingList = PackingListFactory.CreateFromIndent(indent.IndentId);

            // Removals are collected here and done after the loop, because removing from
            // PackingListPositions inside the foreach that enumerates it would invalidate the
            // enumerator.
            List<PackingListPosition> positionsToDelete = new List<PackingListPosition>();

            foreach (PackingListPosition packingListPosition in packingList.PackingListPositions)
            {
                StockReceiptSimulationDialogPositionItem stockReceiptSimulationDialogPositionItem = _stockReceiptSimulationDialogObject.PositionList.GetItemByIndentPositionId(packingListPosition.IndentPositionId);

                // A position is dropped when the dialog has no item for its indent position or its
                // wanted amount is 0, e.g. wanted 0 of 50 removes the position.
                if ((stockReceiptSimulationDialogPositionItem == null)
                    || (stockReceiptSimulationDialogPositionItem.WantedDeliverQuantityToCustomer.Amount == 0))
                {
                    positionsToDelete.Add(packingListPosition);
                }
                else
                {
                    packingListPosition.SetQuantity(stockReceiptSimulationDialogPositionItem.WantedDeliverQuantityToCustomer);
                    // Index 0 requires every kept position to have at least one storage area; only
                    // the first area receives the amount.
                    packingListPosition.StorageAreaList[0].AssignedValue = stockReceiptSimulationDialogPositionItem.WantedDeliverQuantityToCustomer; //done in set Quantity
                }
            }

            foreach (PackingListPosition toDelete in positionsToDelete)
            {
                packingList.PackingListPositions.Remove(toDelete);
            }

            // Checked after the removals, so only the kept positions are looked at.
            packingList.CheckRules();
            packingList.AutomaticalyDoneStockReceiptCollectionIds = _stockReceiptSimulationDialogObject.StockReceiptCollectionIdList;
            // Save returns the saved object, so the variable is replaced and the id is read from
            // that returned instance.
            packingList = packingList.Save();

            _packingListId = packingList.PrimaryId;
        }
        #endregion
        #region public static methods

        /// <summary>
        /// Creates the packing list from the given data.
        /// </summary>
        /// <param name="stockReceiptSimulationDialogObject">Data for packing list creation.</param>
        /// <returns>Id of packing list.</returns>
        public static long Execute(StockReceiptSimulationDialogObject stockReceiptSimulationDialogObject)
        {
            CreatePackingListByStockReceiptSimulationDialogObjectCommand command = new CreatePackingListByStockReceiptSimulationDialogObjectCommand(stockReceiptSimulationDialogObject);
            // On the client the command travels through the data portal, which hands back a new
            // instance; hence the reassignment before _packingListId is read. A
            // DataPortalException is unwrapped so that callers see the business exception.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try { command = DataPortal.Execute(command); }
                catch (DataPortalException ex) { throw ex.BusinessException; }
            }
            else
            {
                // Already on the server side, the same instance runs directly and keeps its own
                // result.
                command.DataPortal_Execute();
            }
            return command._packingListId;
        } 
        #endregion
    }
}
