/*
 * Read-only list of all roles by id and name, including system roles, which RoleList leaves out.
 * Load fetches it through the data portal, and each record becomes one UserRoleItem.
 */
using System.Data;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [System.Serializable]
    public class UserRolesManagementList : ReadOnlyListBase<UserRolesManagementList, UserRoleItem>
    {
        private UserRolesManagementList() { }

        private void DataPortal_Fetch()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandText = "SELECT RoleId, RoleName FROM dbo.Roles";
                    using (var reader = cmd.ExecuteReader())
                    {
                        // The list is unlocked and its events paused only while the reader is
                        // open. Each record from enumerating the reader goes to UserRoleItem.Load
                        // before the next one is read.
                        this.IsReadOnly = false;
                        this.RaiseListChangedEvents = false;
                        foreach (IDataRecord dataReader in reader)
                        {
                            this.Add(UserRoleItem.Load(dataReader));
                        }
                        this.IsReadOnly = true;
                        this.RaiseListChangedEvents = true;
                    }
                }
            }
        }

        public static UserRolesManagementList Load()
        {
            return DataPortal.Fetch<UserRolesManagementList>();
        }
    }
}
