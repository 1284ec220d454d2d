/*
 * Fetches each row of the mapping table as an id–name pair for use as a lookup list, built through
 * the data portal by GetList.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ProductGroupMappingList : NameValueListBase<int, string>
    {
        private ProductGroupMappingList()
        {
        }

        private void DataPortal_Fetch()
        {
            using (var cN = Database.GetConnectionManager())
            using (var cmd = cN.CreateCommand())
            {
                // The query reads the id and then the name, matching the column indexes used
                // below.
                cmd.CommandText = "SELECT [ProductGroupMappingId],[Name] FROM [ProductGroupMapping]";

                using (var dr = cmd.ExecuteReader())
                {
                    // Notifications are paused and the list is unlocked only while pairs are
                    // added. Both are restored afterwards, so the finished list cannot be edited.
                    RaiseListChangedEvents = false;
                    IsReadOnly = false;
                    while (dr.Read())
                    {
                        Add(new NameValuePair(dr.GetInt32(0), dr.GetString(1)));
                    }
                    RaiseListChangedEvents = true;
                    IsReadOnly = true;
                }
            }
        }

        public static ProductGroupMappingList GetList()
        {
            return DataPortal.Fetch<ProductGroupMappingList>();
        }
    }
}
