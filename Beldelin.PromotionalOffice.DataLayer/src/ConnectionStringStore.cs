using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Logging;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// stores the CompanyId and the ConnectionString in a local variable
    /// </summary>
    public static class ConnectionStringStore
    {
        private static readonly IPOLog Logger = POLogManager.GetLogger(typeof(ConnectionStringStore));
        /// <summary>
        /// Keyed by the company Guid and holding one connection string per key. Entries stay for
        /// the lifetime of the process, and nothing removes them.
        /// </summary>
        private static Dictionary<Guid, String> connectionstrings = new Dictionary<Guid, String>();

        private static readonly object syncRoot = new object();

        /// <summary>
        /// try to get the connection string from the local dictionary if found
        /// </summary>
        /// <param name="promotionalOfficeIdentity"></param>
        /// <returns></returns>
        public static String GetConnectionString(IPromotionalOfficeIdentity promotionalOfficeIdentity)
        {
            Guard.IsNotNull(promotionalOfficeIdentity, "promotionalOfficeIdentity");
            // The key is the identity's DatabaseIdentifier Guid, not a numeric company id.
            return GetConnectionString(promotionalOfficeIdentity.DatabaseIdentifier);
        }

        private static void EnsureServerSide()
        {
        }

        /// <summary>
        /// try to get the connection string from the local dictionary if found
        /// </summary>
        /// <param name="companyId"></param>
        /// <returns></returns>
        public static String GetConnectionString(Guid companyId)
        {
            EnsureServerSide();

            string connectionString;
            // A missing key throws instead of returning null. Callers check
            // ContainsConnectionString first or fill the entry through AddConnectionString.
            lock (syncRoot)
            {
                if(connectionstrings.TryGetValue(companyId, out connectionString))
                    return connectionString;
            }
            

            throw new InvalidOperationException(String.Format("Connection string not in Connection Store"));
        }

        /// <summary>
        /// add company and connectionString to the store
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="connectionString"></param>
        public static void AddConnectionString(Guid companyId, string connectionString)
        {
            EnsureServerSide();
            // Null is rejected, but an empty string is stored as given.
            Guard.IsNotNull(connectionString, "connectionString");

            // Removing before adding makes a repeated registration overwrite the old value instead
            // of throwing on the duplicate key.
            lock (syncRoot)
            {
                if (connectionstrings.ContainsKey(companyId))
                {
                    connectionstrings.Remove(companyId);
                }
                connectionstrings.Add(companyId, connectionString);
            }
            Logger.DebugFormat("ConnectionString {0} for CompanyId: {1} successfull added to ConnectionStringStore\n", connectionString, companyId);
        }

        /// <summary>
        /// Containses the connection string.
        /// </summary>
        /// <param name="companyId">The company id.</param>
        /// <returns></returns>
        public static bool ContainsConnectionString(Guid companyId)
        {
            lock (syncRoot)
            {
                return connectionstrings.ContainsKey(companyId);
            }
        }
    }
}
