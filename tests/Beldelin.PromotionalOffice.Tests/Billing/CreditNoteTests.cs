using System;
using System.Globalization;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.GutschriftManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // Credit notes on an invoice.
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

        // A customer's credit note with two article positions (1 piece at 10 and 2 at 5, 19 %
        // sales tax) is saved with them and opens their gross amount; the offset dialog proposes
        // that amount against the customer's invoice and books it on both.
        [Fact]
        public void CustomerCreditNoteWithPositionsIsOffsetAgainstAnInvoice()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            var invoice = InvoiceTests.NewSavedInvoice(50m);
            var creditNote = CreditNote.CreateCreditNoteByCustomer(invoice.CustomerId);
            foreach (var amountAndPrice in new[] { Tuple.Create(1m, 10m), Tuple.Create(2m, 5m) })
            {
                var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("C-"), "Returned pen");
                var position = creditNote.AddPosition(article.ArticleColorSizes[0].LinkArticleColorSizeId, new Quantity(amountAndPrice.Item1, ""));
                position.SellingPricePosition = amountAndPrice.Item2;
                position.SalePercent = 19m;
            }
            long id = creditNote.Save().CreditNoteId;

            var loaded = CreditNote.GetByPrimaryId(id);
            Assert.Equal(2, loaded.CreditNotePositions.Count);
            Assert.Equal(23.8m, loaded.BetragBrutto);
            Assert.Equal(23.8m, loaded.UnclearedAmount);

            var found = InvoiceSearchResultList.Search(InvoiceSearchArgument.CreateCustomerRestricted(invoice.CustomerId, invoice.CustomerName));
            var dialog = OffsetCreditNoteWithInvoiceDialogObject.Create(
                found.Single(item => item.PrimaryId == id && item.PrimaryReferenceType == PrimaryReferenceType.Gutschrift),
                found.Single(item => item.PrimaryId == invoice.PrimaryId && item.PrimaryReferenceType == PrimaryReferenceType.Invoice));
            Assert.Equal(23.8m, dialog.AmountToOffset);
            dialog.Save();
            Assert.True(CreditNote.GetByPrimaryId(id).IsClosed);
            Assert.Equal(23.8m, Invoice.GetByPrimaryId(invoice.PrimaryId).BereitsBezahlt);
        }
    }
}
