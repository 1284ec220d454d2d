/*
 * Links two orders to each other by adding to each order's BelongsToOrders an entry holding the
 * other's id and order number, then saving both orders.
 */
using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    internal class SetOrdersBelongsToEachOtherCommand : CommandBase<SetOrdersBelongsToEachOtherCommand>
    {
        private readonly long orderId1;
        private readonly long orderId2;

        internal SetOrdersBelongsToEachOtherCommand(long orderId1, long orderId2)
        {
            this.orderId1 = orderId1;
            this.orderId2 = orderId2;
        }

        protected override void DataPortal_Execute()
        {
            var order1 = POSwitchBase<Order>.GetByPrimaryId(orderId1);
            var order2 = POSwitchBase<Order>.GetByPrimaryId(orderId2);

            // Only order1 is checked, by order number; if it already holds order2, nothing is
            // added or saved, so repeated calls create no duplicates.
            if (order1.BelongsToOrders.Contains(order2.OrderNumber))
                return;

            var belongsToOrder1 = order1.BelongsToOrders.AddNew();
            belongsToOrder1.OrderId = order2.PrimaryId;
            belongsToOrder1.OrderNumber = order2.OrderNumber;

            // Mirror entry, so each order lists the other.
            var belongsToOrder2 = order2.BelongsToOrders.AddNew();
            belongsToOrder2.OrderId = order1.PrimaryId;
            belongsToOrder2.OrderNumber = order1.OrderNumber;

            // Both orders are saved only after both entries have been added.
            order1.Save();
            order2.Save();
        }
    }
}
