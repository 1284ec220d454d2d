/*
 * Gathers, for one role, the end user actions assigned to it and the users assigned to it, in a
 * single data portal call. GetRoleDetails builds the command with the role id and executes it.
 * DataPortal_Execute fills both lists, and the caller reads them from the command that
 * DataPortal.Execute hands back.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Lists;

namespace Beldelin.PromotionalOffice.Library.Security.Authorization
{
    [Serializable]
    public class RoleDetailsCommand : CommandBase<RoleDetailsCommand>
    {
        private static PropertyInfo<int> RoleIdProperty = RegisterProperty(typeof(RoleDetailsCommand), new PropertyInfo<int>("RoleId"));

        /// <summary>
        /// Gets the role.
        /// </summary>
        public int RoleId
        {
            get { return ReadProperty(RoleIdProperty); }
            private set { LoadProperty(RoleIdProperty, value); }
        }

        private static PropertyInfo<EndUserActions> AssignedEndUserActionsProperty = RegisterProperty(typeof(RoleDetailsCommand), new PropertyInfo<EndUserActions>("AssignedEndUserActions"));

        /// <summary>
        /// Gets the list of end user actions that are assigned to the specified role.
        /// </summary>
        public EndUserActions AssignedEndUserActions
        {
            get { return ReadProperty(AssignedEndUserActionsProperty); }
            private set { LoadProperty(AssignedEndUserActionsProperty, value); }
        }

        private static PropertyInfo<UserList> AssignedUsersProperty = RegisterProperty(typeof(RoleDetailsCommand), new PropertyInfo<UserList>("AssignedUsers"));

        /// <summary>
        /// Gets the list of Users that are assigned to the role.
        /// </summary>
        public UserList AssignedUsers
        {
            get { return ReadProperty(AssignedUsersProperty); }
            private set { LoadProperty(AssignedUsersProperty, value); }
        }

        private RoleDetailsCommand()
        {
            // prevent direct creation
        }

        private RoleDetailsCommand(int roleId)
        {
            RoleId = roleId;
        }

        protected override void DataPortal_Execute()
        {
            // Both lists come from their own factory methods keyed only by RoleId; the command
            // runs no query of its own and keeps each list exactly as those methods return it.
            AssignedEndUserActions = EndUserActions.GetRoleAssignedActionList(RoleId);
            AssignedUsers = UserList.GetUsersByRole(RoleId);
        }

        public static RoleDetailsCommand GetRoleDetails(int roleId)
        {
            var command = new RoleDetailsCommand(roleId);
            // The returned instance is the one to read, because it is the one whose lists
            // DataPortal_Execute filled.
            return DataPortal.Execute(command);
        }
    }
}
