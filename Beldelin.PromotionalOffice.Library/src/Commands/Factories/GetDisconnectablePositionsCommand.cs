/*
 * Lists the reservations of one order that could still be disconnected from their indents.
 * DataPortal_Execute loads the order and refuses direct-dispatch orders. It then emits one
 * DisconnectablePosition per reservation with nothing received yet, skipping order positions that
 * have any betterments. Execute runs the command in-process on the logical server or through the
 * data portal.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable()]
    class GetDisconnectablePositionsCommand : CommandBase<GetDisconnectablePositionsCommand>
    {
        private readonly long _orderId;
        /// <summary>
        /// Built by DataPortal_Execute. It is an empty list when no reservation qualifies.
        /// </summary>
        private List<DisconnectablePosition> _result;

        private GetDisconnectablePositionsCommand(long orderId)
        {
            _orderId = orderId;
        }

        protected override void DataPortal_Execute()
        {
            _result = new List<DisconnectablePosition>();
            var order = Order.GetByPrimaryId(_orderId);
            if (order.IsDirectDispatch)
            {
                throw new InvalidOperationException("CantDisconnectDirectDispatchOrder");
            }
            foreach (var orderPosition in order.OrderPositions)
            {
                // Order positions with any betterment contribute nothing, whatever their
                // reservations.
                if (orderPosition.OrderBetterments.Count == 0)
                {
                    if (orderPosition.OrderPositionReservations.Count > 0)
                    {
                        foreach (var reservation in orderPosition.OrderPositionReservations)
                        {
                            // Only reservations with a received amount of exactly zero qualify, so
                            // a partly received reservation is skipped.
                            if (reservation.ReceivedQuantity.Amount == 0)
                            {
                                var pos = new DisconnectablePosition();
                                pos.ArticleName = orderPosition.ArticleName;
                                pos.ArticleNumber = orderPosition.ArticleNumber;
                                pos.OrderedAmount = orderPosition.OrderedAmount;
                                pos.IndentPositionId = reservation.IndentPositionId;
                                pos.OrderPositionId = orderPosition.OrderPositionId;
                                pos.OrderedAmountForThisIndent = reservation.OrderedQuantity;
                                pos.ReservationTargetNumber = reservation.IndentNumberFull;
                                pos.LinkOrderPositionIndentManagementDataId = reservation.LinkOrderPositionIndentManagementDataId;
                                pos.IndentManagerPositionDataId = reservation.IndentManagerPositionDataId.Value;
                                // Every entry starts unselected.
                                pos.ShouldBeDisconnected = false;
                                _result.Add(pos);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The id passed here is stored as the order id and loaded with Order.GetByPrimaryId.
        /// Failures through the data portal are unwrapped to their business exception.
        /// </summary>
        public static List<DisconnectablePosition> Execute(long indentId)
        {
            var command = new GetDisconnectablePositionsCommand(indentId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Server)
            {
                command.DataPortal_Execute();
            }
            else
            {
                try
                {
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException e)
                {
                    throw e.BusinessException;
                }
            }
            return command._result;
        }

    }
}
