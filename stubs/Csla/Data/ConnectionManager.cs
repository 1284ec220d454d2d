// Replacement for CSLA written for this project: one open connection per thread and connection
// string, shared by nested GetManager calls and closed when the last user disposes it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace Csla.Data
{
    public class ConnectionManager<C> : IDisposable where C : IDbConnection, new()
    {
        [ThreadStatic] private static Dictionary<string, ConnectionManager<C>> _managers;

        private readonly string _key;
        private int _refCount;

        private ConnectionManager(string connectionString, string key, string label)
        {
            _key = key;
            Label = label;
            Connection = new C { ConnectionString = connectionString };
            Connection.Open();
        }

        public C Connection { get; }

        public string Label { get; }

        public int RefCount => _refCount;

        public static ConnectionManager<C> GetManager(string database) => GetManager(database, true);

        public static ConnectionManager<C> GetManager(string database, string label) => GetManager(database, true, label);

        public static ConnectionManager<C> GetManager(string database, bool isDatabaseName) => GetManager(database, isDatabaseName, "default");

        /// <summary>
        /// Returns the manager of this thread for the connection; database is a connection string
        /// name from the configuration file, or the connection string itself.
        /// </summary>
        public static ConnectionManager<C> GetManager(string database, bool isDatabaseName, string label)
        {
            if (isDatabaseName)
            {
                var setting = ConfigurationManager.ConnectionStrings[database];
                if (setting == null)
                    throw new ConfigurationErrorsException("Connection string not found: " + database);
                database = setting.ConnectionString;
            }
            var key = label + "|" + database;
            var managers = _managers ?? (_managers = new Dictionary<string, ConnectionManager<C>>());
            if (!managers.TryGetValue(key, out var manager))
            {
                manager = new ConnectionManager<C>(database, key, label);
                managers.Add(key, manager);
            }
            manager._refCount++;
            return manager;
        }

        /// <summary>Releases one use; the last one closes the connection.</summary>
        public void Dispose()
        {
            _refCount--;
            if (_refCount > 0)
                return;
            _managers?.Remove(_key);
            Connection.Close();
            Connection.Dispose();
        }
    }
}
