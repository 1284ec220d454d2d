/*
 * A plain list of Order objects whose lookups and bulk operations loop over the orders in list
 * order. Both finders return the first match or null, Add silently drops null, and Save builds a
 * second list of saved orders instead of persisting itself.
 */
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    /// <summary>
    /// Liste von Bestellungen.
    /// </summary>
    [System.Serializable]
    public class OrderList:
        List<Models.StockManagement.Order>
    {
        /// <summary>
        /// Returns the first order with the given reference type and target id that is not a direct
        /// dispatch; later matches are never reached.
        /// </summary>
        internal Models.StockManagement.Order GetItemNonDirectFromTarget(long targetId, PrimaryReferenceType targetType)
        {      
            foreach (var item in this)
	        {
                if (item.PrimaryReferenceType == targetType && item.TargetId == targetId && !item.IsDirectDispatch)
                    return item;		 
	        }

            return null;
        }

        /// <summary>
        /// Matches on reference type, target id and the order's dispatch address id; unlike the
        /// lookup above, IsDirectDispatch is not checked.
        /// </summary>
        internal Models.StockManagement.Order GetItemDirectToTargetId(PrimaryReferenceType primaryReferenceType, long targetId, long addressId)
        {
            foreach (var item in this)
            {
                if (item.PrimaryReferenceType == primaryReferenceType && item.TargetId == targetId && item.Address.DispatchAddress.AddressId == addressId)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Hides List.Add so that a null order is ignored instead of stored; AddNew and Save both
        /// go through this method.
        /// </summary>
        public new void Add(Models.StockManagement.Order order)
        {           
            if (order == null)
                return;
            
            base.Add(order);
        }

        /// <summary>
        /// True as soon as one order reports a direct dispatch to a customer; an empty list gives
        /// false.
        /// </summary>
        public bool ContainsDirectDispatchToCustomer
        {
            get 
            {
                foreach (var order in this)
                {
                    if (order.ContainsDirectDispatchToCustomer)
                        return true;
                }

                return false;
            }
        }

        public void UpdateQuantitiesToMatchMinimumAndBasePurchaseOrderQuantities()
        {
            foreach (var order in this)
            {
                order.UpdateQuantitiesToMatchMinimumAndBasePurchaseOrderQuantities();
            }
        }


        /// <summary>
        /// Erzeugt eine neue Liste<para/>
        /// Marker für die Neuanlage einer Liste
        /// </summary>
        public static OrderList NewList()
        {
            return new OrderList();
        }

        /// <summary>
        /// Nur als Clonemethode verwenden, da Liste kein Savemechanismus hat
        /// </summary>
        public OrderList Save()
        {
            // The returned list holds whatever each order's Save returns, in the same order; a
            // null result is dropped by Add, and this list keeps its old entries.
            OrderList newList = NewList();

            foreach (Models.StockManagement.Order order in this)
                newList.Add(order.Save());

            return newList;
        }

        public void UpdateWishDeliveryDate()
        {
            foreach (Models.StockManagement.Order order in this)
                order.UpdateWishDeliveryDate();  
        }

        /// <summary>
        /// Erzeugt eine neue Bestellung in der Liste
        /// </summary>      
        /// <returns>        
        /// Verweis auf die neu erzeugte Bestellung 
        /// </returns>
        public Models.StockManagement.Order AddNew()
        {
            var item = Models.StockManagement.Order.NewOrder();
            Add(item);
            return item;
        }

        #region Constructor
        public OrderList()
        {
        }
        #endregion
    }
} 
