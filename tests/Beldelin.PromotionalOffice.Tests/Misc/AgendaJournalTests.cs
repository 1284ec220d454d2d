/*
 * Both tests sign in first. The journal test writes an entry through the library and reads it back
 * with a raw command on a DataLayer connection; the agenda test saves a customer whose contact
 * person has a birthday and asks AgendaFillData for the months around it.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.AgendaManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    // The journal (JournalHelper.AddEntry, internal and called by nothing in the parts, so run
    // here through reflection) and the agenda entries (AgendaFillData.GetList).
    public class AgendaJournalTests
    {
        [Fact]
        public void JournalEntryIsWrittenToTheCompanysDatabase()
        {
            ClientStart.SignIn();
            // The entry text is unique, so the lookup below finds only this row.
            string entry = "entry " + Guid.NewGuid().ToString("N");
            // GetMethod by name alone finds only a public method, and the null target makes it a
            // static call; the arguments are the reporter, the entry text and the signed-in
            // company's database identifier.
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

        [Fact]
        public void AgendaShowsTheBirthdaysOfCustomersContactPersonsInTheMonthsAsked()
        {
            ClientStart.SignIn();
            string lastName = "Born" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var customer = Customer.NewCustomer();
            customer.Name = "Agenda " + lastName;
            customer.ContactPersons[0].LastName = lastName;
            customer.ContactPersons[0].BirthdayInternal = new PODate(new DateTime(1980, 3, 14));
            customer = customer.Save();

            // The range covers March and April 2026; the birthday lies in March 1980, and the
            // differing year does not keep it out.
            var parameter = new AgendaFillParameter { ShowBirthdays = true, AgendaStartTime = new DateTime(2026, 3, 1), AgendaEndTime = new DateTime(2026, 4, 30) };
            var entry = Assert.Single(AgendaFillData.GetList(parameter), e => e.Subject.Contains(lastName));
            Assert.Equal(4L, entry.StatusId);
            Assert.Equal("ContactPerson." + customer.CustomerId, entry.Description);
            // The entry's start keeps the birth year 1980, not the year of the range.
            Assert.Equal(new DateTime(1980, 3, 14), entry.Start.Date);

            // Only the months count: a range without March leaves the birthday out, and nothing is
            // asked for without a show flag.
            parameter.AgendaStartTime = new DateTime(2026, 4, 1);
            Assert.DoesNotContain(AgendaFillData.GetList(parameter), e => e.Subject.Contains(lastName));
            Assert.Empty(AgendaFillData.GetList(new AgendaFillParameter()));
        }
    }
}
