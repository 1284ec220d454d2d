/*
 * Builds a bindable list of special-price dialog items from a reader: FetchList runs a child fetch
 * through the data portal, and Child_Fetch reads rows until the reader is exhausted, creating one
 * item per row. An empty reader yields an empty list; Create returns an empty list without reading
 * anything.
 */
using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    [Serializable]
    public class SpecialPriceForCustomerDialogList : BusinessBindingListBase<SpecialPriceForCustomerDialogList, SpecialPriceForCustomerDialogItem>
    {
        public static SpecialPriceForCustomerDialogList Create()
        {
            return DataPortal.CreateChild<SpecialPriceForCustomerDialogList>();
        }

        public static SpecialPriceForCustomerDialogList FetchList(Csla.Data.SafeDataReader reader)
        {
            return DataPortal.FetchChild<SpecialPriceForCustomerDialogList>(reader);
        }

        protected void Child_Fetch(Csla.Data.SafeDataReader reader)
        {
            // Turns off ListChanged notifications during the bulk load, so bound controls are not
            // refreshed once for every added row.
            RaiseListChangedEvents = false;
            while (reader.Read())
            {
                var item = SpecialPriceForCustomerDialogItem.Fetch(reader);
                Add(item);
            }
            RaiseListChangedEvents = true;
        }
    }
}
