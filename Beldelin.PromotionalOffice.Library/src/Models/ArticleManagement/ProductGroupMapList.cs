/*
 * Loads a read-only list of mapping summaries by running the mapping select-list command and
 * turning each returned row into a list item. Callers get the list through the static Load, which
 * reaches the private fetch by way of the data portal.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.SqlCommands;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ProductGroupMapList : ReadOnlyListBase<ProductGroupMapList, ProductGroupMapListItem>
    {

        private ProductGroupMapList()
        {            
        }


        private void DataPortal_Fetch()
        {
            using (var cN = Database.GetConnectionManager())
            using (var cmd = cN.CreateCommand<ProductGroupMappingSelectListCommand>())
            using (var dr = cmd.ExecuteSafeReader())
            {
                // The list is opened for writing only while rows are added, then locked again so
                // that callers cannot change it.
                IsReadOnly = false;
                RaiseListChangedEvents = false;
                while (dr.Read())
                {
                    Add(ProductGroupMapListItem.Load(dr));
                }
                RaiseListChangedEvents = true;
                IsReadOnly = true;
            }
        }

        public static ProductGroupMapList Load()
        {
            return DataPortal.Fetch<ProductGroupMapList>();
        }
    }
}
