/*
 * Hands out CSLA ConnectionManager instances for the management database and for customer
 * databases identified by a Guid. The Guid comes from the caller, from a repository context, or
 * from the DatabaseIdentifier of the current CSLA user identity. A customer connection string is
 * resolved lazily: on first use for a Guid the management database is queried through
 * GetCompanyConnectionString and the result is stored in ConnectionStringStore, and later calls
 * read it from the store. The management connection string is read from application configuration
 * under a name supplied by DatabaseConnectionStringHelper.
 */
#region Using...
using System;
using System.Configuration;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common.Connection;
using Beldelin.PromotionalOffice.Common.Security;
using Devart.Data.SqlServer;
using Common.Logging;
#endregion

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Provides access to specific details about the current
    /// CSLA .NET and environment.
    /// </summary>
    [Serializable()]
    public static class Database 
    {
        private static string CompanyDatabaseConnectionString
        {
            get
            {
                // Looked up in configuration on every access rather than cached; a missing entry
                // throws ConfigurationErrorsException that names the key looked up.
                string connectionStringName = DatabaseConnectionStringHelper.GetConnectionStringName();
                ConnectionStringSettings connectionString = ConfigurationManager.ConnectionStrings[connectionStringName];
                if (connectionString == null)
                {
                    throw new ConfigurationErrorsException(string.Format("Database Connectionstring {0} not found", connectionStringName));
                }
                return connectionString.ConnectionString;
            }
        }

        private static ILog Logger = LogManager.GetLogger(typeof (Database));
        /// <summary>
        /// Captured once when the class initialises, so changing the log level afterwards does not
        /// switch this class's debug messages on or off.
        /// </summary>
        private static bool DebugLogEnabled = Logger.IsDebugEnabled;

        /// <summary>
        /// return a management connection
        /// </summary>
        /// <returns></returns>
        public static ConnectionManager<Devart.Data.SqlServer.SqlConnection> GetConnectionManager(Guid connectionIdentifier)
        {
            var dataContext = GetContext(connectionIdentifier);//get the connectionString
            string connString = GetConnectionString(dataContext);

            // Passing false tells CSLA that connString is a full connection string, not a name to
            // look up in configuration.
            return ConnectionManager<Devart.Data.SqlServer.SqlConnection>.GetManager(connString, false, connectionIdentifier.ToString());
        }

        /// <summary>
        /// return a management connection
        /// </summary>
        /// <returns></returns>
        public static ConnectionManager<Devart.Data.SqlServer.SqlConnection> GetConnectionManager(PromotionalOfficeRepositoryContext connectionContext)
        {
            string connString = GetConnectionString(connectionContext);

	        ConnectionManager<SqlConnection> connMgr = null;
	        try
	        {
                connMgr = ConnectionManager<SqlConnection>.GetManager(connString, false);
			}
			catch (SqlException)
			{
				if (connMgr != null) 
					connMgr.Dispose(); 

				// A bare throw rethrows the SqlException with its original stack trace.
				throw;
	        }
	        return connMgr;
        }

        /// <summary>
        /// return a management connection
        /// </summary>
        /// <returns></returns>
        public static ConnectionManager<Devart.Data.SqlServer.SqlConnection>  GetConnectionManager()
        {
            var dataContext = GetContext();//get the connectionString
            string connString = GetConnectionString(dataContext);

            return ConnectionManager<Devart.Data.SqlServer.SqlConnection>.GetManager(connString, false);
        }

        public static ConnectionManager<Devart.Data.SqlServer.SqlConnection> GetManagementConnection()
        {
            if (DebugLogEnabled) Logger.DebugFormat("Database.GetManagementConnection (ConnectionString={0})\n", CompanyDatabaseConnectionString);
            return ConnectionManager<Devart.Data.SqlServer.SqlConnection>.GetManager(CompanyDatabaseConnectionString, false);
        }

        private static PromotionalOfficeRepositoryContext GetContext()
        {
            // The current CSLA user's identity must be an IPromotionalOfficeIdentity; any other
            // identity type makes this cast throw InvalidCastException.
            var identity = (IPromotionalOfficeIdentity)ApplicationContext.User.Identity;
            return GetContext(identity.DatabaseIdentifier);
        }


        private static PromotionalOfficeRepositoryContext GetContext(Guid databaseIdentifier)
        {
            return new PromotionalOfficeRepositoryContext(databaseIdentifier);
        }

        private static string GetConnectionString(PromotionalOfficeRepositoryContext repositoryContext)
        {
            // The first request for a company fills the store from the management database; if no
            // row matches the Guid, Execute throws DatabaseNotFoundException and nothing is
            // stored.
            if (!ConnectionStringStore.ContainsConnectionString(repositoryContext.CompanyId))
                    {
                        using (var manager = GetManagementConnection())
                        using (var cmd = new GetCompanyConnectionString(manager.Connection, repositoryContext.CompanyId))
                        {
                            cmd.Execute();

                            ConnectionStringStore.AddConnectionString(repositoryContext.CompanyId, cmd.ConnectionString);
                        }
                    }
            // The value is read back from the store on both paths, so a freshly fetched string and
            // a cached one are returned the same way.
            string connectionString = ConnectionStringStore.GetConnectionString(repositoryContext.CompanyId);
            if (DebugLogEnabled) Logger.DebugFormat("Database.GetConnectionManager for ConnectionIdentifier {0}, ConnectionString {1}\n", repositoryContext.CompanyId, connectionString);
            return connectionString;
        }
    }
}
