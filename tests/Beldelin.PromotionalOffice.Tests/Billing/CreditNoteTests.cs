using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.GutschriftManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // F7: credit notes on an invoice.
    public class CreditNoteTests
    {
        // A credit note on an invoice proposes the invoice's open amount; while it stands the
        // invoice cannot be cancelled, and the credit note itself is cancelled only once.
        [Fact]
        public void CreditNoteOnInvoiceBlocksItsCancelAndIsCancelledOnce()
        {
            ClientStart.SignIn();
            var invoice = InvoiceTests.NewSavedInvoice(50m);
            var creditNote = CreditNote.CreateCreditNote(invoice.PrimaryId);
            Assert.Equal(119m, creditNote.SellingPriceWithTax);
            creditNote = creditNote.Save();

            var loaded = CreditNote.GetByPrimaryId(creditNote.CreditNoteId);
            Assert.Equal(invoice.PrimaryId, loaded.OwnerId);
            Assert.Equal(119m, Invoice.GetByPrimaryId(invoice.PrimaryId).GutschriftSummeBrutto);
            Assert.Equal("CreditNoteExists", Assert.Throws<NotCancelableException>(() => Invoice.Storno(invoice.PrimaryId)).Message);

            var cancel = CreditNote.CancelCreditNote(loaded.CreditNoteId).Save();
            Assert.Equal(-119m, cancel.SellingPriceWithTax);
            Assert.True(CreditNote.GetByPrimaryId(loaded.CreditNoteId).IsCanceled);
            Assert.Equal("AlreadyCanceled", Assert.Throws<NotCancelableException>(() => CreditNote.CancelCreditNote(loaded.CreditNoteId)).Message);
        }
    }
}
