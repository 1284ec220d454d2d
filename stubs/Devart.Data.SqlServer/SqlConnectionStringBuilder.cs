// Replacement for Devart's SQL Server provider written for this project: builds and reads SQL Server
// style connection strings; SqlConnection turns them into MariaDB settings.
using System;
using System.Data.Common;

namespace Devart.Data.SqlServer
{
    public class SqlConnectionStringBuilder : DbConnectionStringBuilder
    {
        public SqlConnectionStringBuilder()
        {
        }

        public SqlConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string DataSource
        {
            get { return Get("Data Source", "Server"); }
            set { this["Data Source"] = value; }
        }

        public string InitialCatalog
        {
            get { return Get("Initial Catalog", "Database"); }
            set { this["Initial Catalog"] = value; }
        }

        public bool IntegratedSecurity
        {
            get { return IsTrue(Get("Integrated Security")); }
            set { this["Integrated Security"] = value; }
        }

        public bool UserInstance
        {
            get { return IsTrue(Get("User Instance")); }
            set { this["User Instance"] = value; }
        }

        // Pooling is on unless the string turns it off.
        public bool Pooling
        {
            get { return Get("Pooling") == null || IsTrue(Get("Pooling")); }
            set { this["Pooling"] = value; }
        }

        private static bool IsTrue(string value)
        {
            return "true".Equals(value, StringComparison.OrdinalIgnoreCase) || "sspi".Equals(value, StringComparison.OrdinalIgnoreCase);
        }

        private string Get(params string[] keys)
        {
            foreach (var key in keys)
                if (TryGetValue(key, out var value) && value != null)
                    return value.ToString();
            return null;
        }
    }
}
