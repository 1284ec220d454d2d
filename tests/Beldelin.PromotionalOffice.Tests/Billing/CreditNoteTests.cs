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
    
        // Paying out a credit note is refused when its paid part is no longer the one the caller
        // read or the payment exceeds what is open; paying what is open closes it; a cancelled
        // credit note takes no payment.
        [Fact]
        public void CreditNotePaymentsAreCheckedAndPayingTheOpenAmountCloses()
        {
            ClientStart.SignIn();
            var invoice = InvoiceTests.NewSavedInvoice(50m);
            long id = CreditNote.CreateCreditNote(invoice.PrimaryId).Save().CreditNoteId;
            var creditNote = CreditNote.GetByPrimaryId(id);
            decimal paid = creditNote.BetragBrutto - creditNote.UnclearedAmount;

            Assert.Equal("SomeoneElseChangedCreditNote", Assert.Throws<InvalidOperationException>(
                () => CreditNote.ChangeUnclearedAmount(id, paid + 1m, 0m, DateTime.Today)).Message);
            Assert.Equal("CreditNoteSellingPriceNotSoHigh", Assert.Throws<InvalidOperationException>(
                () => CreditNote.ChangeUnclearedAmount(id, paid, creditNote.UnclearedAmount + 0.01m, DateTime.Today)).Message);
            CreditNote.ChangeUnclearedAmount(id, paid, creditNote.UnclearedAmount, DateTime.Today);
            Assert.True(CreditNote.GetByPrimaryId(id).IsClosed);

            CreditNote.CancelCreditNote(id).Save();
            Assert.Equal("AlreadyCanceled", Assert.Throws<InvalidOperationException>(
                () => CreditNote.ChangeUnclearedAmount(id, creditNote.BetragBrutto, 0m, DateTime.Today)).Message);
        }
    }
}
