using System;
using System.Linq;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Tests.Articles;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Stock
{
    // E4: the goods of a stock order are received onto the area reserved for the article: the order
    // position counts them as delivered and the area holds them.
    public class StockReceiptTests
    {
        private const int Location = ArticleToOrderTests.MainStorageLocationId;

        [Fact]
        public void OrderedGoodsAreReceivedOntoTheirArea()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("E4-"), "Received pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            int areaId = StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);
            var order = OrderTests.NewSavedStockOrder(article, 40);

            var dialog = StockReceiptFactory.CreateStockReceiptDialogObjectByOrderId(order.PrimaryId);
            var position = Assert.Single(dialog.Positions);
            Assert.Equal(40m, position.OpenQuantityOnOrder.Amount);
            var freeStorage = Assert.Single(position.ReservationList);
            freeStorage.StorageAreas.Single(a => a.StorageAreaId == areaId).QuantityToBook = position.OpenQuantityOnOrder.CreateNewWithAmount(30);
            Assert.True(StockReceiptFactory.BookStockReceipts(dialog) > 0);

            Assert.Equal(30m, Order.GetByPrimaryId(order.PrimaryId).OrderPositions[0].DeliveredAmount.Amount);
            Assert.Equal(30m, Assert.Single(StorageAreaList.GetListWithArticle(Location, lacs, 0)).QuantityTotal.Amount);
        }

        // E5: goods of a supplier come in without an order: the article's dialog places them onto
        // the area reserved for the variant, and booking puts them in stock as a receipt of the supplier.
        [Fact]
        public void GoodsWithoutOrderAreReceivedOntoTheirArea()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("E5-"), "Received pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            int areaId = StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);

            var dialog = StockReceiptFactory.CreateStockReceiptWithoutOrderDialogObjectByArticleId(article.ArticleId, lacs, Location, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(15));
            Assert.Equal(15m, Assert.Single(dialog.Positions).StorageAreaList.Single(a => a.StorageAreaId == areaId).QuantityToBook.Amount);
            StockReceiptFactory.BookStockReceipts(dialog);

            Assert.Equal(15m, Assert.Single(StorageAreaList.GetListWithArticle(Location, lacs, 0)).QuantityTotal.Amount);
        }

        // E5 purchasing costs: received goods worth 15 x 2 plus costs of 10 on an empty stock make
        // the stock price 40 / 15 and the receipt's stock value change 40.
        [Fact]
        public void PurchasingCostsOfAReceiptGoIntoTheStockPrice()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("E5-"), "Received pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);
            var dialog = StockReceiptFactory.CreateStockReceiptWithoutOrderDialogObjectByArticleId(article.ArticleId, lacs, Location, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(15));
            dialog.Positions[0].BuyingPricePerUnit = 2;
            dialog.Positions[0].PurchasingCosts = 10;
            StockReceiptFactory.BookStockReceipts(dialog);

            Assert.Equal(2.6667m, Math.Round(Scalar("SELECT StockPrice FROM StockPrice WHERE LacsId = @Lacs AND IsActive = 1 ORDER BY StockPriceId DESC LIMIT 1", lacs), 4));
            Assert.Equal(40m, Scalar("SELECT StockValueChange FROM StockReceipt WHERE LinkArticleColorSizeId = @Lacs", lacs));
        }

        private static decimal Scalar(string sql, long lacs)
        {
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.Connection.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@Lacs", lacs);
                return Convert.ToDecimal(cmd.ExecuteScalar());
            }
        }

        // E5: cancelling the receipt of an order takes the goods off the area and off the position's delivered quantity.
        [Fact]
        public void CancelledReceiptIsTakenBackFromOrderAndArea()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("E5-"), "Received pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            int areaId = StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);
            var order = OrderTests.NewSavedStockOrder(article, 40);
            var dialog = StockReceiptFactory.CreateStockReceiptDialogObjectByOrderId(order.PrimaryId);
            var position = dialog.Positions[0];
            position.ReservationList[0].StorageAreas.Single(a => a.StorageAreaId == areaId).QuantityToBook = position.OpenQuantityOnOrder.CreateNewWithAmount(30);
            long collectionId = StockReceiptFactory.BookStockReceipts(dialog);

            StockReceiptCollection.CancelStockReceiptCollection(collectionId);
            Assert.Equal(0m, Order.GetByPrimaryId(order.PrimaryId).OrderPositions[0].DeliveredAmount.Amount);
            Assert.Equal(0m, Assert.Single(StorageAreaList.GetListWithArticle(Location, lacs, 0)).QuantityTotal.Amount);
            Assert.Equal("AlreadyCanceled", Assert.Throws<NotCancelableException>(() => StockReceiptCollection.CancelStockReceiptCollection(collectionId)).Message);
        }
    }
}
