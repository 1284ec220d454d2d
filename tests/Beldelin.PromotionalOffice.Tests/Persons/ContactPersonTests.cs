/*
 * Checks that a customer's contact persons can be loaded and saved as a separate list by owner,
 * then read back through the customer, by id, as contact details and as an address's main contact.
 * A list of all contact persons has no owner, so a person added to it cannot be saved. Each test
 * signs in and makes its own uniquely named data.
 */
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // A customer's contact persons are read and saved as their own list, found by id and as
    // the main contact person of an address; contact details and addresses are read by owner and id.
    public class ContactPersonTests
    {
        [Fact]
        public void ContactPersonsOfACustomerAreSavedAsAListAndFoundByIdAndAddress()
        {
            ClientStart.SignIn();
            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Contacts");
            customer.ContactPersons[0].LastName = "Main";
            customer.MainDispatchAddress.City = "Cologne";
            customer = customer.Save();

            // The list is loaded by owner type and customer id, so a person added to it is saved
            // for that customer.
            var list = ContactPersonList.GetByOwner(PrimaryReferenceType.Customer, customer.CustomerId);
            var added = list.AddNew();
            added.LastName = "Second";
            added.EMailAddress = "second@example.com";
            list = list.Save();

            var persons = Customer.GetCustomer(customer.CustomerId).ContactPersons;
            // The customer reads back the person it was created with first, then the one saved
            // through the list.
            Assert.Equal(new[] { "Main", "Second" }, persons.Select(p => p.LastName).ToArray());
            long secondId = persons.Single(p => p.LastName == "Second").ContactPersonId;
            Assert.Equal("second@example.com", ContactPerson.GetContactPerson(secondId).EMailAddress);
            // The e-mail address set on the person is also stored as one of its contact details,
            // of type EMail.
            Assert.Equal("second@example.com", ContactDetailList.GetByOwner(secondId, PrimaryReferenceType.ContactPerson).GetContactDetail(ContactDetailType.EMail).Value);

            var dispatch = Customer.GetCustomer(customer.CustomerId).MainDispatchAddress;
            Assert.Equal("Cologne", RootAddress.GetById(dispatch.RootAddressId).City);
            // The person created with the customer is the main contact person of its dispatch
            // address.
            Assert.Equal("Main", ContactPerson.GetMainContactPersonByAddressId(dispatch.RootAddressId).LastName);
        }

        [Fact]
        public void ANewPersonInTheListOfAllContactPersonsIsNotSavedWithoutAnOwner()
        {
            ClientStart.SignIn();
            var all = ContactPersonList.GetAll();
            all.AddNew().LastName = CustomerTests.UniqueName("Ownerless");
            var refused = Assert.Throws<Csla.DataPortalException>(() => all.Save());
            // The refusal reaches the caller inside the data portal exception.
            Assert.IsType<System.InvalidOperationException>(refused.BusinessException);
        }
    }
}
