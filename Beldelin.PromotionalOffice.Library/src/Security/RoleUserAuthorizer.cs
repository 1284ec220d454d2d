/*
 * Command that collects the end-user actions a user may perform through any of their roles.
 * Authorize runs it through the data portal and hands back the AuthorizedEndUserActions of the
 * returned command. DataPortal_Execute joins actions, role-action links, user-role links and
 * users, and adds each result row's guid and name. A user with no roles gets an empty set.
 */
using System;
using System.Data;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [Serializable]
    public class RoleUserAuthorizer : CommandBase<RoleUserAuthorizer>
    {
        private RoleUserAuthorizer() { }

        private RoleUserAuthorizer(long userId)
        {
            UserId = userId;
        }

        /// <summary>
        /// ReadProperty and LoadProperty skip authorization and rule checks. The value is filled on
        /// the data portal side and comes back with the command.
        /// </summary>
        private static PropertyInfo<AuthorizedEndUserActions> AuthorizedEndUserActionsProperty = RegisterProperty<AuthorizedEndUserActions>(new PropertyInfo<AuthorizedEndUserActions>("AuthorizedEndUserActions"));
        public AuthorizedEndUserActions AuthorizedEndUserActions
        {
            get { return ReadProperty(AuthorizedEndUserActionsProperty); }
            set { LoadProperty(AuthorizedEndUserActionsProperty, value); }
        }

        private static PropertyInfo<long> UserIdProperty = RegisterProperty<long>(new PropertyInfo<long>("UserId"));
        public long UserId
        {
            get { return ReadProperty(UserIdProperty); }
            set { LoadProperty(UserIdProperty, value); }
        }

        protected override void DataPortal_Execute()
        {
            // A fresh set is made on each execution, so results from an earlier run are never
            // mixed in.
            AuthorizedEndUserActions = new AuthorizedEndUserActions();
            
            // DISTINCT removes repeats when several of the user's roles grant the same action.
            var editUserRolesSql = @"SELECT DISTINCT [eua].EndUserActionGuid, [eua].EndUserActionName from EndUserAction as eua
inner join UserRoles_EndUserActions ur_eua on ur_eua.EndUserActionId = eua.EndUserActionId
inner join UserRoles ur on ur.RoleId = ur_eua.RoleId
inner join [User] u on u.UserId = ur.UserId where u.UserId = @userId";

            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandText = editUserRolesSql;
                    cmd.Parameters.Add("@userId", Devart.Data.SqlServer.SqlType.BigInt).Value = UserId;
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            AuthorizedEndUserActions.Add(reader.GetGuid(0), reader.GetString(1));
                        }
                    }
                }
            }
        }

        public static AuthorizedEndUserActions Authorize(long userId)
        {
            var authorizer = DataPortal.Execute(new RoleUserAuthorizer(userId));
            return authorizer.AuthorizedEndUserActions;
        }
    }
}
