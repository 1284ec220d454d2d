// Replacement for Devart's SQL Server provider written for this project: the error MariaDB reports,
// carried with the number and message the callers read.
using System;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Devart.Data.SqlServer
{
    public class SqlException : DbException
    {
        public SqlException(string message, int number, Exception innerException)
            : base(message, innerException)
        {
            Number = number;
        }

        public int Number { get; }

        // Foreign-key conflicts get SQL Server's number 547 and name the table as SQL Server does
        // ("dbo.Table"); every other error keeps MariaDB's number (50000 for RAISERROR, see TSqlRewriter).
        internal static SqlException From(MySqlException exception)
        {
            int number = exception.Number;
            if (number == 1216 || number == 1217 || number == 1451 || number == 1452)
                return new SqlException(Regex.Replace(exception.Message, @"[`""][^`""]+[`""]\.[`""]([^`""]+)[`""]", "dbo.$1"), 547, exception);
            return new SqlException(exception.Message, number, exception);
        }
    }
}
