/*
 * Value object that holds a connection string together with the database name and server it was
 * built for; DatabaseConnectionProvider caches one per company id. Equality and hashing use all
 * three strings, compared ordinally, so two instances built from the same values match as
 * dictionary keys or set members.
 */
using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.DataLayer
{
    public class CustomerDatabaseConnectionInfo
    {
        private readonly string _connectionString;
        private readonly string _databaseName;
        private readonly string _databaseServer;

        protected bool Equals(CustomerDatabaseConnectionInfo other)
        {
            return string.Equals(_connectionString, other._connectionString) && string.Equals(_databaseName, other._databaseName) && string.Equals(_databaseServer, other._databaseServer);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor wrap around on overflow instead of throwing;
            // with field hashes 1, 2 and 3 the result is (1*397)^2 = 399, then (399*397)^3 =
            // 158403^3 = 158400.
            unchecked
            {
                var hashCode = _connectionString.GetHashCode();
                hashCode = (hashCode * 397) ^ _databaseName.GetHashCode();
                hashCode = (hashCode * 397) ^ _databaseServer.GetHashCode();
                return hashCode;
            }
        }

        public CustomerDatabaseConnectionInfo(string connectionString, string databaseName, string databaseServer)
        {
            // Rejecting nulls here is what allows GetHashCode to call GetHashCode on each field
            // without checking for null.
            Guard.IsNotNull(connectionString, "connectionString");
            Guard.IsNotNull(databaseName, "databaseName");
            Guard.IsNotNull(databaseServer, "databaseServer");

            _connectionString = connectionString;
            _databaseName = databaseName;
            _databaseServer = databaseServer;
        }

        public string DatabaseServer
        {
            get { return _databaseServer; }
        }

        public string ConnectionString
        {
            get { return _connectionString; }
        }

        public string DatabaseName
        {
            get { return _databaseName; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact runtime types are compared, so a derived instance never equals a base instance
            // even when all three strings match.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((CustomerDatabaseConnectionInfo)obj);
        }

        public override string ToString()
        {
            return string.Format("DatabaseServer:{0};DatabaseName:{1};ConnectionString:{2}",
                                 DatabaseServer, DatabaseName, ConnectionString);
        }
    }
}
