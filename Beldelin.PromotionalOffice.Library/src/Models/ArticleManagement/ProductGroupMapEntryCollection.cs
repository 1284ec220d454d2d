/*
 * Holds the editable child list of entries that belongs to one mapping. It is created empty
 * through the data portal, or filled from an already open reader with one entry per row. It also
 * builds a blank entry when a bound list asks for a new row.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ProductGroupMapEntryCollection
        : BusinessBindingListBase
            <ProductGroupMapEntryCollection, ProductGroupMapEntry>
    {
        #region Factory methods

        private ProductGroupMapEntryCollection()
        {
            AllowEdit = true;
            AllowNew = true;
            AllowRemove = true;
        }

        protected override object AddNewCore()
        {
            var newItem = ProductGroupMapEntry.CreateNew();
            Add(newItem);
            return newItem;
        }

        public static ProductGroupMapEntryCollection CreateNew()
        {
            return DataPortal.CreateChild<ProductGroupMapEntryCollection>();
        }


        private void Child_Fetch(SafeDataReader dr)
        {
            // Change notifications are switched off while rows are read, so no per-row event is
            // raised during loading.
            RaiseListChangedEvents = false;
            while (dr.Read())
                Add(ProductGroupMapEntry.Load(dr));
            RaiseListChangedEvents = true;
        }

        internal static ProductGroupMapEntryCollection Load(SafeDataReader dataReader)
        {
            // The reader must already point at the entry result set, because each remaining row
            // becomes one entry.
            Guard.IsNotNull(dataReader, "dataReader");

            return DataPortal.FetchChild<ProductGroupMapEntryCollection>(dataReader);
        }

        #endregion
    }
}
