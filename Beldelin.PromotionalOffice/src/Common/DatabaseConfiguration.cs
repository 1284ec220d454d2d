/*
 * Wraps a database connection string. The constructor throws ArgumentNullException for null, but
 * the ConnectionString setter stores any value as given, so null can still be assigned after
 * construction.
 */
using System;

namespace Beldelin.PromotionalOffice.Common
{
    public class DatabaseConfiguration
    {
        private string _connectionString;

        public DatabaseConfiguration(string connectionString)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            _connectionString = connectionString;
        }

        public string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                _connectionString = value;
            }
        }
    }
}
