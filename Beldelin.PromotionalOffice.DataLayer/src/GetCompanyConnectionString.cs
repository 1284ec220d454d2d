/*
 * A command that looks up a customer database's server and name in the management table, by Guid
 * identifier or by numeric id, and turns the row into a connection string. Callers give it a
 * connection, call Execute, and only then read ConnectionString, which is built from the values
 * Execute stored.
 */
using System;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.DataLayer
{
    internal class GetCompanyConnectionString : SqlCommand
    {
        private string _dbServer;
        private string _catalogName;


        public GetCompanyConnectionString(SqlConnection connection, Guid databaseIdentifier)
        {
            Connection = connection;
            CommandText = "SELECT DatabaseServer, DatabaseName from PromotionalOfficeDatabase where DatabaseIdentifier = @param1";
            Parameters.Add("@param1", SqlType.UniqueIdentifier).Value = databaseIdentifier;
        }

        public GetCompanyConnectionString(SqlConnection connection, int companyId)
        {
            Connection = connection;
            CommandText = "SELECT DatabaseServer, DatabaseName from PromotionalOfficeDatabase where PromotionalOfficeDatabaseId = @param1";
            // The int id goes out as BigInt, and both constructors use the name @param1, so
            // Execute can report whichever value was searched for.
            Parameters.Add("@param1", SqlType.BigInt).Value = companyId;
        }

        public string ConnectionString
        {
            get
            {
                var builder = new SqlConnectionStringBuilder
                {
                    DataSource = _dbServer,
                    IntegratedSecurity = true,
                    InitialCatalog = _catalogName,
                    Pooling = false
                };
                return builder.ToString();
            }
        }

        public void Execute()
        {
            using (var reader = ExecuteReader())
            {
                // Only the first row is used; when no row comes back the identifier is unknown and
                // the exception message quotes the searched value.
                if (!reader.Read())
                {
                    throw new DatabaseNotFoundException(
                        string.Format("Database {0} not found.", Parameters["@param1"].Value));
                }
                _dbServer = reader.GetString(0);
                _catalogName = reader.GetString(1);
            }
        }
    }
}
