/*
 * Links an end-user action to a role by inserting a row into UserRoles_EndUserActions. Callers use
 * the static Execute, which always goes through the CSLA data portal; the two ids travel as
 * registered CSLA properties, and DataPortal_Execute writes them.
 */
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using System;

namespace Beldelin.PromotionalOffice.Library.Security.Authorization
{
    #region DatenPortal

    [Serializable]
    public class AddEndUserActionToRoleCommand : Csla.CommandBase<AddEndUserActionToRoleCommand>
    {
        #region Properties

        /// <summary>
        /// A registered CSLA property, so its value lives in the managed field store that the data
        /// portal serializes; the setter is private and only the constructor assigns it.
        /// </summary>
        private static PropertyInfo<long> EndUserActionIdProperty = RegisterProperty<long>(typeof(AddEndUserActionToRoleCommand), new PropertyInfo<long>("EndUserActionId"));
        public long EndUserActionId
        {
            get
            {
                return ReadProperty(EndUserActionIdProperty);
            }
            private set
            {
                LoadProperty(EndUserActionIdProperty, value);
            }
        }
        private static PropertyInfo<int> RoleIdProperty = RegisterProperty<int>(typeof(AddEndUserActionToRoleCommand), new PropertyInfo<int>("RoleId"));
        public int RoleId
        {
            get
            {
                return ReadProperty(RoleIdProperty);
            }
            private set
            {
                LoadProperty(RoleIdProperty, value);
            }
        }

        #endregion

        #region CTOR

        /// <summary>
        /// Private so that code outside the class cannot create an empty command.
        /// </summary>
        private AddEndUserActionToRoleCommand() { }

        private AddEndUserActionToRoleCommand(long endUserActionId, int roleId)
        {
            this.EndUserActionId = endUserActionId;
            this.RoleId = roleId;
        }

        #endregion

        #region DataAccess

        protected override void DataPortal_Execute()
        {
            using (var cm = DataLayer.Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                // A parameterized insert whose parameter types follow the property types: BigInt
                // for the long action id and Int for the role id.
                cmd.CommandText = @"INSERT INTO UserRoles_EndUserActions (EndUserActionId, RoleId) VALUES(@EndUserActionId, @RoleId);";

                cmd.Parameters.Add("@EndUserActionId", SqlType.BigInt).Value = EndUserActionId;
                cmd.Parameters.Add("@RoleId", SqlType.Int).Value = RoleId;
                cmd.ExecuteNonQuery();

            }
        }

        #endregion

        public static void Execute(long endUserActionId, int roleId)
        {
            var cmd = new AddEndUserActionToRoleCommand(endUserActionId, roleId);
            // The returned command is not kept because this command produces no result.
            DataPortal.Execute(cmd);
        }
    }

    #endregion
}
