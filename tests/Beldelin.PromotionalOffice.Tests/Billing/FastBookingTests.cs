/*
 * Builds a stock article, an indent of 10 pieces at 5 for it and 10 pieces of stock at the
 * indent's storage location, then runs fast booking once and checks the delivery note and invoice
 * it returns. The stock has to be booked first, since fast booking is the step that reserves,
 * packs, delivers and bills.
 */
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Start;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // Fast booking: an indent whose goods are in stock is reserved, packed, delivered and billed
    // in one step.
    public class FastBookingTests
    {
        // 10 pieces at 5 booked into stock: the delivery note carries all 10, the invoice bills 50.
        [Fact]
        public void FastBookingEndsInDeliveryNoteAndInvoice()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            var article = Article.GetArticle(ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("F-"), "Stock pen").ArticleId);
            // The stock flag is set and saved before the indent and the stock receipt use the
            // article's color size combination.
            article.IsStockArticle = true;
            article = article.Save();
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            var indent = IndentTests.NewIndentWithPosition();
            // The helper's own position is removed, so the indent holds only the stock article;
            // the delivery note check below expects exactly one position.
            indent.IndentPositions.Clear();
            indent.AddNewIndentPosition(lacs, new Quantity(10m, ""));
            ((IndentPosition)indent.IndentPositions[0]).SellingPricePosition = 5m;
            indent = indent.Save();
            // A storage area for the combination is reserved at the indent's location before the
            // receipt books into it.
            StorageLocation.CreateAndReserveAreaForArticle(indent.StorageLocationId, lacs, 0);
            // The 10 pieces are booked in the article's purchase order base unit and match the
            // indent's 10.
            StockReceiptFactory.BookStockReceipts(StockReceiptFactory.CreateStockReceiptWithoutOrderDialogObjectByArticleId(article.ArticleId, lacs,
                indent.StorageLocationId, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(10m)));

            var result = IndentFactory.DoFastBooking(indent.IndentId, true);
            Assert.Equal(10m, Assert.Single(Lieferschein.GetByPrimaryId(result.LieferscheinId).LieferscheinPositions).Quantity.Amount);
            var invoice = Invoice.GetByPrimaryId(result.InvoiceId);
            // SellingPrice is the net sum: 10 pieces × 5 = 50.
            Assert.Equal(50m, invoice.SellingPrice);
            Assert.Equal(invoice.InvoiceNumber.ToString(), result.InvoiceNumber);
        }
    }
}
