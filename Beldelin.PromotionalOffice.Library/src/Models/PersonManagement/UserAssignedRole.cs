/*
 * Represents one role assigned to a user as a CSLA child of the user's role list. An entry is
 * either read from a reader row holding the role id and the system-role flag, or created new for a
 * given role id. When the parent is saved, the data portal calls Child_Insert or Child_DeleteSelf,
 * which add or remove the matching UserRoles row using the parent user's Id.
 */
using System;
using Csla;
using Csla.Serialization;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class UserAssignedRole : BusinessBase<UserAssignedRole>
    {
        internal static readonly PropertyInfo<bool> IsSystemRoleProperty = RegisterProperty<bool>(new PropertyInfo<bool>("IsSystemRole"));
        static readonly PropertyInfo<Int32> RoleIdProperty = RegisterProperty<Int32>(p => p.RoleId);

        private UserAssignedRole() { /* require use of factory method */ }

        public Int32 RoleId
        {
            get { return GetProperty(RoleIdProperty); }
            set { SetProperty(RoleIdProperty, value); }
        }

        public bool IsSystemRole
        {
            get { return GetProperty(IsSystemRoleProperty); }
            set { SetProperty(IsSystemRoleProperty, value); }
        }

        #region Data Access

        public static UserAssignedRole GetUserAssignedRole(SafeDataReader reader)
        {
            return DataPortal.FetchChild<UserAssignedRole>(reader);
        }

        void Child_Fetch(SafeDataReader reader)
        {
            // BypassPropertyChecks lets the loaded values be set without running authorization and
            // business rules.
            using (BypassPropertyChecks)
            {
                // Columns are read by position: the row must carry the role id first and the
                // system-role flag second.
                RoleId = reader.GetInt32(0);
                IsSystemRole = reader.GetBoolean(1);
            }
        }

        void Child_Insert(SqlConnection sqlConnection, User parent)
        {
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                cmd.CommandText = @"INSERT INTO [UserRoles] 
                                             ([RoleId], [UserId])
                                             VALUES
                                             (@RoleId, @UserId)
                                            ";
                cmd.CommandType = System.Data.CommandType.Text;
                // The user id comes from the parent passed in by the save, so the parent's Id must
                // already be assigned when this runs.
                cmd.Parameters.Add("UserId", SqlType.BigInt).Value = parent.Id;
                cmd.Parameters.Add("RoleId", SqlType.BigInt).Value = RoleId;

                cmd.ExecuteNonQuery();
            }
        }

        void Child_DeleteSelf(SqlConnection sqlConnection, User parent)
        {
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                // Both keys are matched, so only this user's link to the role is removed and other
                // users keep the role.
                cmd.CommandText = @"DELETE FROM [UserRoles] WHERE RoleId = @RoleId AND UserId = @UserId;";
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.Add("UserId", SqlType.BigInt).Value = parent.Id;
                cmd.Parameters.Add("RoleId", SqlType.BigInt).Value = RoleId;

                cmd.ExecuteNonQuery();
            }
        }

        [Serializable]
        private class RoleIdCriteria : CriteriaBase<RoleIdCriteria>
        {
            readonly int roleId;

            private RoleIdCriteria()
            {
            }

            public int RoleId { get { return this.roleId; } }
            public RoleIdCriteria(int roleId)
            {
                this.roleId = roleId;
            }
        }

        /// <summary>
        /// The role id is set inside the bypass block before the standard child-create step runs.
        /// </summary>
        private void Child_Create(RoleIdCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                RoleId = criteria.RoleId;
            }
            Child_Create();
        }

        /// <summary>
        /// Used by UserAssignedRoles.AddRole to make a new, unsaved role entry.
        /// </summary>
        internal static UserAssignedRole CreateNewAssignedRole(Int32 roleId)
        {
            return DataPortal.CreateChild<UserAssignedRole>(new RoleIdCriteria(roleId));
        }



        #endregion
    }
}
