/*
 * Removes one user from one role by deleting the matching UserRoles row. Callers use the static
 * Execute, which builds the command with both ids and sends it through the CSLA data portal.
 * DataPortal_Execute then runs the parameterized DELETE on whichever side the data portal executes
 * it.
 */
using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Lists;

namespace Beldelin.PromotionalOffice.Library.Security.Authorization
{
    [Serializable]
    public class RemoveRoleFromUserCommand : CommandBase<RemoveRoleFromUserCommand>
    {
        /// <summary>
        /// The ids are CSLA managed properties, so they travel with the command when the data
        /// portal serializes it; the private setters leave the constructor as the only place that
        /// sets them.
        /// </summary>
        private static PropertyInfo<long> UserIdProperty = RegisterProperty<long>(typeof(RemoveRoleFromUserCommand), new PropertyInfo<long>("UserId"));
        public long UserId
        {
            get { return ReadProperty(UserIdProperty); }
            private set { LoadProperty(UserIdProperty, value); }
        }

        private static PropertyInfo<int> RoleIdProperty = RegisterProperty(typeof(RemoveRoleFromUserCommand), new PropertyInfo<int>("RoleId"));

        public int RoleId
        {
            get { return ReadProperty(RoleIdProperty); }
            private set { LoadProperty(RoleIdProperty, value); }
        }

        private RemoveRoleFromUserCommand()
        {
            // Prevent direct creation
        }

        /// <summary>
        /// Removes the specified user from the specified role
        /// </summary>
        /// <param name="userId">The Id of the user that is to be removed from the role.</param>
        /// <param name="roleId">The Id of the role that the specified user will be removed from.</param>
        private RemoveRoleFromUserCommand(long userId, int roleId)
        {
            UserId = userId;
            RoleId = roleId;
        }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // Both ids must match, so the user's other roles and the role's other users
                    // stay untouched; if no row matches, nothing is deleted and no error is
                    // raised.
                    cmd.CommandText = "DELETE FROM UserRoles WHERE UserId = @UserId AND RoleId = @RoleId;";
                    cmd.Parameters.Add("@UserId", SqlType.BigInt).Value = this.UserId;
                    cmd.Parameters.Add("@RoleId", SqlType.Int).Value = this.RoleId;
                    
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static void Execute(long userId, int roleId)
        {
            var command = new RemoveRoleFromUserCommand(userId, roleId);
            DataPortal.Execute(command);
        }
    }
}
