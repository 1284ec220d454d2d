/*
 * Saves customers and suppliers with unique names through their business objects, then reads them
 * back through several search paths and checks exact hit counts. Each test signs in first. The
 * random suffixes let Assert.Single hold even when other rows are in the database. The paths used
 * are the customer search argument with its advanced options and state filter, the key-value
 * searchers for customers and suppliers, the address search, the contact person overview and the
 * lookup of one customer by id.
 */
using System;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.Views;
using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;
using Beldelin.PromotionalOffice.Library.SearchModels.AddressSearch;
using Beldelin.PromotionalOffice.Library.SearchModels.Customer;
using Beldelin.PromotionalOffice.Library.SearchModels.Supplier;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    // The customer search over CustomerListView (text, contact person, state filter, one
    // customer by id), the searchers, the supplier, address and contact person searches.
    public class SearchTests
    {
        /// <summary>
        /// Builds a value that other rows are unlikely to share. The "N" form of a Guid is 32 hex
        /// digits without hyphens and the first 10 are appended, so Unique("Contact") gives
        /// "Contact" followed by 10 hex digits.
        /// </summary>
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
            // Save returns the stored object, and the local reference is replaced so that
            // CustomerId holds the id the database gave it.
            customer = customer.Save();

            // The name is unique, so exactly one row is expected. That row must also carry the
            // city, the first contact's last name and the phone number that were just saved.
            var found = Assert.Single(CustomerSearchResultList.Search(CustomerSearchArgument.CreateNonRestrictedDefaultAll(name)));
            Assert.Equal(customer.CustomerId, found.CustomerId);
            Assert.Equal("Bremen", found.City);
            Assert.Equal(contact, found.ContactPersonLastName);
            Assert.Equal("+49 40 998877", found.PhoneNumber);

            // Starts from an empty search text, so only the contact name option can select the
            // customer.
            var byContact = CustomerSearchArgument.CreateNonRestrictedDefaultAll(string.Empty);
            // The customer is expected to be found although the first word, "nobody", matches no
            // contact.
            byContact.AdvancedSearchOption.ContactPersonName = "nobody " + contact;
            Assert.Equal(customer.CustomerId, Assert.Single(CustomerSearchResultList.Search(byContact)).CustomerId);

            var onlyNotActive = CustomerSearchArgument.CreateNonRestricted(name);
            // The second filter entry is used as the not-active filter. The expected count follows
            // the saved IsActive flag, so the assertion holds whatever default a new customer
            // gets.
            onlyNotActive.SelectedFilter = onlyNotActive.FilterList[1];
            Assert.Equal(customer.IsActive ? 0 : 1, CustomerSearchResultList.Search(onlyNotActive).Count);

            // The contact is listed under customer contact persons with the customer's name as
            // owner. It is not listed under supplier contact persons.
            var person = Assert.Single(ContactPersonOverviewList.Search(new ContactPersonSearchDashboardArgument(contact, ContactPersonSearchDashboardFilter.OnlyCustomerContactPersons)));
            Assert.Equal(name, person.OwnerName);
            Assert.Empty(ContactPersonOverviewList.Search(new ContactPersonSearchDashboardArgument(contact, ContactPersonSearchDashboardFilter.OnlySupplierContactPersons)));

            Assert.Equal(name, CustomerSearchResultItem.GetItemById(customer.CustomerId).Name);
            // An id with no customer gives null instead of an exception.
            Assert.Null(CustomerSearchResultItem.GetItemById(-1));
        }

        [Fact]
        public void SearchersCombineTheirParametersAndSupplierSearchFindsByText()
        {
            ClientStart.SignIn();
            // Unique("P") has 11 characters and is cut to 9, which leaves "P" and 8 hex digits.
            string name = Unique("Searcher "), postCode = Unique("P").Substring(0, 9);
            var customer = Customer.NewCustomer();
            customer.Name = name;
            customer.MainPostAddress.PostCode = postCode;
            customer = customer.Save();
            // Both parameters have to match. The same name with a post code prefixed by "no" finds
            // nothing.
            var both = new CustomerSearcherParameterList { new CustomerSearcherParameterItem(CustomerSearcherKeyEnum.CompanyName, name), new CustomerSearcherParameterItem(CustomerSearcherKeyEnum.AnyPostCode, postCode) };
            Assert.Equal(customer.CustomerId, Assert.Single(CustomerSearcher.DoSearch(both)).CustomerId);
            var none = new CustomerSearcherParameterList { new CustomerSearcherParameterItem(CustomerSearcherKeyEnum.CompanyName, name), new CustomerSearcherParameterItem(CustomerSearcherKeyEnum.AnyPostCode, "no" + postCode) };
            Assert.Empty(CustomerSearcher.DoSearch(none));
            // The search finds the one address that carries the post code, the main post address.
            // A CountryId of -1 excludes it.
            Assert.Equal(AddressType.PostAddress, Assert.Single(AddressSearchResultList.Search(new AddressSearchArgument { SearchString = postCode })).AddressType);
            Assert.Empty(AddressSearchResultList.Search(new AddressSearchArgument { SearchString = postCode, CountryId = -1 }));
            var byAddress = CustomerSearchArgument.CreateNonRestrictedDefaultAll(string.Empty);
            byAddress.AdvancedSearchOption.AddressSearchString = postCode;
            Assert.Equal(customer.CustomerId, Assert.Single(CustomerSearchResultList.Search(byAddress)).CustomerId);

            var supplier = Supplier.NewSupplier();
            supplier.Name = Unique("Searched supplier ");
            supplier.ArticleInfo = Unique("pens ");
            supplier = supplier.Save();
            // The supplier's search text matches its article info.
            Assert.Equal(supplier.SupplierId, Assert.Single(SupplierSearchResultList.Search(SupplierSearchArgument.CreateNonRestrictedDefaultAll(supplier.ArticleInfo))).SupplierId);
            var byName = new SupplierSearcherParameterList { new SupplierSearcherParameterItem(SupplierSearcherKeyEnum.CompanyName, supplier.Name) };
            Assert.Equal(supplier.Name, Assert.Single(SupplierSearcher.DoSearch(byName)).Name);
        }

        [Fact]
        public void CustomerAndSupplierAreFoundByTheirEmailAddress()
        {
            ClientStart.SignIn();
            string mail = Unique("m") + "@example.com";
            var customer = Customer.NewCustomer();
            customer.Name = Unique("Mail ");
            customer.EMailAddress = mail;
            customer.ContactPersons[0].LastName = "Mailer";
            customer = customer.Save();
            var supplier = Supplier.NewSupplier();
            supplier.Name = Unique("Mail supplier ");
            supplier.EMailAddress = "s" + mail;
            supplier = supplier.Save();

            // The customer searcher finds the customer by its mail address. The supplier searcher
            // finds the supplier by its own address, which differs by the leading "s".
            Assert.Equal(customer.CustomerId, Assert.Single(CustomerSearcher.DoSearch(new CustomerSearcherParameterList { new CustomerSearcherParameterItem(CustomerSearcherKeyEnum.AnyEmail, mail) })).CustomerId);
            Assert.Equal(supplier.SupplierId, Assert.Single(SupplierSearcher.DoSearch(new SupplierSearcherParameterList { new SupplierSearcherParameterItem(SupplierSearcherKeyEnum.AnyEmail, "s" + mail) })).SupplierId);
        }

        // Empty words of the contact name are skipped: a doubled or outer space is no match-all
        // pattern, and a name of spaces only is no contact filter.
        [Fact]
        public void ContactPersonSearchSkipsEmptyWords()
        {
            ClientStart.SignIn();
            string name = Unique("Spaced "), contact = Unique("Contact");
            var customer = Customer.NewCustomer();
            customer.Name = name;
            customer.ContactPersons[0].LastName = contact;
            customer = customer.Save();
            var other = Customer.NewCustomer();
            other.Name = Unique("Other ");
            other.ContactPersons[0].LastName = Unique("Contact");
            // This second customer is there so that a match-all pattern would return two rows and
            // make Assert.Single fail.
            other.Save();

            var byContact = CustomerSearchArgument.CreateNonRestrictedDefaultAll(string.Empty);
            // The leading, doubled and trailing spaces produce empty words. If those words acted
            // as patterns, the other customer would match as well.
            byContact.AdvancedSearchOption.ContactPersonName = " nobody  " + contact + " ";
            Assert.Equal(customer.CustomerId, Assert.Single(CustomerSearchResultList.Search(byContact)).CustomerId);

            var blank = CustomerSearchArgument.CreateNonRestrictedDefaultAll(name);
            // A name made only of spaces adds no contact filter, so the name text alone finds the
            // customer.
            blank.AdvancedSearchOption.ContactPersonName = "  ";
            Assert.Equal(customer.CustomerId, Assert.Single(CustomerSearchResultList.Search(blank)).CustomerId);
        }
    }
}
