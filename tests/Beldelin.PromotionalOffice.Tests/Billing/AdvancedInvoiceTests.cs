using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Statics;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // Advance invoices of an indent.
    public class AdvancedInvoiceTests
    {
        // An advance invoice of a fixed amount is saved for an indent of 10 pieces at 5 and counts in the indent's
        // advance sum; its reversal takes it out again and cannot itself be cancelled.
        [Fact]
        public void AdvancedInvoiceIsSavedSummedAndCancelled()
        {
            var indent = PackingListTests.NewSavedIndent(5m);
            var advance = AdvancedInvoice.CreateForIndent(indent.IndentId);
            advance.SetAdvancedInvoiceValue(DiscountMode.Currency, 10m);
            advance = advance.Save();

            var loaded = AdvancedInvoice.GetByPrimaryId(advance.PrimaryId);
            Assert.Equal(indent.IndentId, loaded.IndentId);
            Assert.Equal(10m, loaded.InvoiceSellingPrice);
            // The saved indent keeps number 0; its number is drawn by the insert and read back with it.
            Assert.True(AdvancedInvoice.AdvancedInvoiceAlreadyExist(Indent.GetByPrimaryId(indent.IndentId).IndentNumber));
            Assert.Equal(10m, AdvancedInvoice.SumAdvancedInvoices(indent.IndentId));

            var reversal = AdvancedInvoice.Cancel(advance.PrimaryId).Save();
            Assert.True(reversal.IsStorno);
            Assert.Equal(-10m, reversal.InvoiceSellingPrice);
            Assert.Equal(0m, AdvancedInvoice.SumAdvancedInvoices(indent.IndentId));
            Assert.Equal("StornoInvoiceNotCancelable", Assert.Throws<Library.Models.Exceptions.NotCancelableException>(
                () => AdvancedInvoice.Cancel(reversal.PrimaryId)).Message);
        }

        // The final invoice of a delivered indent is offered the open advance invoice to offset;
        // once offset in a saved invoice, the advance invoice can no longer be cancelled.
        [Fact]
        public void AdvancedInvoiceIsOffsetAgainstTheFinalInvoice()
        {
            var indent = PackingListTests.NewSavedIndent(5m);
            var advance = AdvancedInvoice.CreateForIndent(indent.IndentId);
            advance.SetAdvancedInvoiceValue(DiscountMode.Currency, 3m);
            advance = advance.Save();
            Lieferschein.CreateFromPackingList(DeliveryNoteTests.NewSavedPackingList(indent).PrimaryId).Save();

            var invoice = Assert.Single(InvoiceFactory.ConvertIndentToInvoice(indent.IndentId));
            var link = Assert.Single(invoice.GetPossibleLinkInvoiceAdvancedInvoiceList());
            Assert.Equal(advance.PrimaryId, link.AdvancedInvoiceId);
            Assert.Equal(3m, link.UsedSellingPrice);
            invoice.MyLinkInvoiceAdvancedInvoiceList.Add(link);
            invoice = invoice.Save();

            Assert.Equal(3m, Invoice.GetByPrimaryId(invoice.PrimaryId).MyLinkInvoiceAdvancedInvoiceList.UsedSellingPriceTotal);
            Assert.Equal("AdvancedInvoiceUsedInInvoice", Assert.Throws<Library.Models.Exceptions.NotCancelableException>(
                () => AdvancedInvoice.Cancel(advance.PrimaryId)).Message);
        }
    }
}
