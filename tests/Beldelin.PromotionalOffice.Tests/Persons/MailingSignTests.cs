/*
 * Round-trips a mailing sign through its list and a new customer's contact person. The sign is
 * added to the contact-person list and saved, then read back by its unique short code, attached to
 * the first contact person, and the customer is reloaded to check that the sign survived the save.
 */
using System.ComponentModel;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // Mailing signs are kept as a list and assigned to a customer's contact person.
    public class MailingSignTests
    {
        [Fact]
        public void MailingSignIsSavedAndAssignedToAContactPerson()
        {
            ClientStart.SignIn();
            // Eight characters of a unique name serve as the short code, so the Single lookup
            // after saving finds just this sign.
            string show = CustomerTests.UniqueName("M").Substring(2, 8);
            var signs = MailingSignList.GetList(PrimaryReferenceType.ContactPerson);
            var sign = (MailingSign)((IBindingList)signs).AddNew();
            sign.Show = show;
            sign.Description = "christmas card";
            signs = signs.Save();
            sign = MailingSignList.GetList(PrimaryReferenceType.ContactPerson).Single(s => s.Show == show);

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Mailed");
            customer.ContactPersons[0].MailingSigns.Add(sign);
            customer = customer.Save();

            var loaded = Assert.Single(Customer.GetCustomer(customer.CustomerId).ContactPersons);
            Assert.Equal("christmas card", Assert.Single(loaded.MailingSigns).Description);
        }
    }
}
