/*
 * Books stock receipts from a stock-receipt simulation dialog. First, positions with no wanted
 * delivery quantity are dropped. Next, a stock receipt dialog is built for each order linked to
 * the remaining indent positions, and the wanted quantities are spread over the matching
 * reservations' storage areas. Finally, each collected receipt is booked. Execute is the entry
 * point: on the client it sends the command through the CSLA data portal, and elsewhere it calls
 * DataPortal_Execute directly; either way the work runs in a transaction scope. The dialog object
 * is changed in place, losing its empty positions and gaining the booked receipt ids.
 */
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptDialog;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptSimulationDialog;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [System.Serializable]
    class BookStockReceiptByStockReceiptSimulationDialogObjectCommand : POCommandBase<BookStockReceiptByStockReceiptSimulationDialogObjectCommand>
    {
        /// <summary>
        /// The dialog object passed to Execute; ExecuteCommand removes its zero-quantity positions
        /// and appends the booked receipt ids to it.
        /// </summary>
        private readonly StockReceiptSimulationDialogObject _stockReceiptSimulationDialogObject;
        /// <summary>
        /// Holds only the nonzero receipt ids returned by booking; Execute reads it from the
        /// command instance that actually ran.
        /// </summary>
        private readonly List<long> _result = new List<long>();
        private BookStockReceiptByStockReceiptSimulationDialogObjectCommand(
            StockReceiptSimulationDialogObject stockReceiptSimulationDialogObject)
        {
            _stockReceiptSimulationDialogObject = stockReceiptSimulationDialogObject;
        }

        /// <summary>
        /// The whole command runs in one TransactionScope, so all bookings of this run share a
        /// single transaction.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            try
            {
                ExecuteCommand();
            }
            catch (Devart.Data.SqlServer.SqlException exception)
            {
                // Devart SQL Server exceptions are rethrown as DataLayerException carrying only
                // the message; other exceptions pass through unchanged.
                throw new DataLayerException(exception.Message);
            }

            
        }

        protected void ExecuteCommand()
        {
            #region Delete empty Positions
            // Zero-quantity positions are gathered first and removed in a second loop, because
            // removing them inside the foreach would change PositionList while it is being
            // enumerated.
            var positions = new List<StockReceiptSimulationDialogPositionItem>();

            foreach (var position in _stockReceiptSimulationDialogObject.PositionList)
            {
                if (position.WantedDeliverQuantityToCustomer.Amount == 0)
                {
                    positions.Add(position);
                }
            }

            foreach (var position in positions)
            {
                _stockReceiptSimulationDialogObject.PositionList.Remove(position);
            }

            #endregion

            // Keyed by order id, so each order gets at most one receipt dialog even when several
            // positions lead to it.
            var stockReceiptCollectionDictionary = new Dictionary<long, StockReceiptDialogObject>();
            using (Database.GetConnectionManager())
            {
                #region Fill Dictionary
                
                foreach (var dialogItem in _stockReceiptSimulationDialogObject.PositionList)
                {
                    // One indent position can map to several orders, and each of them becomes a
                    // candidate stock receipt.
                    var orderIds = GetOrderIdsByIndentPositionIdsCommand.Execute(dialogItem.IndentPositionId);
                    foreach (var orderId in orderIds)
                    {
                        if (!stockReceiptCollectionDictionary.ContainsKey(orderId))
                        {
                            try
                            {
                                // A dialog with no positions is skipped and not stored, so a later
                                // position leading to the same order builds it again; an
                                // ArgumentException during creation silently skips the order as
                                // well.
                                var stockReceiptDialog = StockReceiptFactory.CreateStockReceiptDialogObjectByOrderId(orderId, true, true, false);
                                if (stockReceiptDialog.Positions.Count == 0)
                                    continue;

                                stockReceiptCollectionDictionary.Add(orderId, stockReceiptDialog);
                            }
                            catch (System.ArgumentException)
                            {
                            }
                        }
                    }
                }

                #endregion

                #region Fill LeftOver

                foreach (var dialogItem in _stockReceiptSimulationDialogObject.PositionList)
                {
                    // Starts at the wanted delivery quantity and shrinks by the share given to
                    // each matching reservation.
                    var quantityLeftOver = dialogItem.WantedDeliverQuantityToCustomer;
                    StockReceiptDialogReservationItem leftOverReservation = null;
                    foreach (var stockReceipt in stockReceiptCollectionDictionary.Values)
                    {
                        foreach (var position in stockReceipt.Positions)
                        {
                            foreach (var reservation in position.ReservationList)
                            {
                                // A reservation matches only when both the position data id and
                                // the betterment data id equal the dialog item's. Every match in
                                // every receipt is visited, and leftOverReservation ends up as the
                                // last match.
                                if (reservation.IndentManagerPositionDataId == dialogItem.IndentManagerPositionDataId &&
                                    reservation.IndentManagerBettermentDataId == dialogItem.IndentManagerBettermentDataId)
                                {
                                    leftOverReservation = reservation;
                                    reservation.PutChangedQuantity = dialogItem.PutChangedQuantity;

                                    Quantity qty;

                                    // Takes the smaller of the reservation's open quantity and
                                    // what is still left. Example: wanted 10 and a first match
                                    // with 6 open gives qty 6 and leaves 4; a second match with 8
                                    // open then gets qty 4 and leaves 0.
                                    if (leftOverReservation.OpenQuantityOnReservation >= quantityLeftOver)
                                    {
                                        qty = quantityLeftOver;
                                    }
                                    else
                                    {
                                        qty = leftOverReservation.OpenQuantityOnReservation;
                                    }

                                    StockReceiptDialogStorageAreaItem storageArea = null;
                                    // Reuses the reservation's first storage area whose name
                                    // contains "AutoArea-"; otherwise a new area in qty's unit is
                                    // created and attached.
                                    foreach (var item in leftOverReservation.StorageAreas)
                                    {
                                        if (item.StorageAreaName.Contains("AutoArea-"))
                                        {
                                            storageArea = item;
                                            break;
                                        }
                                    }

                                    if (storageArea == null)
                                    {
                                        storageArea =
                                            StockReceiptDialogStorageAreaItem.Create(qty.Unit);
                                        storageArea.StorageAreaName = "AutoArea";
                                        leftOverReservation.StorageAreas.Add(storageArea);
                                    }

                                    // This is an assignment, not an addition: the area's booking
                                    // quantity is replaced by this reservation's share.
                                    storageArea.QuantityToBook = qty;
                                    quantityLeftOver -= qty;
                                }
                            }
                        }
                    }

                    // Whatever the matching reservations could not absorb goes to the last match;
                    // if nothing matched, the remainder is not booked anywhere. Example: wanted 10
                    // with a single match that has 6 open leaves 4, which is added here.
                    if (quantityLeftOver.Amount > 0 && leftOverReservation != null)
                    {
                        StockReceiptDialogStorageAreaItem storageArea = null;
                        foreach (var item in leftOverReservation.StorageAreas)
                        {
                            if (item.StorageAreaName.Contains("AutoArea-"))
                            {
                                storageArea = item;
                                break;
                            }
                        }

                        if (storageArea == null)
                        {
                            storageArea =
                                StockReceiptDialogStorageAreaItem.Create(quantityLeftOver.Unit);
                            storageArea.StorageAreaName = "AutoArea-";
                            leftOverReservation.StorageAreas.Add(storageArea);
                        }

                        // Added on top of any quantity already set at the assignment above, so the
                        // area can book more than the reservation's open quantity.
                        storageArea.QuantityToBook += quantityLeftOver;
                    }
                }

                #endregion

                #region Book
                // Each collected receipt is booked; a returned id of 0 is recorded nowhere.
                foreach (var stockReceipt in stockReceiptCollectionDictionary.Values)
                {
                    var stockReceiptId = StockReceiptFactory.BookStockReceipts(stockReceipt);
                    if (stockReceiptId != 0)
                    {
                        _stockReceiptSimulationDialogObject.StockReceiptCollectionIdList.Add(stockReceiptId);
                        _result.Add(stockReceiptId);
                    }
                }

                #endregion


            }
        }

        /// <summary>
        /// On the client, cmd is replaced by the instance that DataPortal.Execute returns, so
        /// _result is read from the command that ran; in any other location DataPortal_Execute runs
        /// in-process.
        /// </summary>
        public static List<long> Execute(StockReceiptSimulationDialogObject stockReceiptSimulationDialogObject)
        {
            var cmd = new BookStockReceiptByStockReceiptSimulationDialogObjectCommand(stockReceiptSimulationDialogObject);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Wraps the business exception in POExceptionBase and attaches the dialog
                    // object.
                    POExceptionBase exception = new POExceptionBase(ex.BusinessException.Message, ex.BusinessException);
                    exception.AddObject(stockReceiptSimulationDialogObject);
                    throw exception;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }
            return cmd._result;
        }
    }
}
