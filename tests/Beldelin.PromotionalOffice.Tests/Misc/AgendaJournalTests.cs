using System;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.AgendaManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    // G6: the journal (JournalHelper.AddEntry, internal and called by nothing in the parts, so run
    // here through reflection) and the agenda entries (AgendaFillData.GetList).
    public class AgendaJournalTests
    {
        [Fact]
        public void JournalEntryIsWrittenToTheCompanysDatabase()
        {
            ClientStart.SignIn();
            string entry = "entry " + Guid.NewGuid().ToString("N");
            typeof(AgendaFillData).Assembly.GetType("Beldelin.PromotionalOffice.Library.Models.Commands.JournalHelper")
                .GetMethod("AddEntry").Invoke(null, new object[] { "tests", entry, ClientStart.DatabaseIdentifier });

            using (var manager = Database.GetConnectionManager())
            using (var command = manager.CreateCommand())
            {
                command.CommandText = "SELECT Reporter FROM Journal WHERE Entry = @entry";
                command.Parameters.AddWithValue("entry", entry);
                Assert.Equal("tests", command.ExecuteScalar());
            }
        }
    }
}
