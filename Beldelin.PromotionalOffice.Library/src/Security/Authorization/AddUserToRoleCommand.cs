/*
 * Inserts one row that links a user to a role in the UserRoles table, through the CSLA data
 * portal. The static Execute wraps the two ids in a command object and hands it to
 * DataPortal.Execute, which runs DataPortal_Execute to send a parameterized INSERT over a
 * connection from Database.GetConnectionManager. No duplicate check is made here, so what a
 * repeated pair does depends on the table's own constraints.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Security.Authorization
{
    [Serializable]
    public class AddUserToRoleCommand : CommandBase<AddUserToRoleCommand>
    {
        // My Properties

        private static PropertyInfo<long> UserIdProperty = RegisterProperty<Int64>(new PropertyInfo<Int64>("UserId"));
        public Int64 UserId
        {
            get { return ReadProperty(UserIdProperty); }
            // LoadProperty stores the value without running CSLA authorization or business rules,
            // so the setter only records what the constructor receives.
            private set { LoadProperty(UserIdProperty, value); }
        }

        private static PropertyInfo<int> RoleIdProperty = RegisterProperty<int>(new PropertyInfo<int>("RoleId"));
        public int RoleId
        {
            get { return ReadProperty(RoleIdProperty); }
            private set { LoadProperty(RoleIdProperty, value); }
        }

        /// <summary>
        /// Kept non-public so that callers must go through the static Execute.
        /// </summary>
        private AddUserToRoleCommand()
        {
            
        }

        private AddUserToRoleCommand(Int64 userId, int roleId)
        {
            UserId = userId;
            RoleId = roleId;
        }


        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cmgr = Database.GetConnectionManager())
            {
                using (var cmd = cmgr.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO UserRoles (UserId, RoleId) VALUES(@UserId, @RoleId);";
                    // The SQL types match the property types: BigInt for the Int64 user id and Int
                    // for the int role id.
                    cmd.Parameters.Add("@UserId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.UserId;
                    cmd.Parameters.Add("@RoleId", Devart.Data.SqlServer.SqlType.Int).Value = this.RoleId;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static void Execute(Int64 userId, int roleId)
        {
            AddUserToRoleCommand command = new AddUserToRoleCommand(userId, roleId);
            DataPortal.Execute(command);
        }
    }
}
