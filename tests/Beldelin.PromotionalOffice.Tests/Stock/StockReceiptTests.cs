using System;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Csla.Rules;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Stock
{
    // The goods of a stock order are received onto the area reserved for the article: the order
    // position counts them as delivered and the area holds them.
    public class StockReceiptTests
    {
        private const int Location = ArticleToOrderTests.MainStorageLocationId;

        [Fact]
        public void OrderedGoodsAreReceivedOntoTheirArea()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("RC-"), "Received pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            int areaId = StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);
            var order = OrderTests.NewSavedStockOrder(article, 40);

            var dialog = StockReceiptFactory.CreateStockReceiptDialogObjectByOrderId(order.PrimaryId);
            Assert.Equal("Hauptlager", dialog.StorageLocationName);
            var position = Assert.Single(dialog.Positions);
            Assert.Equal(40m, position.OpenQuantityOnOrder.Amount);
            var freeStorage = Assert.Single(position.ReservationList);
            freeStorage.StorageAreas.Single(a => a.StorageAreaId == areaId).QuantityToBook = position.OpenQuantityOnOrder.CreateNewWithAmount(30);
            Assert.True(StockReceiptFactory.BookStockReceipts(dialog) > 0);

            Assert.Equal(30m, Order.GetByPrimaryId(order.PrimaryId).OrderPositions[0].DeliveredAmount.Amount);
            Assert.Equal(30m, Assert.Single(StorageAreaList.GetListWithArticle(Location, lacs, 0)).QuantityTotal.Amount);
        }

        // Simulation: the indent position's quantity linked to a stock order is received for the
        // customer onto an automatic area; the order is then fully delivered and closed.
        [Fact]
        public void SimulatedReceiptOfAnIndentBooksItsLinkedOrder()
        {
            var (indent, order) = NewIndentLinkedToStockOrder(10);
            var simulation = StockReceiptSimulationDialogFactory.CreateByIndentId(indent.IndentId);
            Assert.Equal(10m, Assert.Single(simulation.PositionList).WantedDeliverQuantityToCustomer.Amount);
            Assert.Single(StockReceiptSimulationDialogFactory.BookStockReceipts(simulation));

            var loaded = Order.GetByPrimaryId(order.PrimaryId);
            Assert.True(loaded.IsComplete);
            Assert.Equal(10m, loaded.OrderPositions[0].DeliveredAmount.Amount);
            Assert.Equal(10m, Assert.Single(StorageAreaList.GetListWithArticle(Location, indent.IndentPositions[0].LinkArticleColorSizeId, 0)).QuantityTotal.Amount);
        }

        // A stock order only partly linked to an indent holds free quantity beside the reservation:
        // without the company right AllowDirectDispatches (it stays None) the order position's rule
        // refuses to save it, so the simulated receipt is refused.
        [Fact]
        public void SimulatedReceiptOfAPartlyLinkedStockOrderIsRefusedWithoutDirectDispatchRight()
        {
            var (indent, _) = NewIndentLinkedToStockOrder(40);
            var simulation = StockReceiptSimulationDialogFactory.CreateByIndentId(indent.IndentId);
            var refusal = Assert.Throws<POExceptionBase>(() => StockReceiptSimulationDialogFactory.BookStockReceipts(simulation));
            Assert.IsType<ValidationException>(refusal.InnerException);
        }

        // Automatic receipt: goods of a variant come in; the dialog lists the open order position
        // reserved for the indent and the area of the variant, spreads the 6 received onto it and books them.
        [Fact]
        public void AutomaticReceiptIsSpreadOntoTheOpenReservation()
        {
            var (indent, order) = NewIndentLinkedToStockOrder(10);
            long lacs = indent.IndentPositions[0].LinkArticleColorSizeId;
            int areaId = StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);

            var dialog = StockReceiptFactory.CreateBookStockReceiptAutomaticByOrderDialogObjectByArticleId(lacs, Location, new Quantity(6m, ""));
            Assert.Equal(areaId, dialog.SelectedStorageAreaId);
            dialog.Distibute();
            var line = Assert.Single(dialog.SubList);
            Assert.Equal(6m, line.QuantityToBookOnIndent.Amount);
            Assert.True(StockReceiptFactory.BookStockReceipts(line, dialog.QuantityForFreeStorage));

            var position = Order.GetByPrimaryId(order.PrimaryId).OrderPositions[0];
            Assert.Equal(6m, position.DeliveredAmount.Amount);
            Assert.Equal(6m, position.OrderPositionReservations[0].ReceivedQuantity.Amount);
            Assert.Equal(6m, Assert.Single(StorageAreaList.GetListWithArticle(Location, lacs, 0)).QuantityTotal.Amount);
        }

        // A saved indent whose position of 10 is linked to a new stock order of the given quantity.
        private static (Indent, Order) NewIndentLinkedToStockOrder(decimal orderQuantity)
        {
            ArticleToOrderTests.SignIn();
            var indent = IndentTests.NewIndentWithPosition().Save();
            var order = OrderTests.NewSavedStockOrder(Article.GetArticle(indent.IndentPositions[0].ArticleId), orderQuantity);
            var connectable = OrderFactory.GetConnectablePositions(indent.IndentId);
            var orderPosition = connectable[0].OrderPositions[0];
            orderPosition.QuantityToUse = orderPosition.FreeAmount.CreateNewWithAmount(10);
            OrderFactory.ConnectPositions(connectable);
            return (indent, order);
        }

        // Goods of a supplier come in without an order: the article's dialog places them onto
        // the area reserved for the variant, and booking puts them in stock as a receipt of the supplier.
        [Fact]
        public void GoodsWithoutOrderAreReceivedOntoTheirArea()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("RC-"), "Received pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            int areaId = StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);

            var dialog = StockReceiptFactory.CreateStockReceiptWithoutOrderDialogObjectByArticleId(article.ArticleId, lacs, Location, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(15));
            Assert.Equal(15m, Assert.Single(dialog.Positions).StorageAreaList.Single(a => a.StorageAreaId == areaId).QuantityToBook.Amount);
            Assert.Null(StockRotationList.GetLastStockMovement(areaId, Location));
            StockReceiptFactory.BookStockReceipts(dialog);

            Assert.Equal(15m, Assert.Single(StorageAreaList.GetListWithArticle(Location, lacs, 0)).QuantityTotal.Amount);
            // The receipt is the area's last incoming stock movement.
            Assert.True(DateTime.Now - StockRotationList.GetLastStockMovement(areaId, Location).Value < TimeSpan.FromMinutes(5));
        }

        // Purchasing costs: received goods worth 15 x 2 plus costs of 10 on an empty stock make
        // the stock price 40 / 15 and the receipt's stock value change 40.
        [Fact]
        public void PurchasingCostsOfAReceiptGoIntoTheStockPrice()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("RC-"), "Received pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);
            var dialog = StockReceiptFactory.CreateStockReceiptWithoutOrderDialogObjectByArticleId(article.ArticleId, lacs, Location, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(15));
            dialog.Positions[0].BuyingPricePerUnit = 2;
            dialog.Positions[0].PurchasingCosts = 10;
            StockReceiptFactory.BookStockReceipts(dialog);

            Assert.Equal(2.6667m, Math.Round(Scalar("SELECT StockPrice FROM StockPrice WHERE LacsId = @Lacs AND IsActive = 1 ORDER BY StockPriceId DESC LIMIT 1", lacs), 4));
            Assert.Equal(40m, Scalar("SELECT StockValueChange FROM StockReceipt WHERE LinkArticleColorSizeId = @Lacs", lacs));
        }

        // Each priced receipt makes the stock price the average of the stock's value, so three
        // receipts of 10 at 2, 4 and 6 make it 4; the earlier prices are no longer the active one.
        [Fact]
        public void PricedReceiptsAverageTheStockPrice()
        {
            long lacs = NewArticleWithPricedReceipts(2, 4, 6);
            Assert.Equal(4m, Math.Round(Scalar("SELECT StockPrice FROM StockPrice WHERE LacsId = @Lacs AND IsActive = 1", lacs), 4));
            Assert.Equal(1m, Scalar("SELECT COUNT(*) FROM StockPrice WHERE LacsId = @Lacs AND IsActive = 1", lacs));
        }

        // Cancelling a priced receipt takes its value out of the active stock price: receipts of
        // 10 at 2 and 6 make it 4, and cancelling the one at 6 leaves the 10 at 2.
        [Fact]
        public void CancelledReceiptIsTakenOutOfTheStockPrice()
        {
            long lacs = NewArticleWithPricedReceipts(2, 6);
            StockReceipt.CancelStockReceipt((long)Scalar("SELECT MAX(StockReceiptId) FROM StockReceipt WHERE LinkArticleColorSizeId = @Lacs", lacs));
            Assert.Equal(1m, Scalar("SELECT COUNT(*) FROM StockPrice WHERE LacsId = @Lacs AND IsActive = 1", lacs));
            Assert.Equal(2m, Math.Round(Scalar("SELECT StockPrice FROM StockPrice WHERE LacsId = @Lacs AND IsActive = 1", lacs), 4));
        }

        // A new article whose variant received 10 pieces without an order at each of the given prices.
        private static long NewArticleWithPricedReceipts(params decimal[] prices)
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("RC-"), "Received pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);
            foreach (var price in prices)
            {
                var dialog = StockReceiptFactory.CreateStockReceiptWithoutOrderDialogObjectByArticleId(article.ArticleId, lacs, Location, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(10));
                dialog.Positions[0].BuyingPricePerUnit = price;
                dialog.Positions[0].PurchasingCosts = 0;
                StockReceiptFactory.BookStockReceipts(dialog);
            }
            return lacs;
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

        // Cancelling the receipt of an order takes the goods off the area and off the position's delivered quantity.
        [Fact]
        public void CancelledReceiptIsTakenBackFromOrderAndArea()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("RC-"), "Received pen");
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
