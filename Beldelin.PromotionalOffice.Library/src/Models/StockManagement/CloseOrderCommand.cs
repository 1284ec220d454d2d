/*
 * Closes an order on the server: the order is marked complete, and each position is cut back to
 * its delivered amount and closed, with its betterments and reservations adjusted to match and
 * then validated. If no position has any delivery, NotClosableException is thrown before anything
 * is saved. After the save, the states of each indent tied to the order are refreshed.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
  /// <summary>
  /// Kommando zum Schliessen von Auftragspositionen ohne weiteren Bezug
  /// </summary>
  [Serializable]
  internal class CloseOrderCommand : POCommandBase<CloseOrderCommand>
  {
    /// <summary>
    /// Primärschlüssel des zu schliessenden Auftrages
    /// </summary>
    private readonly long _orderId;

    private CloseOrderCommand(long orderId)
    {
      _orderId = orderId;
    }

    protected override void DataPortal_Execute()
    {
      var order = Order.GetByPrimaryIdOnServer(_orderId);

      order.IsComplete = true;

      // Becomes true once any position has a nonzero delivered amount; it is checked only after
      // every position has been processed.
      bool hasDelivered = false;
      foreach (var position in order.OrderPositions)
      {
        if (position.DeliveredAmount.Amount != 0)
        {
          hasDelivered = true;
        }

        // Ordered becomes delivered, e.g. 100 ordered and 60 delivered leaves 60 ordered, so
        // nothing stays open.
        position.OrderedAmount = position.DeliveredAmount;
        position.IsClosed = true;

        position.MinimumPurchaseOrderQuantity = position.OrderedAmount.CreateNewWithAmount(1);
        position.PurchaseOrderBaseQuantity = position.OrderedAmount.CreateNewWithAmount(1);

        foreach (var orderBetterment in position.OrderBetterments)
        {
          // Each betterment is set in proportion to the delivered amount. With 60 delivered
          // and a ratio of 0.5, it becomes 30.
          orderBetterment.OrderedAmount = position.DeliveredAmount*orderBetterment.RatioToPosition;
        }

        // Reservations are collected here and removed after the loop, because removing from the
        // collection while enumerating it would break the enumeration.
        var positionsToDelete = new System.Collections.Generic.List<OrderPositionReservation>();

        foreach (var orderResv in position.OrderPositionReservations)
        {
          orderResv.OrderedQuantity = orderResv.ReceivedQuantity;
          orderResv.OrderClosing = true;
          //Weglöschen bei einem zu toten Reservierung, die nicht weiter gebucht werden kann.
          if (orderResv.OrderedQuantity.Amount == 0)
          {
            positionsToDelete.Add(orderResv);
          }
        }

        foreach (var deletePos in positionsToDelete)
        {
          position.OrderPositionReservations.Remove(deletePos);
        }

        position.CheckValidationRules();
      }
      // Thrown before Save, so none of the changes made above are persisted.
      if (!hasDelivered)
      {
        throw new NotClosableException("NoStockReceiptBookedPleaseCancelOrder");
      }

      order.Save();

      var command = new GetIndentIdsByOrderIdCommand(order.PrimaryId);
      command.ExecuteOnServer();

      foreach (var indentId in command.IndentIdList)
      {
        Indent.RefreshAllStatesFromIndent(indentId);
      }
    }

    public static void Execute(long orderId)
    {
      try
      {
        DataPortal.Execute(new CloseOrderCommand(orderId));
      }
      catch (DataPortalException dpe)
      {
        // Unwraps the data portal exception so callers receive the original one, such as
        // NotClosableException.
        throw dpe.BusinessException;
      }
    }
  }
}
