/*
 * Maps an order's nested sub-order tree to a flat DirectDispatchDialogList for editing, then
 * writes the edited texts and wish delivery dates back onto the same tree. Both walks recurse
 * depth-first through SubOrders. ActualizeOrder finds each sub-order's item by OrderId, so it
 * works on the list CreateFromOrder produced for that order.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    public static class DirectDispatchDialogFactory
    {
        public static DirectDispatchDialogList CreateFromOrder(Order order)
        {
            var result = new DirectDispatchDialogList();

            ParseOrder(order, result);

            return result;
        }

        /// <summary>
        /// The top order itself gets no item. Each sub-order is added before its own sub-orders, so
        /// children follow right after their parent, and a null SubOrders ends that branch.
        /// </summary>
        private static void ParseOrder(Order order, DirectDispatchDialogList result)
        {
            if (order.SubOrders == null)
            {
                return;
            }

            foreach (var subOrder in order.SubOrders)
            {
                var item = result.AddNew();
                item.PrimaryId = subOrder.OrderId;
                item.PrimaryType = PrimaryReferenceType.Order;
                item.TargetName = subOrder.Address.PostAddress.CompanyName;
                item.HeaderText = subOrder.HeaderText;
                item.FooterText = subOrder.FooterText;
                item.InternOrderNotice = subOrder.InternOrderNotice;
                item.WishDeliveryDate = subOrder.WishDeliveryDate;
                
                ParseOrder(subOrder, result);
            }
        }




        /// <summary>
        /// Copies back only the header, footer, internal notice and wish delivery date. TargetName
        /// and the rest of the item are not written back.
        /// </summary>
        public static void ActualizeOrder(Order order, DirectDispatchDialogList directDispatchDialogList)
        {
            if (order.SubOrders == null)
            {
                return;
            }

            foreach (var subOrder in order.SubOrders)
            {
                var item = directDispatchDialogList.GetByPrimaryId(subOrder.OrderId);
                subOrder.HeaderText = item.HeaderText;
                subOrder.FooterText = item.FooterText;
                subOrder.InternOrderNotice = item.InternOrderNotice;
                subOrder.WishDeliveryDate = item.WishDeliveryDate;
                ActualizeOrder(subOrder, directDispatchDialogList);
            }


            

        }
    }
}
