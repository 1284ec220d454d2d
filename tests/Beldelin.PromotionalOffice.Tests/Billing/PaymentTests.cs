using System;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // Payments booked by document number and cancelled again.
    public class PaymentTests
    {
        // Each item of a payment collection is booked on its own; a refused item carries its
        // reason and the rest go on. The payment is cancelled again; on a cancelled invoice it cannot be.
        [Fact]
        public void PaymentCollectionBooksItemsAndReportsRefusals()
        {
            ClientStart.SignIn();
            var open = InvoiceTests.NewSavedInvoice(50m);
            var cancelled = InvoiceTests.NewSavedInvoice(50m);
            Invoice.Storno(cancelled.PrimaryId).Save();

            var booked = new PaymentBookingCollection
            {
                new PaymentBookingItem(open.InvoiceNumber, 100m, false, DateTime.Today),
                new PaymentBookingItem(open.InvoiceNumber, 10m, false, DateTime.Today),
                new PaymentBookingItem(open.InvoiceNumber, 9.01m, false, DateTime.Today),
                new PaymentBookingItem(open.InvoiceNumber, 9m, true, DateTime.Today),
                new PaymentBookingItem(open.InvoiceNumber, 0m, false, DateTime.Today),
                new PaymentBookingItem(cancelled.InvoiceNumber, 0m, false, DateTime.Today),
                new PaymentBookingItem(long.MaxValue, 1m, false, DateTime.Today),
            }.Execute();
            Assert.Equal(new[] { "", "", "PaymentHigherThanOpenAmount", "", "AlreadyClosed", "AlreadyCanceled", "InvoiceNotFound" },
                booked.Select(item => item.ErrorMessage));
            var paid = Invoice.GetByPrimaryId(open.PrimaryId);
            Assert.Equal(119m, paid.BereitsBezahlt);
            Assert.True(paid.IsClosed);

            InvoiceFactory.CancelPayment(PrimaryReferenceType.Invoice, open.PrimaryId);
            var reopened = Invoice.GetByPrimaryId(open.PrimaryId);
            Assert.Equal(0m, reopened.BereitsBezahlt);
            Assert.False(reopened.IsClosed);
            Assert.Equal("InvoiceNotChanged", Assert.Throws<InvalidOperationException>(
                () => InvoiceFactory.CancelPayment(PrimaryReferenceType.Invoice, cancelled.PrimaryId)).Message);
        }
    
        // The booking dialog proposes the open amount of the invoice found by the search and books
        // it; a document type without a payment command is refused before anything is booked.
        [Fact]
        public void BookPaymentBooksTheProposedOpenAmount()
        {
            ClientStart.SignIn();
            var invoice = InvoiceTests.NewSavedInvoice(50m);
            var found = InvoiceSearchResultList.Search(InvoiceSearchArgument.CreateCustomerRestricted(invoice.CustomerId, invoice.CustomerName))
                .Single(item => item.PrimaryId == invoice.PrimaryId && item.PrimaryReferenceType == PrimaryReferenceType.Invoice);
            var dialog = BookPaymentOnInvoiceDialogObject.CreateDialogObject(found);
            Assert.Equal(119m, dialog.AmountToBook);

            dialog.CloseInvoiceAfterBooking = true;
            InvoiceFactory.BookPayment(dialog);
            var paid = Invoice.GetByPrimaryId(invoice.PrimaryId);
            Assert.Equal(119m, paid.BereitsBezahlt);
            Assert.True(paid.IsClosed);

            dialog.InvoiceType = PrimaryReferenceType.Customer;
            Assert.Throws<System.IO.InvalidDataException>(() => InvoiceFactory.BookPayment(dialog));
        }
    }
}
