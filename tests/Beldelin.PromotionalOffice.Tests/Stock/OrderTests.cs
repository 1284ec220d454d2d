using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Start;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Stock
{
    // E2: a stock order for an article's main supplier is made through the stock order dialog,
    // saved (OrderCreatedEvent), read back by id and saved again (OrderUpdatedEvent).
    public class OrderTests
    {
        private class OrderEventConsumer : ConsumerOf<OrderCreatedEvent>, ConsumerOf<OrderUpdatedEvent>
        {
            public readonly List<long> Created = new List<long>();
            public readonly List<long> Updated = new List<long>();
            public void Consume(OrderCreatedEvent message) { Created.Add(message.PriId); }
            public void Consume(OrderUpdatedEvent message) { Updated.Add(message.PriId); }
        }

        // A saved stock order of the given quantity of a new article at the main storage location.
        internal static Order NewSavedStockOrder(Article article, decimal quantity)
        {
            // The supplier's main post address, which a stock order is written to.
            ArticleToOrderTests.Execute("INSERT INTO RootAddress (SupplierId, CompanyName, Line1, PostCode, City, IsMain, AddressType, CountryId) VALUES (@SupplierId, 'Pen supplier', 'Hafenweg 2', '20095', 'Hamburg', 1, 'PostAddress', 2)",
                "@SupplierId", article.MainSupplier.SupplierId);
            var dialog = OrderFactory.CreateStockOrderDialogObject(article.MainSupplier.SupplierId);
            var articleItem = OrderFactory.CreateStockOrderDialogArticle(article.ArticleId);
            articleItem.ColorSizes[0].QuantityToOrder = articleItem.ColorSizes[0].QuantityToOrder.CreateNewWithAmount(quantity);
            dialog.Articles.Add(articleItem);
            return OrderFactory.CreateOrder(dialog).Save();
        }

        [Fact]
        public void StockOrderIsCreatedSavedAndReadBack()
        {
            ArticleToOrderTests.SignIn();
            var consumer = new OrderEventConsumer();
            ClientStart.Bus.AddInstanceSubscription(consumer);
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("E2-"), "Order pen");

            var order = NewSavedStockOrder(article, 40);
            Assert.Contains(order.PrimaryId, consumer.Created);

            var loaded = Order.GetByPrimaryId(order.PrimaryId);
            Assert.True(loaded.IsStockOrder);
            Assert.Equal(ArticleToOrderTests.MainStorageLocationId, loaded.StorageLocationId);
            Assert.Equal(order.PrimaryId.ToString(), loaded.OrderNumber);
            Assert.Equal("Hauptlager", loaded.Address.DispatchAddress.CompanyName);
            var position = Assert.Single(loaded.OrderPositions);
            Assert.Equal(40m, position.OrderedAmount.Amount);
            Assert.Equal(article.ArticleColorSizes[0].LinkArticleColorSizeId, position.LinkArticleColorSizeId);

            loaded.InternOrderNotice = "call supplier";
            loaded = loaded.Save();
            Assert.Contains(loaded.PrimaryId, consumer.Updated);
            Assert.Equal("call supplier", Order.GetByPrimaryId(order.PrimaryId).InternOrderNotice);
        }
    }
}
