using System;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // F6: payments booked by document number and cancelled again.
    public class PaymentTests
    {
        // Each item of a payment collection is booked on its own; a refused item carries its
        // reason and the rest go on. A payment on a cancelled invoice cannot be cancelled.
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

            Assert.Equal("InvoiceNotChanged", Assert.Throws<InvalidOperationException>(
                () => InvoiceFactory.CancelPayment(PrimaryReferenceType.Invoice, cancelled.PrimaryId)).Message);
        }
    }
}
