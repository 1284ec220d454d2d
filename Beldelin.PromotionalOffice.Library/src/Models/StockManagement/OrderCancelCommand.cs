/*
 * Cancels one stored order after checking that nothing has been delivered for it.
 * DataPortal_Execute loads the order and runs every check first, throwing NotCancelableException
 * or ArgumentException before anything is changed. It then cancels a linked Lieferschein if
 * allowed, marks the order canceled and complete, clears its reservations, saves it, and finally
 * cancels its packing list. The two force flags, set by the static Execute before the call, relax
 * the direct-dispatch, Lieferschein and mixed-order checks. Execute uses the data portal on the
 * client and calls DataPortal_Execute directly on the server.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    internal class OrderCancelCommand : CommandBase<OrderCancelCommand>
    {
        bool ForceDirectDispatchCancel { get; set; }
        bool ForceCancelingOfMixedOrders { get; set; }

        private readonly long _orderId;

        private OrderCancelCommand(long orderId)
        {
            _orderId = orderId;
        }

        /// <summary>
        /// The TransactionScope covers the database work of the Lieferschein cancel, the order save
        /// and the packing list cancel, so a failure in a later step rolls back the earlier ones.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            using (var cm = Database.GetConnectionManager())
            {
                var order = Order.GetByPrimaryIdOnServer(_orderId);

                // A loaded id that differs from the requested one is treated as a missing order.
                if (_orderId != order.PrimaryId)
                    throw new ArgumentException("OrderNotExist");

                if (order.IsCanceled)
                    throw new NotCancelableException("AlreadyCanceled");

                if (order.IsDirectDispatch && ForceDirectDispatchCancel == false)
                    throw new NotCancelableException("IsDirectDipatch");

                long? indentNumber = null;

                // Every reservation of every position must name the same indent number, and the
                // first reservation seen sets it.
                foreach (var orderPosition in order.OrderPositions)
                {
                    if (orderPosition.DeliveredAmount.Amount != 0)
                        throw new NotCancelableException("StockreceiptAlreadyBooked");

                    Quantity reservationsForOrder = null;
                    foreach (var reservation in orderPosition.OrderPositionReservations)
                    {
                        if (indentNumber == null)
                            indentNumber = reservation.IndentNumber;
                        else if (indentNumber != reservation.IndentNumber)
                            throw new NotCancelableException("OrderIsNotForOneIndent");

                        // Example: ordered 10 with reservations of 6 plus 1 extra and 3 plus 0
                        // sums to 10 and passes. Reservations of 6 alone would not match and throw
                        // unless ForceCancelingOfMixedOrders is set.
                        if (reservationsForOrder == null)
                            reservationsForOrder = reservation.OrderedQuantity + reservation.OrderedQuantityExtra;
                        else
                            reservationsForOrder += reservation.OrderedQuantity + reservation.OrderedQuantityExtra;
                    }

                    if (reservationsForOrder != orderPosition.OrderedAmount && ForceCancelingOfMixedOrders == false)
                        throw new NotCancelableException("OrderContainsFreeStockQuantity");
                }

                PackingList packingList = null;

                // A missing packing list is not an error: packingList stays null and the later
                // packing list steps skip it.
                try {

                    packingList = PackingList.GetByOrderId(_orderId);
                }
                catch (DataNotFoundException)
                { 

                }

                if (packingList != null && packingList.LieferscheinId != 0)
                {
                    // A packing list with a Lieferschein blocks the cancel unless
                    // ForceDirectDispatchCancel is set, in which case that Lieferschein is
                    // canceled as well.
                    if (ForceDirectDispatchCancel)
                    {
                        Lieferschein.CancelLieferschein(packingList.LieferscheinId, true);
                    }
                    else
                    {
                        throw new NotCancelableException("ArticlesAlreadySend");
                    }
                }

                //Cancel in logical way an order that is already saved in db

                order.IsCanceled = true;
                order.IsComplete = true;

                foreach (var orderPosition in order.OrderPositions)
                {
                    orderPosition.OrderPositionReservations.Clear();
                    // Delivered amounts were checked to be zero above, so the ordered amount drops
                    // to that zero.
                    orderPosition.OrderedAmount = orderPosition.DeliveredAmount;
                }

                order.Save();

                // The packing list is canceled only after the order has been saved.
                if(packingList!=null)
                    PackingList.CancelPackingList(packingList.PrimaryId);
            }
        }

        public static void Execute(long orderId, bool forceDirectDispatchCanceling, bool forceCancelingOfMixedOrders)
        {
            var cmd = new OrderCancelCommand(orderId);
            cmd.ForceDirectDispatchCancel = forceDirectDispatchCanceling;
            cmd.ForceCancelingOfMixedOrders = forceCancelingOfMixedOrders;

            if(ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try {

                    // The returned command is ignored because this command produces no result.
                    DataPortal.Execute(cmd); 
                }
                catch (DataPortalException ex) {
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }
        }
    }
}
