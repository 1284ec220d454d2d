using System;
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
        // invoice cannot be cancelled; the credit note is cancelled (which clears it from the invoice)
        // only once.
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
            Assert.Equal(0m, Invoice.GetByPrimaryId(invoice.PrimaryId).GutschriftSummeBrutto);
            Assert.Equal("AlreadyCanceled", Assert.Throws<NotCancelableException>(() => CreditNote.CancelCreditNote(loaded.CreditNoteId)).Message);
        }
    
        // Paying out a credit note lowers its open amount while the paid part is still the one the
        // caller read and the payment does not exceed what is open; paying the rest closes it.
        [Fact]
        public void CreditNotePaymentsChangeTheOpenAmount()
        {
            ClientStart.SignIn();
            var invoice = InvoiceTests.NewSavedInvoice(50m);
            var creditNote = CreditNote.CreateCreditNote(invoice.PrimaryId).Save();
            long id = creditNote.CreditNoteId;
            Assert.Equal(119m, CreditNote.GetByPrimaryId(id).UnclearedAmount);

            CreditNote.ChangeUnclearedAmount(id, 0m, 19m, DateTime.Today);
            Assert.Equal(100m, CreditNote.GetByPrimaryId(id).UnclearedAmount);
            Assert.Equal("SomeoneElseChangedCreditNote", Assert.Throws<InvalidOperationException>(
                () => CreditNote.ChangeUnclearedAmount(id, 0m, 10m, DateTime.Today)).Message);
            Assert.Equal("CreditNoteSellingPriceNotSoHigh", Assert.Throws<InvalidOperationException>(
                () => CreditNote.ChangeUnclearedAmount(id, 19m, 100.01m, DateTime.Today)).Message);

            CreditNote.ChangeUnclearedAmount(id, 19m, 100m, DateTime.Today);
            var paid = CreditNote.GetByPrimaryId(id);
            Assert.Equal(0m, paid.UnclearedAmount);
            Assert.True(paid.IsClosed);
        }
    }
}
