using System;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;
using Xunit.Abstractions;

namespace Beldelin.PromotionalOffice.Tests.IndentLists
{
    public class ZzScratch410
    {
        private readonly ITestOutputHelper output;
        public ZzScratch410(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Scratch()
        {
            ClientStart.SignIn();
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.Connection.CreateCommand())
            {
                cmd.CommandText = System.IO.File.ReadAllText("/tmp/il410/rw/q.sql");
                cmd.Parameters.Add("StartRow", Devart.Data.SqlServer.SqlType.BigInt).Value = 1L;
                cmd.Parameters.Add("Rows", Devart.Data.SqlServer.SqlType.BigInt).Value = 100L; cmd.Parameters.Add("PositionValue", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = "%P804f0590c282%";
                using (var dr = cmd.ExecuteSafeReader())
                {
                    int set = 0;
                    do
                    {
                        int rows = 0;
                        while (dr.Read()) { rows++; output.WriteLine(dr.GetValue(0).ToString()); }
                        output.WriteLine("set " + set++ + " fields " + dr.FieldCount + " rows " + rows);
                    } while (dr.NextResult());
                }
            }
        }
    }
}
