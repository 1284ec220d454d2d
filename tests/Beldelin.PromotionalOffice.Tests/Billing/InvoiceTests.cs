using System;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // F4: invoices from delivery notes, indents and customers.
    public class InvoiceTests
    {
        internal static Customer NewCustomer()
        {
            var customer = Customer.NewCustomer();
            customer.Name = "Billing customer " + Guid.NewGuid().ToString("N").Substring(0, 10);
            customer.MainPostAddress.City = "Hamburg";
            customer.ContactPersons[0].LastName = "Becker";
            return customer.Save();
        }

        // A customer without delivery notes has nothing to bill: the command refuses rather than
        // returning an empty list.
        [Fact]
        public void InvoiceForCustomerWithoutDeliveryNotesIsRefused()
        {
            ClientStart.SignIn();
            var customer = NewCustomer();
            var e = Assert.Throws<NotSupportedException>(() => InvoiceFactory.CreateInvoiceForCustomer(customer.CustomerId));
            System.IO.File.WriteAllText("/tmp/billing/err.txt", e.ToString()); Assert.Equal("NothingToCalculate", e.Message);
        }
    }
}
