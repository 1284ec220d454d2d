/*
 * Opens connections to the management database, whose connection string comes from the runtime
 * configuration, or to a customer database found there by numeric company id. Customer lookups are
 * cached in two process-wide dictionaries: company id to server, database name and connection
 * string, and server name to a server-level connection string that names no database. A customer
 * connection is opened against its server and then switched to the customer database with
 * ChangeDatabase, so customers on the same server share one connection string.
 */
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Provides database connection to the management or the customer database.
    /// </summary>
    public static class DatabaseConnectionProvider
    {
        /// <summary>
        /// Filled on the first request for each company; nothing here removes entries, so a later
        /// change in the management database is not picked up by this cache.
        /// </summary>
        private static readonly Dictionary<int, CustomerDatabaseConnectionInfo> CustomerDatabases = new Dictionary<int, CustomerDatabaseConnectionInfo>();

        private static readonly Dictionary<string, string> DatabaseServerConnectionStrings = new Dictionary<string, string>();

        /// <summary>
        /// Gets the management database connection.
        /// </summary>
        /// <returns></returns>
        public static SqlConnection GetManagementDatabaseConnection()
        {
            var connection = new SqlConnection(PromotionalOfficeRuntime.Current.RuntimeConfiguration.DatabaseConfiguration.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Gets the customer database connection.
        /// </summary>
        /// <param name="companyId">The company id.</param>
        /// <returns></returns>
        public static SqlConnection GetCustomerDatabaseConnection(int companyId)
        {
            var info = GetCustomerDbInformation(companyId);
            var connection = new SqlConnection(info.ConnectionString);
            connection.Open();
            // The cached string names only the server, so the customer database has to be selected
            // after the connection is open.
            connection.ChangeDatabase(info.DatabaseName);
            return connection;
        }

        private static CustomerDatabaseConnectionInfo GetCustomerDbInformation(int companyId)
        {
            // The lock is held across the management query, so concurrent first requests wait on
            // each other, and a company already cached is never queried again.
            lock (CustomerDatabases)
            {
                if (!CustomerDatabases.ContainsKey(companyId))
                {
                    var connectionInfo = CreateCustomerDatabaseConnectionInfo(companyId);
                    CustomerDatabases.Add(companyId, connectionInfo);
                    return connectionInfo;
                }
                return Guard.IsNotNull(CustomerDatabases[companyId]);
            }
        }

        private static CustomerDatabaseConnectionInfo CreateCustomerDatabaseConnectionInfo(long companyId)
        {
            string dbName;
            string dbServer;
            using (var managementConnection = GetManagementDatabaseConnection())
            using (var cmd = managementConnection.CreateCommand())
            {

                cmd.CommandText =
                    "SELECT DatabaseName, DatabaseServer from PromotionalOfficeDatabase where PromotionalOfficeDatabaseId = @companyId";
                // The id is sent as a BigInt parameter, matching the long this method takes; the
                // int company id widens to it without loss.
                cmd.Parameters.Add("@companyId", SqlType.BigInt).Value = companyId;
                using (var reader = cmd.ExecuteReader())
                {
                    reader.Read();

                    dbName = reader.GetString(0);
                    dbServer = reader.GetString(1);

                }
            }

            var connectionString = GetConnectionString(dbServer);
            return new CustomerDatabaseConnectionInfo(connectionString, dbName, dbServer);
        }

        private static string GetConnectionString(string databaseServer)
        {
            Guard.IsNotNull(databaseServer, "databaseServer");

            string connectionString;

            lock (DatabaseServerConnectionStrings)
            {
                // Companies on the same server reuse one cached string; two companies on server A
                // leave a single entry keyed A.
                if (!DatabaseServerConnectionStrings.TryGetValue(databaseServer, out connectionString))
                {
                    connectionString = CreateConnectionString(databaseServer);
                    DatabaseServerConnectionStrings.Add(databaseServer, connectionString);
                }
            }

            return Guard.IsNotNull(connectionString);

        }

        private static string CreateConnectionString(string databaseServer)
        {
            // No InitialCatalog is set, so the string identifies only the server and the
            // integrated login; the database is chosen on each connection.
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = databaseServer,
                IntegratedSecurity = true
            };
            return builder.ToString();
        }
    }
}
