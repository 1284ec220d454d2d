/*
 * Read-only list of every role, system roles included, each held as a RoleInfo. DataPortal_Fetch
 * clears IsReadOnly to add rows and passes the open reader to RoleInfo.Load once per row. It then
 * locks the list again. GetList is the factory.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [Serializable]
    public class Roles : ReadOnlyListBase<Roles, RoleInfo>
    {
#pragma warning disable 1591
        #region Data Access

        private void DataPortal_Fetch()
        {
            IsReadOnly = false;
            RaiseListChangedEvents = false;

            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    // RoleInfo.Child_Fetch reads these columns by position, so their order must
                    // stay as written.
                    cmd.CommandText = "SELECT RoleId, RoleName, RoleGuid, IsSystemRole FROM Roles";
                    using (var dataReader = cmd.ExecuteSafeReader())
                    {
                        while (dataReader.Read())
                        {
                            Add(RoleInfo.Load(dataReader));
                        }
                    }
                }
            }

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }
        #endregion
#pragma warning restore 1591

        public static Roles GetList()
        {
            return DataPortal.Fetch<Roles>();
        }
    }
}
