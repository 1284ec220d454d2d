/*
 * Checks that discounts, catalogs and collective invoices are saved through their lists and then
 * assigned to a new customer, which reads them back. A second test shows that a discount changed
 * in the database after its list was loaded cannot be saved over that change. The AddNew helper
 * makes typed new items through a list's IBindingList.AddNew.
 */
using System.ComponentModel;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Security;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // Discounts, catalogs and collective invoices are kept as lists and assigned to a customer,
    // who reads them back with its details.
    public class CustomerAssignmentTests
    {
        private static T AddNew<T>(IBindingList list)
        {
            // The cast fails at run time if the list makes items of another type.
            return (T)list.AddNew();
        }

        [Fact]
        public void DiscountCatalogAndCollectiveInvoiceAreSavedAndAssignedToACustomer()
        {
            ClientStart.SignIn();
            var discounts = DiscountList.GetList(PrimaryReferenceType.Customer);
            var discount = AddNew<Discount>(discounts);
            // Only eight characters, starting at the third, of the unique name are used as the
            // short display value.
            discount.Show = CustomerTests.UniqueName("D").Substring(2, 8);
            discount.Description = "loyalty";
            discount.Value = 5;
            discounts = discounts.Save();
            // The saved list holds new objects, so the discount is found again by its display
            // value to get the saved copy with its id.
            discount = discounts.Single(d => d.Show == discount.Show);

            var catalogs = CatalogList.GetList(PrimaryReferenceType.Customer);
            var catalog = AddNew<Catalog>(catalogs);
            catalog.Show = CustomerTests.UniqueName("Catalog");
            catalogs = catalogs.Save();
            // Only the catalog's id is kept, because the customer links to a catalog through a new
            // CustomerCatalog item.
            long catalogId = catalogs.Single(c => c.Show == catalog.Show).Id;

            var invoices = CollectiveInvoiceList.GetList();
            var invoice = AddNew<CollectiveInvoice>(invoices);
            invoice.Show = CustomerTests.UniqueName("C").Substring(2, 8);
            invoice.Description = "monthly";
            invoices = invoices.Save();
            // The collective invoice is likewise assigned by its id.
            int invoiceId = invoices.Single(i => i.Show == invoice.Show).CollectiveInvoiceId;

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Assigned");
            // The saved discount object itself is added to the customer's discounts.
            customer.Discounts.Add(discount);
            var customerCatalog = AddNew<CustomerCatalog>(customer.CustomerCatalogs);
            customerCatalog.CatalogId = catalogId;
            customerCatalog.Notice = "page 12";
            customer.CollectiveInvoiceId = invoiceId;
            customer = customer.Save();

            var loaded = Customer.GetCustomer(customer.CustomerId);
            Assert.Equal("loyalty", Assert.Single(loaded.Discounts).Description);
            Assert.Equal("page 12", Assert.Single(loaded.CustomerCatalogs).Notice);
            // The catalog's name is read from a copy of the customer's catalog link.
            Assert.Equal(catalog.Show, loaded.CustomerCatalogs[0].CreateCopy().CatalogName);
            Assert.Equal(invoiceId, loaded.CollectiveInvoiceId);
        }

        // A discount changed by another user since the list was loaded is refused; the other
        // user's edit stays.
        [Fact]
        public void DiscountChangedElsewhereSinceItWasLoadedIsRefused()
        {
            ClientStart.SignIn();
            var discounts = DiscountList.GetList(PrimaryReferenceType.Customer);
            var discount = AddNew<Discount>(discounts);
            discount.Show = CustomerTests.UniqueName("D").Substring(2, 8);
            discount.Description = "first";
            discount.Value = 5;
            discounts = discounts.Save();
            discount = discounts.Single(d => d.Show == discount.Show);
            // The change is made directly in SQL, outside the loaded list, so the discount in the
            // list is now outdated.
            SecurityData.Execute("UPDATE Discount SET Description = 'theirs' WHERE DiscountId = @Id", "Id", discount.DiscountId);

            discount.Description = "mine";
            Assert.IsType<System.Data.DBConcurrencyException>(Assert.Throws<Csla.DataPortalException>(() => discounts.Save()).BusinessException);
            // A fresh load shows the SQL change kept and "mine" not stored.
            Assert.Equal("theirs", DiscountList.GetList(PrimaryReferenceType.Customer).Single(d => d.DiscountId == discount.DiscountId).Description);
        }
    }
}
