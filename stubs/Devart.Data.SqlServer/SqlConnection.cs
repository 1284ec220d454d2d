// Replacement for Devart's SQL Server provider written for this project: a connection that opens
// the local MariaDB through MySqlConnector.
//
// Settings: the SQL Server connection string the code builds gives the database (Initial Catalog)
// and pooling; server, integrated security, user and password in it are not used. MariaDB's host,
// port, login and password come from configuration instead: the appSettings keys PO_DB_HOST,
// PO_DB_PORT, PO_DB_USER and PO_DB_PASSWORD of the application's config file, else the environment
// variables of the same names, else the values of database/settings.env (localhost, 3306,
// promotionaloffice, promotionaloffice).
// Every connection runs with sql_mode MSSQL added (on MariaDB 10.11: [name] identifiers, "name"
// identifiers as ANSI_QUOTES, || concatenation, spaces before function parentheses), so the T-SQL
// the code sends needs only the rewrites of TSqlRewriter.
// Value conventions of the schema: Guid columns are CHAR(36), bit columns BOOLEAN, tinyint columns
// TINYINT UNSIGNED, row versions (SqlType.Timestamp) BINARY(8).
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Devart.Data.SqlServer
{
    public class SqlConnection : DbConnection
    {
        private MySqlConnection _connection;
        private System.Transactions.Transaction _enlisted;

        public SqlConnection()
        {
        }

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }

        internal MySqlConnection Inner
        {
            get { return _connection; }
        }

        public override string Database
        {
            get { return _connection != null ? _connection.Database : new SqlConnectionStringBuilder(ConnectionString).InitialCatalog; }
        }

        public override string DataSource
        {
            get { return new SqlConnectionStringBuilder(ConnectionString).DataSource; }
        }

        public override string ServerVersion
        {
            get { return _connection.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return _connection != null ? _connection.State : ConnectionState.Closed; }
        }

        public new SqlCommand CreateCommand()
        {
            return new SqlCommand(null, this);
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        public override void Open()
        {
            var given = new SqlConnectionStringBuilder(ConnectionString);
            var builder = new MySqlConnectionStringBuilder
            {
                Server = Setting("PO_DB_HOST", "localhost"),
                Port = uint.Parse(Setting("PO_DB_PORT", "3306")),
                UserID = Setting("PO_DB_USER", "promotionaloffice"),
                Password = Setting("PO_DB_PASSWORD", "promotionaloffice"),
                Database = given.InitialCatalog ?? "",
                Pooling = given.Pooling,
                SslMode = MySqlSslMode.None,
                AllowUserVariables = true,
                IgnoreCommandTransaction = true,
                GuidFormat = MySqlGuidFormat.Char36
            };
            _connection = new MySqlConnection(builder.ConnectionString);
            try
            {
                _connection.Open();
                _enlisted = System.Transactions.Transaction.Current;
                new MySqlCommand("SET SESSION sql_mode = CONCAT(@@sql_mode, ',MSSQL')", _connection).ExecuteNonQuery();
            }
            catch (MySqlException exception)
            {
                throw SqlException.From(exception);
            }
        }

        private static string Setting(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? Environment.GetEnvironmentVariable(key) ?? defaultValue;
        }

        public override void Close()
        {
            if (_connection != null)
                _connection.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            _connection.ChangeDatabase(databaseName);
        }

        // A connection opened inside a TransactionScope is already enlisted in it.
        public override void EnlistTransaction(System.Transactions.Transaction transaction)
        {
            if (transaction != _enlisted)
                _connection.EnlistTransaction(transaction);
            _enlisted = transaction;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return _connection.BeginTransaction(isolationLevel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _connection != null)
                _connection.Dispose();
            base.Dispose(disposing);
        }
    }
}
