/*
 * Holds the dialog's list of special prices as a managed child property. Items creates an empty
 * list the first time it is read if none has been loaded, and FetchItems, callable within the
 * assembly, replaces the list with one fetched from a reader.
 */
using Csla;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    [Serializable]
    public class SpecialPriceForCustomerDialogObject : BusinessBase<SpecialPriceForCustomerDialogObject>
    {

        private static readonly PropertyInfo<SpecialPriceForCustomerDialogList> ItemsProperty = RegisterProperty(p => p.Items);

        public SpecialPriceForCustomerDialogList Items
        {
            get
            {
                // FieldExists stays false until the property has been loaded, so the getter never
                // returns null, and LoadProperty stores the new list without counting it as a
                // change.
                if (!FieldManager.FieldExists(ItemsProperty))
                {
                    LoadProperty(ItemsProperty, SpecialPriceForCustomerDialogList.Create());
                }
                return GetProperty(ItemsProperty);
            }
        }

        internal void FetchItems(Csla.Data.SafeDataReader reader)
        {
            LoadProperty(ItemsProperty,SpecialPriceForCustomerDialogList.FetchList(reader));
        }
    }
}
