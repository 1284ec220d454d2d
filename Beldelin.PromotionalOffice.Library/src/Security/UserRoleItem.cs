/*
 * Read-only item that holds a role's id and name, built from one record by
 * UserRolesManagementList.
 */
using System.Data;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [System.Serializable]
    public class UserRoleItem : ReadOnlyBase<UserRoleItem>
    {
        private static PropertyInfo<int> RoleIdProperty = RegisterProperty<int>(p => p.RoleId);
        public int RoleId
        {
            get { return GetProperty(RoleIdProperty); }
            private set { LoadProperty(RoleIdProperty, value); }
        }

        private static PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        public string Name
        {
            get { return GetProperty(NameProperty); }
            private set { LoadProperty(NameProperty, value); }
        }

        private UserRoleItem() { }

        /// <summary>
        /// Column 0 is read as the int role id and column 1 as the name. The private setters use
        /// LoadProperty, which stores values without authorization or rule checks.
        /// </summary>
        private void Child_Fetch(IDataRecord dataReader)
        {
            RoleId = dataReader.GetInt32(0);
            Name = dataReader.GetString(1);
        }

        internal static UserRoleItem Load(IDataRecord dataReader)
        {
            return DataPortal.FetchChild<UserRoleItem>(dataReader);
        }
    }
}
