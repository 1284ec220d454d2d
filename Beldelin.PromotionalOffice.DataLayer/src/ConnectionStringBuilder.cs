/*
 * Turns a CustomerDatabase's server and database name into a Devart SQL Server connection string
 * that logs in with Windows integrated security; CustomerDatabase.CreateConnection feeds it its
 * own instance.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Logging;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common.Connection;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Defines the <see cref="ConnectionStringBuilder"/> class.
    /// </summary>
    public class ConnectionStringBuilder
    {
        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="db">The customer database info.</param>
        /// <returns></returns>
        public static string GetConnectionString(CustomerDatabase db)
        {
            if (db == null)
                throw new ArgumentNullException("db");

            var connectionBuilder = new Devart.Data.SqlServer.SqlConnectionStringBuilder();
            connectionBuilder.DataSource = db.DatabaseServer;
            connectionBuilder.InitialCatalog = db.DatabaseName;
            connectionBuilder.UserInstance = false;
            // With integrated security the string carries no user name or password; the login uses
            // the identity of the running process.
            connectionBuilder.IntegratedSecurity = true;
            return connectionBuilder.ToString();
        }
    }
}
