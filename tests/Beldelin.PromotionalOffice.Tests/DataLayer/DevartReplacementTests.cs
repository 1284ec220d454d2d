/*
 * Checks that commands written in T-SQL through the Devart SqlServer API run on MariaDB. One test
 * sends a text batch with bracketed names, SCOPE_IDENTITY and a NOLOCK hint, reading a scalar and
 * an output parameter. It then calls a stored procedure that returns two result sets and an output
 * value. A second test checks that DATEDIFF by day counts day boundaries. Each test opens its own
 * connection.
 */
using System;
using System.Data;
using Devart.Data.SqlServer;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.DataLayer
{
    // The Devart replacement runs T-SQL text and stored procedures on the MariaDB that
    // database/setup.sh prepared (table and procedure of Data/DevartReplacement.sql).
    public class DevartReplacementTests
    {
        [Fact]
        public void TextAndStoredProcedureCommandsRunOnMariaDb()
        {
            // A unique name, so the procedure's prefix search finds only this row.
            string name = "Pen " + Guid.NewGuid();
            using (var connection = new SqlConnection("Data Source=SRV1;Initial Catalog=PromotionalOfficeCompany;Integrated Security=True"))
            {
                connection.Open();

                var insert = connection.CreateCommand();
                // ExecuteScalar returns the name selected by the last statement, while @NewId
                // carries the new key out.
                insert.CommandText = "INSERT INTO [DevartTestItem] ([Name]) VALUES (@Name)\r\nSET @NewId = SCOPE_IDENTITY()\r\n" +
                                     "SELECT [Name] FROM [dbo].[DevartTestItem] WITH (NOLOCK) WHERE [DevartTestItemId] = @NewId";
                insert.Parameters.Add("@Name", SqlType.VarChar, 100).Value = name;
                var newId = insert.Parameters.Add("@NewId", SqlType.BigInt);
                newId.Direction = ParameterDirection.Output;
                Assert.Equal(name, insert.ExecuteScalar());
                Assert.True((long)newId.Value > 0);

                var find = connection.CreateCommand();
                find.CommandText = "DevartTestItem_Find";
                find.CommandType = CommandType.StoredProcedure;
                find.Parameters.AddWithValue("@Prefix", name);
                // The name has no @ prefix, yet the output value is still bound: it is 1 for the
                // single row found.
                var found = find.Parameters.Add("Found", SqlType.Int);
                found.Direction = ParameterDirection.Output;
                // The first result set holds id and name; the second holds the count, read through
                // Convert.ToInt64 so any integer type passes.
                using (var reader = find.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(newId.Value, reader.GetInt64(0));
                    Assert.Equal(name, reader.GetString(1));
                    Assert.True(reader.NextResult());
                    Assert.True(reader.Read());
                    Assert.Equal(1L, Convert.ToInt64(reader.GetValue(0)));
                }
                Assert.Equal(1, found.Value);
            }
        }

        // DATEDIFF(DAY, a, b) counts the day boundaries from a to b, whatever the times of day.
        [Fact]
        public void DateDiffOfDaysRunsAsMariaDbsDateDiff()
        {
            using (var connection = new SqlConnection("Data Source=SRV1;Initial Catalog=PromotionalOfficeCompany;Integrated Security=True"))
            {
                connection.Open();
                var select = connection.CreateCommand();
                select.CommandText = "SELECT DATEDIFF(DAY,@a, @b), DATEDIFF(DAY, @b, @a)";
                // From 22:00 on the 5th to 01:00 on the 7th is 27 hours but crosses two midnights,
                // so the result is 2; the other direction gives -2.
                select.Parameters.AddWithValue("@a", new DateTime(2026, 1, 5, 22, 0, 0));
                select.Parameters.AddWithValue("@b", new DateTime(2026, 1, 7, 1, 0, 0));
                using (var reader = select.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(2L, Convert.ToInt64(reader.GetValue(0)));
                    Assert.Equal(-2L, Convert.ToInt64(reader.GetValue(1)));
                }
            }
        }
    }
}
