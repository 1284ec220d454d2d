/*
 * Saves a customer with a phone number, one contact person, and a main post address that names
 * that contact person. It then runs the export in two stages: first the list without addresses,
 * then LoadAddresses, which fills the address fields into the same list items.
 */
using System.Linq;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // The customer export lists each customer with its contact person and fills in the main
    // addresses with the contact person named on them.
    public class CustomerExportTests
    {
        [Fact]
        public void ExportListsTheCustomerAndFillsInItsAddresses()
        {
            ClientStart.SignIn();
            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Exported");
            customer.PhoneNumber = "0221 12345";
            var person = customer.ContactPersons[0];
            person.LastName = "Schulz";
            person.Gender = GenderType.Female;
            person.EMailAddress = "schulz@example.com";
            customer.MainPostAddress.City = "Munich";
            // The contact person's id already exists before the save, so the address can refer to
            // that person within the same save.
            customer.MainPostAddress.ContactPersonId = person.ContactPersonId;
            customer = customer.Save();

            var options = new CustomerExportFactory.CustomerExportOptions();
            // Default options are used, and the test's item is picked out of the whole export by
            // the new customer's id.
            var list = CustomerExportFactory.GetExportListWithoutAddresses(options);
            var item = list.Single(i => i.CustomerId == customer.CustomerId);
            Assert.Equal("0221 12345", item.CustomerPhone);
            Assert.Equal("Schulz", item.ContactPersonLastName);
            Assert.Equal("schulz@example.com", item.ContactPersonEmail);

            // LoadAddresses fills in the items already in the list, so the item fetched above now
            // carries the post address and the name, gender and mail of the contact person linked
            // to it.
            CustomerExportFactory.LoadAddresses(list, options);
            Assert.Equal("Munich", item.PostAddressCity);
            Assert.Equal("Schulz", item.PostAddressLastName);
            Assert.Equal(GenderType.Female, item.PostAddressGender);
            Assert.Equal("schulz@example.com", item.PostAddressMail);
        }
    }
}
