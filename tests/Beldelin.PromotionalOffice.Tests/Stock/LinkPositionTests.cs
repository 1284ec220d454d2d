using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Stock
{
    // E3: the missing quantity of an indent position is linked to the free quantity of an open order
    // position of the same variant, listed as linked to the order, and disconnected again.
    public class LinkPositionTests
    {
        [Fact]
        public void IndentPositionIsConnectedToAnOrderPositionAndDisconnected()
        {
            ArticleToOrderTests.SignIn();
            var indent = IndentTests.NewIndentWithPosition().Save();
            var order = OrderTests.NewSavedStockOrder(Article.GetArticle(indent.IndentPositions[0].ArticleId), 40);

            var connectable = OrderFactory.GetConnectablePositions(indent.IndentId);
            var orderPosition = Assert.Single(Assert.Single(connectable).OrderPositions);
            Assert.Equal(40m, orderPosition.FreeAmount.Amount);
            orderPosition.QuantityToUse = orderPosition.FreeAmount.CreateNewWithAmount(10);
            OrderFactory.ConnectPositions(connectable);

            var linked = Assert.Single(OrderFactory.GetDisconnectablePositions(order.PrimaryId));
            Assert.Equal(10m, linked.OrderedAmountForThisIndent.Amount);
            linked.ShouldBeDisconnected = true;
            OrderFactory.DisconnectPositions(new List<DisconnectablePosition> { linked });
            Assert.Empty(OrderFactory.GetDisconnectablePositions(order.PrimaryId));
        }
    }
}
