/*
 * Builds a read-only list of top customer items through CSLA's child data portal, one per data
 * reader row; Create gives an empty list.
 */
using System;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [Serializable]
    public class TopCustomerCollection : ReadOnlyListBase<TopCustomerCollection, TopCustomerItem>
    {
        private void Child_Fetch(SafeDataReader dr)
        {
            // The list is made writable only while rows are added, because Add throws on a
            // read-only ReadOnlyListBase, and is locked again afterwards.
            IsReadOnly = false;
            while (dr.Read())
            {
                Add(TopCustomerItem.Fetch(dr));
            }
            IsReadOnly = true;
        }

        public static TopCustomerCollection GetList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<TopCustomerCollection>(dr);
        }

        public static TopCustomerCollection Create()
        {
            return DataPortal.CreateChild<TopCustomerCollection>();
        }
    }
}
