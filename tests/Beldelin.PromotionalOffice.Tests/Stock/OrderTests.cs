using System;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Start;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Stock
{
    // A stock order for an article's main supplier is made through the stock order dialog,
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
            ArticleToOrderTests.Execute("INSERT INTO RootAddress (SupplierId, CompanyName, Line1, PostCode, City, IsMain, AddressType, CountryId) SELECT @SupplierId, 'Pen supplier', 'Hafenweg 2', '20095', 'Hamburg', 1, 'PostAddress', 2 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM RootAddress WHERE SupplierId = @SupplierId)",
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
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("PO-"), "Order pen");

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
    
        // An order without a booked stock receipt is not closed but is to be cancelled, and a stock
        // order (free stock, no indent reservation) is cancelled only when mixed orders are forced.
        [Fact]
        public void OrderWithoutReceiptIsNotClosedAndCancelledOnlyForced()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("PO-"), "Order pen");
            var order = NewSavedStockOrder(article, 10);

            var closing = Assert.Throws<NotClosableException>(() => Order.CloseOrder(order.PrimaryId));
            Assert.Equal("NoStockReceiptBookedPleaseCancelOrder", closing.Message);
            var cancelling = Assert.Throws<NotCancelableException>(() => Order.Cancel(order.PrimaryId, false, false));
            Assert.Equal("OrderContainsFreeStockQuantity", cancelling.Message);
            var loaded = Order.GetByPrimaryId(order.PrimaryId);
            Assert.False(loaded.IsComplete);
            Assert.False(loaded.IsCanceled);

            // Forced, the order (without a packing list) is cancelled and its quantity taken back.
            Order.Cancel(order.PrimaryId, false, true);
            loaded = Order.GetByPrimaryId(order.PrimaryId);
            Assert.True(loaded.IsCanceled);
            Assert.True(loaded.IsComplete);
            Assert.Equal(0m, loaded.OrderPositions[0].OrderedAmount.Amount);
            Assert.Equal("AlreadyCanceled", Assert.Throws<NotCancelableException>(() => Order.Cancel(order.PrimaryId, false, true)).Message);
        }
    
        // Order states: a new state is saved in the state list and set on an order.
        [Fact]
        public void OrderStateIsAddedAndSetOnAnOrder()
        {
            ArticleToOrderTests.SignIn();
            var order = NewSavedStockOrder(ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("PO-"), "Order pen"), 5);
            string text = ArticleTests.UniqueNumber("Sent ");
            var states = OrderStateList.GetList();
            var state = OrderState.NewObject();
            state.OrderStateText = text;
            states.Add(state);
            states = states.Save();
            state = states.First(s => s.OrderStateText == text);
            Assert.True(state.PrimaryId > 0);

            var link = OrderStateLinkItem.GetByOrderId(order.PrimaryId);
            Assert.True(link.IsNew);
            link.OrderStateId = state.PrimaryId;
            link.Save();
            Assert.Equal(state.PrimaryId, OrderStateLinkItem.GetByOrderId(order.PrimaryId).OrderStateId);
        }
    
        // Orders to the same supplier and dispatch address are printed as one order, which cannot be saved.
        [Fact]
        public void OrdersToOneSupplierArePrintedAsOne()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("PO-"), "Order pen");
            var first = NewSavedStockOrder(article, 5);
            var second = NewSavedStockOrder(article, 7);

            var printed = Assert.Single(OrderPrintingFactory.GetPrintList(new[] { first.PrimaryId, second.PrimaryId }));
            Assert.Equal(new[] { 5m, 7m }, printed.OrderPositions.Select(p => p.OrderedAmount.Amount).OrderBy(a => a));
            Assert.Equal("SaveNotAllowedOnPrintObjects", Assert.Throws<InvalidOperationException>(() => printed.Save()).Message);
        }
    
        // To the purchase order: the stock quantity listed to order becomes a stock order position for the
        // article's main supplier, sent to the storage location.
        [Fact]
        public void ArticlesToOrderBecomeAnOrder()
        {
            ArticleToOrderTests.SignIn();
            string number = ArticleTests.UniqueNumber("PO-");
            var article = ArticleToOrderTests.NewArticleWithMinimumAmount(number, 25);
            ArticleToOrderTests.Execute("INSERT INTO RootAddress (SupplierId, CompanyName, IsMain, AddressType, CountryId) VALUES (@SupplierId, 'Pen supplier', 1, 'PostAddress', 2)",
                "@SupplierId", article.MainSupplier.SupplierId);
            var list = ArticleToOrderList.GetList(new ArticleToOrderSearchFilter { ArticleNumber = number });
            list[0].ShouldBeOrderd = true;

            var order = Assert.Single(OrderFactory.CreateFromArticleToOrderList(list));
            Assert.Equal(article.MainSupplier.SupplierId, order.TargetId);
            Assert.Equal("Hauptlager", order.Address.DispatchAddress.CompanyName);
            var position = Assert.Single(order.OrderPositions);
            Assert.Equal(25m, position.OrderedAmount.Amount);
        }
    }
}
