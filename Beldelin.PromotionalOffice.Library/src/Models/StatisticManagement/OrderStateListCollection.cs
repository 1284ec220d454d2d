/*
 * Builds a read-only list of order state items from an open data reader, one item per row, through
 * CSLA's child data portal; Create returns an empty list.
 */
using System;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [Serializable]
    public class OrderStateListCollection : ReadOnlyListBase<OrderStateListCollection, OrderStateItem>
    {
        private void Child_Fetch(SafeDataReader dr)
        {
            // Add is refused while the list is read-only, so the flag is cleared for loading and
            // restored once the reader has no more rows.
            IsReadOnly = false;
            while (dr.Read())
            {
                Add(OrderStateItem.Fetch(dr));
            }
            IsReadOnly = true;
        }

        public static OrderStateListCollection GetList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<OrderStateListCollection>(dr);
        }

        public static OrderStateListCollection Create()
        {
            return DataPortal.CreateChild<OrderStateListCollection>();
        }
    }
}
