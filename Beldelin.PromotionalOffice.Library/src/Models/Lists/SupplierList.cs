/*
 * Read-only list of suppliers loaded from a stored procedure. It keeps one cached instance per
 * process and offers lookups between supplier ids and the external ids of their import sources.
 * GetList fills the cache on first use under a double-checked lock, and ClearCache drops it so the
 * next GetList fetches again. GetListWithoutCache always fetches a separate list that is never
 * stored in the cache.
 */
using System;
using Csla;
using Csla.Serialization;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
    /// <summary>Liefert eine Liste der Lieferanten</summary>
    [Serializable]
    public class SupplierList : ReadOnlyListBase<SupplierList, SupplierInfo>
    {
        /// <summary>
        /// One cache is shared by all threads; the lock below makes sure the list is fetched once.
        /// </summary>
        private static volatile SupplierList _supplierList;
        /// <summary>
        /// Lock object shared by GetList and ClearCache, so a fetch and a clear never interleave.
        /// </summary>
        private static object lockGetList = new object();

        /// <summary>
        /// Leert den Cache
        /// </summary>
        public static void ClearCache()
        {
            // ClearCache clears the shared list for all threads.
            if (_supplierList != null)
            {
                // Tested again inside the lock, because another thread may have cleared the cache
                // between the first test and taking the lock.
                lock (lockGetList)
                {
                    if (_supplierList != null)
                    {
                        _supplierList = null;
                    }
                }
            }
        }

        private SupplierList()
        {
            // prevent direct creation
        }

        #region Data Access

        private void DataPortal_Fetch()
        {
            // The list is opened for writing only while rows are added and locked again at the
            // end, with change events suppressed for the same span.
            this.IsReadOnly = false;
            this.RaiseListChangedEvents = false;
            using (Csla.Data.ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                using (Devart.Data.SqlServer.SqlCommand cm = manager.CreateCommand())
                {
                    cm.CommandText = "CSLA_GetSupplierListWithImportData";
                    cm.CommandType = System.Data.CommandType.StoredProcedure;
                    using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            try
                            {
                                // If the SupplierInfo constructor throws InvalidOperationException
                                // for a row, for example one with id long.MaxValue, that row is
                                // left out and loading continues with the next one.
                                SupplierInfo info = new SupplierInfo(dr);
                                this.Add(info);
                            }
                            catch (InvalidOperationException){}
                        }
                    }
                }
            }
            this.IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        /// <summary>Liefert die gecachte Liste</summary>
        public static SupplierList GetList()
        {
            if (_supplierList == null)
            {
                lock (lockGetList)
                {
                    if (_supplierList == null)
                    {
                        // The second null test inside the lock stops two threads that both saw
                        // null from fetching twice. Volatile makes the assigned list visible to
                        // readers that skip the lock.
                        _supplierList = DataPortal.Fetch<SupplierList>();
                    }
                }
            }
            return _supplierList;
        }

        /// <summary>Liefert eine neue Liste die nicht aus dem Cache initialisiert wird</summary>
        public static SupplierList GetListWithoutCache()
        {
            return DataPortal.Fetch<SupplierList>();
        }
        #endregion

        #region Helpers
        /// <summary>Liefert die Lieferanten-ID zur externen Id, sonst 0</summary>
        public long GetTargetId(string promotionalContentCompanyId)
        {
            // Linear search by external id; a null input or no match returns 0. For example, for
            // "17" the first supplier whose ImportSource.ExternId equals "17" supplies its
            // SupplierId, and later matches are ignored.
            if (promotionalContentCompanyId != null)
            {
                foreach (SupplierInfo info in this)
                {
                    if (info.ImportSource.ExternId.Equals(promotionalContentCompanyId.ToString()))
                    {
                        return info.SupplierId;
                    }
                }
            }
            return 0;
        }

        /// <summary>Liefert die externe Id zur Lieferanten-ID</summary>
        public string GetPromotionalContentId(long supplierId)
        {
            // Unlike GetTargetId, this lookup throws InvalidOperationException for a supplier id
            // that is not in the list instead of returning a default.
            foreach (SupplierInfo info in this)
            {
                if (info.SupplierId == supplierId)
                {
                    return info.ImportSource.ExternId;
                }
            }
            throw new InvalidOperationException("SupplierId not found in list");
        }

        /// <summary>Liefert den Lieferanten-Namen zur externen Id</summary>
        public string GetCompanyName(string companyId)
        {
            // Matches on external id like GetTargetId, but throws ArgumentOutOfRangeException when
            // nothing matches. A null companyId matches no entry, because string Equals with null
            // returns false.
            foreach (SupplierInfo info in this)
            {
                if (info.ImportSource.ExternId.Equals(companyId))
                {
                    return info.SupplierName;
                }
            }
            throw new ArgumentOutOfRangeException("companyId");
        }

        #endregion
    }
}
