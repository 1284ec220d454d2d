/*
 * Unique names, user rows and parameterised SQL for the tests, run on the connection
 * Database.GetConnectionManager opens for the signed-in user.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Tests.Security
{
    // Rows the security tests start from, written straight into the company database of the
    // signed-in user: saving a user through User is refused without a licence.
    internal static class SecurityData
    {
        public static string UniqueName(string prefix)
        {
            // Eight hex digits of a new GUID, for example "Role" + "3f2a9c1b", so names from
            // separate runs practically never clash.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static long InsertUser(string loginName, bool isAgent, bool isSystemAccount)
        {
            // SCOPE_IDENTITY returns a numeric value, hence the conversion to long for the new
            // UserId.
            return Convert.ToInt64(Execute(
                "INSERT INTO [User] (LoginName, FirstName, LastName, ShortName, EmailAddress, IsAgent, IsSystemAccount, IsBase, LoginAllowed) " +
                "VALUES (@LoginName, 'First', 'Last', 'FL', 'first.last@example.com', @IsAgent, @IsSystemAccount, 1, 1); SELECT SCOPE_IDENTITY()",
                "LoginName", loginName, "IsAgent", isAgent, "IsSystemAccount", isSystemAccount));
        }

        /// <summary>
        /// Parameters come as name, value pairs; an odd count runs past the array at parameters[i +
        /// 1].
        /// </summary>
        public static object Execute(string sql, params object[] parameters)
        {
            using (var manager = Database.GetConnectionManager())
            using (var command = manager.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < parameters.Length; i += 2)
                    command.Parameters.Add(new SqlParameter((string)parameters[i], parameters[i + 1]));
                // ExecuteScalar gives the first column of the first row, or null when no row comes
                // back, which the callers test for.
                return command.ExecuteScalar();
            }
        }
    }
}
