/*
 * Read-only list that maps role id to role name, covering only roles that are not system roles.
 * LoadList fetches it through the data portal. DataPortal_Fetch unlocks the list, fills it with
 * events off, then locks it again.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [Serializable]
    public class RoleList : NameValueListBase<int, string>
    {
        private RoleList()
        { /* require use of factory methods */ }


        private void DataPortal_Fetch()
        {
            // Add fails on a read-only list, so the flag is cleared first. Afterwards it is set
            // again and the previous event setting is restored.
            IsReadOnly = false;
            var _oldRaising = RaiseListChangedEvents;
            RaiseListChangedEvents = false;

            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT RoleId, RoleName from Roles where [IsSystemRole]=0";
                    using (var dr = cmd.ExecuteSafeReader())
                    {
                        while (dr.Read())
                        {
                            this.Add(new NameValuePair(dr.GetInt32(0), dr.GetString(1)));
                        }
                    }
                }
            }

            IsReadOnly = true;
            RaiseListChangedEvents = _oldRaising;
        }

        public static RoleList LoadList()
        {
            return DataPortal.Fetch<RoleList>();
        }
    }
}
