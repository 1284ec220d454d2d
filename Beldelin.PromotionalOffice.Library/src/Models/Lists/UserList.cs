/*
 * Read-only list of users, loaded by one of two data portal fetches chosen by the criteria type.
 * GetList passes a UserListMode and loads all users with either short names or full names.
 * GetUsersByRole passes an int and loads the users who hold that role, with a combined display
 * name. Every query leaves out system accounts, and each row becomes a UserInfoItem built from the
 * id, display text, login-allowed flag, agent flag and login name.
 */
using System;
using System.Text;
using Csla;
using Csla.Serialization;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
    /// <summary>Liefert eine Liste der Benutzer</summary>
    [Serializable]
    public class UserList : ReadOnlyListBase<UserList, UserInfoItem>
    {
        #region Constructors
        private UserList()
        {
            //Prevent direct creation
        }
        #endregion

        #region Factory Methods

        #endregion

        #region Data Access
        /// <summary>Lädt die Benutzerliste (Kurz- oder Vollname)</summary>
        protected void DataPortal_Fetch(SingleCriteria<UserList, UserListMode> userListMode)
        {
            using (Csla.Data.ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager = Database.GetConnectionManager())
            {
                // Only ShortNames selects the short-name query; any other mode loads full names.
                if (userListMode.Value == UserListMode.ShortNames)
                {
                    FillShortNames(manager);
                }
                else
                {
                    FillFullNames(manager);
                }
            }
        }

        protected void DataPortal_Fetch(SingleCriteria<UserList, int> roleIdCriteria)
        {
            using (Csla.Data.ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager = Database.GetConnectionManager())
            {
                using (Devart.Data.SqlServer.SqlCommand cm = manager.Connection.CreateCommand())
                {
                    // The display text is built in SQL as the login name followed by first and
                    // last name in parentheses: login X, first A and last B give "X (A B)".
                    // LoginAllowed is returned under the alias IsActive.
                    cm.CommandText = @"SELECT 
UserRoles.UserId,
[User].LoginName+' ('+[User].FirstName+' '+ [User].LastName+')', [User].[LoginAllowed] as IsActive, [User].[IsAgent],[User].LoginName
FROM UserRoles
INNER JOIN [User] ON [User].UserId = UserRoles.UserId
where UserRoles.RoleId = @roleId AND [User].[IsSystemAccount] = 0";
                    // The role id is sent as a typed Int parameter rather than written into the
                    // SQL text.
                    cm.Parameters.Add("@roleId", Devart.Data.SqlServer.SqlType.Int).Value = roleIdCriteria.Value;

                    using (SafeDataReader dr = cm.ExecuteSafeReader())
                    {
                        // IsReadOnly is lifted only while rows are added, and events stay
                        // suppressed, so binding sees one finished list.
                        this.IsReadOnly = false;
                        this.RaiseListChangedEvents = false;
                        while (dr.Read())
                        {
                            this.Add(UserInfoItem.Load(dr.GetInt64(0), dr.GetString(1), dr.GetBoolean(2), dr.GetBoolean(3), dr.GetString(4)));
                        }
                        this.IsReadOnly = true;
                        this.RaiseListChangedEvents = true;
                    }
                }
            }
        }

        private void FillFullNames(Csla.Data.ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            using (Devart.Data.SqlServer.SqlCommand cm = manager.Connection.CreateCommand())
            {
                // StringHelper.CreateFullNameWithoutComma combines columns 1 and 2 into the
                // display text. The remaining columns follow the same order as in the other
                // queries.
                cm.CommandText = @"SELECT [User].[UserId], [User].[FirstName], [User].[LastName], [User].[LoginAllowed], [User].[IsAgent], [User].[LoginName] from [User] WHERE [User].[IsSystemAccount] = 0";
                cm.CommandType = System.Data.CommandType.Text;
                using (SafeDataReader dr = cm.ExecuteSafeReader())
                {
                    this.IsReadOnly = false;
                    this.RaiseListChangedEvents = false;
                    while (dr.Read())
                    {
                        this.Add(UserInfoItem.Load(dr.GetInt64(0), StringHelper.CreateFullNameWithoutComma(dr.GetString(1), dr.GetString(2)), dr.GetBoolean(3), dr.GetBoolean(4), dr.GetString(5)));
                    }
                    this.IsReadOnly = true;
                    this.RaiseListChangedEvents = true;
                }
            }
        }

        private void FillShortNames(Csla.Data.ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            using (Devart.Data.SqlServer.SqlCommand cm = manager.Connection.CreateCommand())
            {
                // ShortName is used as the display text unchanged.
                cm.CommandText = @"SELECT UserId, ShortName, LoginAllowed, [User].[IsAgent], [User].[LoginName] from [User]  WHERE [User].[IsSystemAccount] = 0";
                cm.CommandType = System.Data.CommandType.Text;
                using (SafeDataReader dr = cm.ExecuteSafeReader())
                {
                    this.IsReadOnly = false;
                    this.RaiseListChangedEvents = false;
                    while (dr.Read())
                    {
                        this.Add(UserInfoItem.Load(dr.GetInt64(0), dr.GetString(1), dr.GetBoolean(2), dr.GetBoolean(3), dr.GetString(4)));
                    }
                    this.IsReadOnly = true;
                    this.RaiseListChangedEvents = true;
                }
            }
        }

        /// <summary>Liefert die Liste aller Benutzer</summary>
        public static UserList GetList(UserListMode listMode)
        {
            // The criteria type selects the overload: SingleCriteria with a UserListMode reaches
            // the name-mode fetch.
            return DataPortal.Fetch<UserList>(new SingleCriteria<UserList, UserListMode>(listMode));
        }

        public static UserList GetUsersByRole(int roleId)
        {
            // SingleCriteria with an int reaches the role fetch, so roleId must stay an int for
            // that overload to be chosen.
            return DataPortal.Fetch<UserList>(new SingleCriteria<UserList, int>(roleId));
        }
        #endregion
    }
}
