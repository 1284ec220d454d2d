using System;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Customer;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    // G2: the customer search over CustomerListView (text, contact person, state filter, one
    // customer by id).
    public class SearchTests
    {
        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        [Fact]
        public void CustomerIsFoundByItsTextsAndContactPersonAndById()
        {
            ClientStart.SignIn();
            string name = Unique("Searched "), contact = Unique("Contact");
            var customer = Customer.NewCustomer();
            customer.Name = name;
            customer.PhoneNumber = "+49 40 998877";
            customer.MainPostAddress.City = "Bremen";
            customer.ContactPersons[0].LastName = contact;
            customer = customer.Save();

            var found = Assert.Single(CustomerSearchResultList.Search(CustomerSearchArgument.CreateNonRestrictedDefaultAll(name)));
            Assert.Equal(customer.CustomerId, found.CustomerId);
            Assert.Equal("Bremen", found.City);
            Assert.Equal(contact, found.ContactPersonLastName);
            Assert.Equal("+49 40 998877", found.PhoneNumber);

            var byContact = CustomerSearchArgument.CreateNonRestrictedDefaultAll(string.Empty);
            byContact.AdvancedSearchOption.ContactPersonName = "nobody " + contact;
            Assert.Equal(customer.CustomerId, Assert.Single(CustomerSearchResultList.Search(byContact)).CustomerId);

            var onlyNotActive = CustomerSearchArgument.CreateNonRestricted(name);
            onlyNotActive.SelectedFilter = onlyNotActive.FilterList[1];
            Assert.Equal(customer.IsActive ? 0 : 1, CustomerSearchResultList.Search(onlyNotActive).Count);

            Assert.Equal(name, CustomerSearchResultItem.GetItemById(customer.CustomerId).Name);
            Assert.Null(CustomerSearchResultItem.GetItemById(-1));
        }
    }
}
