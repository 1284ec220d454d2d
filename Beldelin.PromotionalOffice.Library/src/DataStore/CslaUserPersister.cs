using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DataStore
{
    internal class CslaUserPersister : IUserPersister
    {
        #region Private Class

        /// <summary>
        /// Read-only user record built from one reader; properties are set only while reading the
        /// first result set.
        /// </summary>
        private class DbUser : IUser
        {
            private readonly IList<IRole> _roles;

            /// <summary>
            /// Gets the password hash with salt.
            /// </summary>
            /// <value>
            /// The password hash with salt.
            /// </value>
            public string PasswordHashWithSalt { get; private set; }

            public bool IsSystemAccount { get; private set; }

            /// <summary>
            /// Gets the user id.
            /// </summary>
            /// <value>
            /// The user id.
            /// </value>
            public long UserId { get; private set; }

            /// <summary>
            /// Gets the language id.
            /// </summary>
            /// <value>
            /// The language id.
            /// </value>
            public string LanguageId { get; private set; }

            /// <summary>
            /// Gets a value indicating whether [login allowed].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [login allowed]; otherwise, <c>false</c>.
            /// </value>
            public bool LoginAllowed { get; private set; }

            /// <summary>
            /// Gets the name of the login user.
            /// </summary>
            /// <value>
            /// The name of the login user.
            /// </value>
            public string LoginName { get; private set; }

            /// <summary>
            /// Gets the first name.
            /// </summary>
            /// <value>
            /// The first name.
            /// </value>
            public string FirstName { get; private set; }

            /// <summary>
            /// Gets the last name.
            /// </summary>
            /// <value>
            /// The last name.
            /// </value>
            public string LastName { get; private set; }

            /// <summary>
            /// Gets a value indicating whether this instance is agent.
            /// </summary>
            /// <value>
            ///   <c>true</c> if this instance is agent; otherwise, <c>false</c>.
            /// </value>
            public bool IsAgent { get; private set; }

            /// <summary>
            /// Gets the email address.
            /// </summary>
            /// <value>
            /// The email address.
            /// </value>
            public string EmailAddress { get; private set; }

            /// <summary>
            /// Gets a value indicating whether [email address validated].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [email address validated]; otherwise, <c>false</c>.
            /// </value>
            public bool EmailAddressValidated { get; private set; }

            /// <summary>
            /// Gets the roles.
            /// </summary>
            /// <value>
            /// The roles.
            /// </value>
            public IEnumerable<IRole> Roles
            {
                get { return _roles; }
            }

            internal DbUser()
            {
                _roles = new List<IRole>();
            }

            /// <summary>
            ///  Initializes a new instance of the <see cref="DbUser" /> class.
            /// </summary>
            /// <param name="rd">The rd.</param>
            internal DbUser(SafeDataReader rd)
                : this()
            {
                // Ordinals follow the column order of the second SELECT in GetUserByLoginName;
                // reordering that list requires changing these indexes together.
                UserId = rd.GetInt64(0);
                LanguageId = rd.GetString(1);
                IsSystemAccount = rd.GetBoolean(2);
                LoginName = rd.GetString(3);
                FirstName = rd.GetString(4);
                LastName = rd.GetString(5);
                IsAgent = rd.GetBoolean(6);
                EmailAddress = rd.GetString(7);
                EmailAddressValidated = rd.GetBoolean(8);
                PasswordHashWithSalt = rd.GetString(9);
                LoginAllowed = rd.GetBoolean(10);

                // The batch's first statement is an assignment and returns no rows, so the reader
                // starts on the user row; this moves on to the role result set.
                rd.NextResult();

                // Zero role rows leave Roles empty rather than null.
                while (rd.Read())
                    _roles.Add(new DbRole(rd));
            }
                      
        }

        private class DbRole : IRole
        {
            private readonly string _roleName;

            /// <summary>
            /// Gets the name of the role.
            /// </summary>
            /// <value>
            /// The name of the role.
            /// </value>
            public string RoleName
            {
                get { return _roleName; }
            }

            /// <summary>
            ///  Initializes a new instance of the <see cref="DbRole" /> class.
            /// </summary>
            /// <param name="rd">The rd.</param>
            internal DbRole(SafeDataReader rd)
            {
                // Column 0 is the role GUID converted to nvarchar(36), so RoleName holds that GUID
                // text; a NULL value fails the guard.
                _roleName = Guard.IsNotNull(rd.GetString(0));
            }
           
        }

        #endregion

        private readonly IDataStoreSession _dataStoreSession;

        private IDataStoreSession DataStoreSession
        {
            get { return _dataStoreSession; }
        }

        public CslaUserPersister(IDataStoreSession dataStoreSession)
        {
            // The field is assigned before the null check, but a null session still throws before
            // the constructor returns.
            this._dataStoreSession = dataStoreSession;
            Guard.IsNotNull(dataStoreSession, "dataStoreSession");
        }

        #region Implementation of IUserPersister

        /// <summary>
        /// Returns null when no user row is read; the login name parameter is declared as nvarchar
        /// of length 20.
        /// </summary>
        public IUser GetUserByLoginName(string username)
        {
            Guard.IsNotNull(username, "username");

            // Connects to the database of the session's company, so the same login name can
            // resolve differently per company.
            using (var context = Database.GetConnectionManager(DataStoreSession.SessionContext.CompanyId))
            {
                // Joins the connection to the ambient System.Transactions transaction, if one is
                // active, so the read participates in it.
                context.Connection.EnlistTransaction(System.Transactions.Transaction.Current);
                using (var cmd = context.CreateCommand())
                {
                    // The user id is looked up first and then reused, so the user row and its
                    // roles come from one round trip and share one id; an unknown login leaves
                    // @userId NULL and both later SELECTs return no rows.
                    cmd.CommandText = @"
declare @userId bigint
SELECT @userId=[User].[UserId] FROM     [User] WHERE     LoginName = @loginName
SELECT [User].[UserId] ,[User].[Language] ,     [User].[IsSystemAccount],    [User].[LoginName],     [User].[FirstName],     [User].[LastName],    [User].[IsAgent],    [User].[EmailAddress],        [User].[EmailAddressValidated],    [User].[PasswordHashWithSalt],    [User].[LoginAllowed]FROM     [User] WHERE     UserId = @userId
SELECT CONVERT(nvarchar(36), RoleGuid) from UserRoles ur INNER JOIN Roles r on r.RoleId = ur.RoleId WHERE ur.UserId = @userId;";
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add("loginName", Devart.Data.SqlServer.SqlType.NVarchar, 20).Value = username;

                    using (SafeDataReader reader = cmd.ExecuteSafeReader())
                    {
                        DbUser retVal = null;
                        // Only the first row is read; with duplicate login names the variable
                        // assignment keeps one id, so at most one user row comes back.
                        if (reader.Read())
                        {
                            retVal = new DbUser(reader);
                        }

                        return retVal;
                    }
                }
            }
        }

        public void UpdateClientData(long userId)
        {
            // Unlike the read, this does not enlist in the ambient transaction.
            using (var context = Database.GetConnectionManager(new PromotionalOfficeRepositoryContext(DataStoreSession.SessionContext.CompanyId)))
            {
                using (var cmd = context.CreateCommand())
                {
                    cmd.CommandText = "UPDATE [User] SET LastLogin = GETDATE() where UserId = @UserId";
                    cmd.Parameters.Add("@LastLoginTime", Devart.Data.SqlServer.SqlType.DateTime).Value = System.DateTime.Now;
                    cmd.Parameters.Add("@UserId", Devart.Data.SqlServer.SqlType.BigInt).Value = userId;
                    cmd.ExecuteNonQuery();
                }
            }                     
        }

        #endregion
    }
}
