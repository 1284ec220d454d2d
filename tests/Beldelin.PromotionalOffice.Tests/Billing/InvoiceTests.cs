using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // Invoices from delivery notes, indents and customers.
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
            Assert.Equal("NothingToCalculate", e.Message);
        }

        // An indent without delivery notes or open expenses gives an invoice without positions,
        // which is dropped: nothing to bill.
        [Fact]
        public void InvoiceForIndentWithoutDeliveryNotesIsRefused()
        {
            var indent = PackingListTests.NewSavedIndent();
            Assert.Equal("NothingToCalculate", Assert.Throws<NotSupportedException>(() => InvoiceFactory.ConvertIndentToInvoice(indent.IndentId)).Message);
        }
    
        // An invoice with one expense position of 2 pieces at the given price, 19 % sales tax.
        internal static Invoice NewSavedInvoice(decimal price)
        {
            var customer = NewCustomer();
            var invoice = Invoice.NewInvoice();
            invoice.CustomerId = customer.CustomerId;
            invoice.CustomerName = customer.Name;
            invoice.CustomerCurrencyId = customer.CurrencyId;
            invoice.StorageLocationId = 1;
            invoice.NumberRangeId = Guid.NewGuid();
            invoice.Address.PostAddress.City = "Hamburg";
            var expense = InvoiceCostAssignItem.CreateNew(new Quantity(1m, "").Unit);
            expense.CostPosition.ArticleNumber = "Freight";
            expense.CostPosition.MyArticleNumber = "Freight";
            expense.CostPosition.SellingPriceBaseQuantity = new Quantity(1m, "");
            expense.CostPosition.BuyingPriceBaseQuantity = new Quantity(1m, "");
            expense.CostPosition.SellingPricePosition = price;
            expense.CostPosition.SaleTaxIsActiv = true;
            expense.CostPosition.SalePercent = 19m;
            expense.QuantityNowToCalculate = new Quantity(2m, "");
            invoice.PossibleInvoiceExpenses.Add(expense);
            invoice.InsertExpensesFromPossibleExpensesList();
            return invoice.Save();
        }

        // An invoice is saved with the next number and read back; cancelling it writes a negated
        // copy that points back to the original, and the original cannot be cancelled twice.
        [Fact]
        public void InvoiceIsSavedAndCancelledOnce()
        {
            ClientStart.SignIn();
            var invoice = NewSavedInvoice(50m);
            Assert.True(invoice.InvoiceNumber > 0);
            Assert.Equal(100m, invoice.SellingPrice);
            Assert.Equal(119m, invoice.SellingPriceWithTax);
            Assert.Equal(2m, invoice.InvoicePositions[0].Quantity.Amount);
            Assert.Equal("Hamburg", invoice.Address.PostAddress.City);

            var storno = Invoice.Storno(invoice.PrimaryId);
            Assert.True(storno.IsStorno);
            Assert.Equal(invoice.PrimaryId, storno.StornoInvoiceId);
            storno = storno.Save();
            Assert.Equal(-119m, storno.SellingPriceWithTax);
            Assert.NotEqual(invoice.PrimaryId, storno.PrimaryId);
            Assert.Equal(storno.PrimaryId, Invoice.GetByPrimaryId(invoice.PrimaryId).StornoInvoiceId);

            Assert.Equal("AlreadyCanceled", Assert.Throws<NotCancelableException>(() => Invoice.Storno(invoice.PrimaryId)).Message);
            Assert.Equal("StornoInvoiceNotCancelable", Assert.Throws<NotCancelableException>(() => Invoice.Storno(storno.PrimaryId)).Message);
        }
    }
}
