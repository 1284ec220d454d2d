/*
 * Exercises the customer model through the signed-in client. It covers saving a new customer and
 * reading it back, debitor number lookup and uniqueness, copying, creating a customer from a
 * supplier, deleting, the active check by indent, and the price list's naming of variants. The bus
 * consumer collects the ids carried by created and updated events, so a test can assert that a
 * save published them. UniqueName and the supplier, article and indent helpers give each test its
 * own rows. Tests that create articles switch the current culture to de-DE around the creation and
 * set it back afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Start;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // Customers are created, saved (with their main addresses, contact details and main contact
    // person), read back by id and debitor number, copied and deleted; saving publishes the
    // customer events on the client's bus.
    public class CustomerTests
    {
        /// <summary>
        /// Records the customer id of each created or updated event it consumes, and the test reads
        /// the lists after each save.
        /// </summary>
        private class CustomerEventConsumer : ConsumerOf<CustomerCreatedEvent>, ConsumerOf<CustomerUpdatedEvent>
        {
            public readonly List<long> Created = new List<long>();
            public readonly List<long> Updated = new List<long>();
            public void Consume(CustomerCreatedEvent message) { Created.Add(message.CustomerId); }
            public void Consume(CustomerUpdatedEvent message) { Updated.Add(message.CustomerId); }
        }

        /// <summary>
        /// The name is the prefix, a space and the first ten hex digits of a new GUID, so "Call"
        /// becomes "Call " followed by ten random digits, and names stay distinct across runs.
        /// </summary>
        internal static string UniqueName(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        [Fact]
        public void CustomerIsSavedReadAgainAndPublishesItsEvents()
        {
            ClientStart.SignIn();
            var consumer = new CustomerEventConsumer();
            // The consumer is subscribed before the save so that the created event is captured.
            // Assert.Contains allows for events from other customers in the same lists.
            ClientStart.Bus.AddInstanceSubscription(consumer);

            var customer = Customer.NewCustomer();
            string name = UniqueName("Customer");
            customer.Name = name;
            customer.PhoneNumber = "+49 30 1234567";
            customer.MainPostAddress.City = "Berlin";
            customer.ContactPersons[0].LastName = "Miller";
            // Save returns the saved object, and the new id is read from that object, not from the
            // one built above.
            customer = customer.Save();
            Assert.True(customer.CustomerId > 0);
            Assert.Contains(customer.CustomerId, consumer.Created);

            var loaded = Customer.GetCustomer(customer.CustomerId);
            Assert.Equal(name, loaded.Name);
            Assert.Equal("+49 30 1234567", loaded.PhoneNumber);
            Assert.Equal("Berlin", loaded.MainPostAddress.City);
            // A new customer starts with one contact person at index 0, and exactly that one is
            // stored.
            Assert.Equal("Miller", Assert.Single(loaded.ContactPersons).LastName);

            loaded.Notice = "updated";
            loaded = loaded.Save();
            Assert.Contains(customer.CustomerId, consumer.Updated);
            // The customer is read back by CustomerIdentifier as well as by numeric id.
            Assert.Equal("updated", Customer.GetCustomer(loaded.CustomerIdentifier).Notice);

            // Without invoices the credit limit check leaves nothing used.
            Customer.CalculateCreditLimit(customer.CustomerId);
            // CreditUsed is read from a fresh load after the calculation, not from an object held
            // before it.
            Assert.Equal(0m, Customer.GetCustomer(customer.CustomerId).CreditUsed);
        }

        [Fact]
        public void DebitorNumberIsFoundAndAnotherCustomersNumberIsRefused()
        {
            ClientStart.SignIn();
            long number = SupplierTests.UniqueNumber();
            var customer = Customer.NewCustomer();
            customer.Name = UniqueName("Debitor");
            customer.DebitorNumber = number;
            customer = customer.Save();

            Assert.Equal(customer.CustomerId, Customer.GetCustomerByDebitorNumber(number).CustomerId);
            // An unused debitor number yields null rather than an exception.
            Assert.Null(Customer.GetCustomerByDebitorNumber(SupplierTests.UniqueNumber()));

            var second = Customer.NewCustomer();
            second.Name = UniqueName("Debitor");
            second.DebitorNumber = number;
            // The duplicate number is refused at save. The data portal wraps the business
            // exception, so the test unwraps it from BusinessException.
            var error = Assert.Throws<Csla.DataPortalException>(() => second.Save());
            Assert.IsType<DebitorNumberAlreadyExistsException>(error.BusinessException);
        }

        [Fact]
        public void CopyAndCustomerFromSupplierKeepTheDataAndDeleteRemovesTheCustomer()
        {
            ClientStart.SignIn();
            var source = Customer.NewCustomer();
            source.Name = UniqueName("Source");
            source.EMailAddress = "info@source.example";
            source.MainInvoiceAddress.Line1 = "Main Street 1";
            source.ContactPersons[0].LastName = "Smith";
            source = source.Save();

            // Copy returns an unsaved customer, and saving it gives it a new id.
            var copy = Customer.Copy(source.CustomerId).Save();
            Assert.NotEqual(source.CustomerId, copy.CustomerId);
            copy = Customer.GetCustomer(copy.CustomerId);
            Assert.Equal(source.Name, copy.Name);
            Assert.Equal("info@source.example", copy.EMailAddress);
            Assert.Equal("www.source.example", copy.HomePage);
            Assert.Equal("Main Street 1", copy.MainInvoiceAddress.Line1);
            Assert.Equal("Smith", Assert.Single(copy.ContactPersons).LastName);

            // The customer created from the supplier is expected to take over the supplier's name
            // and its main invoice city.
            var supplier = SupplierTests.CreateSupplier(UniqueName("Supplier"), 0);
            var fromSupplier = Customer.CreateFromSupplier(supplier.SupplierId).Save();
            Assert.Equal(supplier.Name, fromSupplier.Name);
            Assert.Equal("Hamburg", Customer.GetCustomer(fromSupplier.CustomerId).MainInvoiceAddress.City);

            Customer.DeleteCustomer(copy.CustomerId);
            // Loading a deleted customer by its identifier yields null.
            Assert.Null(Customer.GetCustomer(copy.CustomerIdentifier));
        }

        [Fact]
        public void CustomerOfAnIndentIsReportedActiveUntilDeactivated()
        {
            ClientStart.SignIn();
            // A new article takes its language from the culture, as IndentTests sets it.
            var culture = CultureInfo.CurrentCulture;
            // The culture is switched only for the creation of the indent and its article, and it
            // is restored right after.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            var indent = IndentTests.NewIndentWithPosition().Save();
            CultureInfo.CurrentCulture = culture;
            // The indent's customer counts as active until IsActive is cleared and saved.
            Assert.True(Customer.IsCustomerActivByIndentId(indent.IndentId));
            var customer = Customer.GetCustomer(indent.CustomerId);
            customer.IsActive = false;
            customer.Save();
            Assert.False(Customer.IsCustomerActivByIndentId(indent.IndentId));
        }

        // The price list names a variant by the article number with the variant's selling suffix
        // appended ([MyArticleNumber] + [additionalVk], two character columns).
        [Fact]
        public void PriceListNamesTheVariantByArticleNumberAndSellingSuffix()
        {
            ClientStart.SignIn();
            var customer = Customer.NewCustomer();
            customer.Name = UniqueName("Price list");
            customer = customer.Save();
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            var article = Article.NewArticle();
            article.SetNewMainSupplier(ArticleTests.NewSupplierId());
            article.ArticleNumber = ArticleTests.UniqueNumber("PL-");
            article.IsActive = true;
            // This suffix is appended by the price list to the article's own number for this
            // variant.
            article.ArticleColorSizes[0].AdditionalVk = "-XL";
            // Two selling tiers are added: ten units at 2.50 and one unit at 3.00. The price list
            // is expected to report the 2.50 tier.
            var tier = (Relay)((IBindingList)article.ArticleColorSizes[0].SellingRelays).AddNew();
            tier.AmountOfUnits = 10;
            tier.Price = 2.50m;
            var single = (Relay)((IBindingList)article.ArticleColorSizes[0].SellingRelays).AddNew();
            single.AmountOfUnits = 1;
            single.Price = 3.00m;
            article = article.Save();
            CultureInfo.CurrentCulture = culture;

            // The price list is indexed by the variant's link id, which exists only after the
            // article is saved.
            var item = Customer.GetCustomerPriceList(customer.CustomerId)[article.ArticleColorSizes[0].LinkArticleColorSizeId];
            Assert.Equal(article.MyArticleNumber + "-XL", item.ArticleCombinationNumber);
            Assert.Equal(2.50m, item.RelayPrice);
        }
    }
}
