/*
 * Holds the roles assigned to one user as a CSLA child list that is saved together with its
 * parent. Roles are filled from a reader, added by id without duplicates, and removed by id, which
 * queues the removed entry for deletion on the next save.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class UserAssignedRoles : BusinessBindingListBase<UserAssignedRoles, UserAssignedRole>
    {
        #region Factory Methods

        internal UserAssignedRoles()
        {
            // Marked as a child so the list is saved through its parent rather than on its own.
            MarkAsChild();
        }

        public int CountNonSystemRoles
        {
            get
            {
                // For example, one system role and two other roles give a count of 2.
                var result = 0;
                foreach (var role in this)
                {
                    if (!role.IsSystemRole)
                        result++;
                }
                return result;
            }
        }
        internal static UserAssignedRoles GetList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<UserAssignedRoles>(dr);
        }
        public static UserAssignedRoles CreateNewRoleList()
        {
            return DataPortal.CreateChild<UserAssignedRoles>();
        }

        #endregion

        #region Data Access

        internal void DeleteRole(User parent, int roleId)
        {
            foreach (var role in this)
                if (role.RoleId == roleId)
                {
                    // Breaking right after Remove stops the loop from enumerating a list that has
                    // just changed, which would throw.
                    Remove(role);
                    break;
                }
        }

        internal void AddRole(int roleId)
        {
            var roleExists = false;
            foreach (var role in this)
            {
                if (role.RoleId == roleId)
                {
                    roleExists = true;
                }
            }
            // A role id already in the list is ignored, so adding role 3 twice leaves one entry.
            if (!roleExists)
                Add(UserAssignedRole.CreateNewAssignedRole(roleId));
        }

        void Child_Fetch(SafeDataReader reader)
        {
            // List-changed events are switched off during the bulk load, and the previous setting
            // is restored afterwards.
            var rlce = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            while (reader.Read())
            {
                // Each Read moves to the next row before the child reads its columns by position.
                Add(UserAssignedRole.GetUserAssignedRole(reader));
            }
            RaiseListChangedEvents = rlce;
        }

        protected override void Child_Create()
        {
            base.Child_Create();
        }

        #endregion
    }
}
