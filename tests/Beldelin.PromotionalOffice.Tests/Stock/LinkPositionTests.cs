using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Stock
{
    // The missing quantity of an indent position is linked to the free quantity of an open order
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

        // Goods the customer provides are ordered from the customer to the storage location; the
        // position's rule makes them held out for the customer, so the order position reserves the
        // indent's quantity (the older link items, for positions not held out, are not reached).
        [Fact]
        public void GoodsTheCustomerProvidesAreOrderedFromTheCustomerAndReserved()
        {
            ArticleToOrderTests.SignIn();
            var indent = IndentTests.NewIndentWithPosition();
            indent.IndentPositions[0].CustomerToAppoint = true;
            Assert.True(indent.IndentPositions[0].ToHoldOutForCustomer);
            indent = indent.Save();
            var list = ArticleToOrderList.GetList(new ArticleToOrderSearchFilter { ArticleNumber = Article.GetArticle(indent.IndentPositions[0].ArticleId).MyArticleNumber });
            Assert.Equal(10m, Assert.Single(list).AmountForIndent.Amount);
            list[0].ShouldBeOrderd = true;

            var order = Assert.Single(OrderFactory.CreateFromArticleToOrderList(list)).Save();
            Assert.Equal(PrimaryReferenceType.Customer, order.PrimaryReferenceType);
            Assert.Equal(indent.CustomerId, order.TargetId);
            var position = Assert.Single(Order.GetByPrimaryId(order.PrimaryId).OrderPositions);
            Assert.Equal(10m, Assert.Single(position.OrderPositionReservations).OrderedQuantity.Amount);
            Assert.Empty(position.MyLinkIndentPositionOrderPositionList);
        }

        // An extra quantity put on a position reservation later is to be finished too: the to-order
        // total of the position's finishing grows by it (ratio 1), as the indent correction does.
        [Fact]
        public void ExtraQuantityOfAPositionReservationIsAddedToItsFinishingToOrder()
        {
            ArticleToOrderTests.SignIn();
            var indent = IndentTests.NewIndentWithPosition();
            indent.IndentPositions[0].CustomerToAppoint = true;
            var details = BettermentDetails.NewBettermentDetails(indent.CustomerId);
            details.BettermentTypeName = "Engraving";
            indent.IndentPositions[0].AddNewIndentBetterment(TenderTests.NewSavedFinishing().ArticleColorSizes[0].LinkArticleColorSizeId,
                indent.AgentLanguageId, indent.TenderIndentAddress.PostAddress.Language, 9000000L, details.Save().BettermentDetailsId, indent.StorageLocationId, "", 0m, 0m);
            indent = indent.Save();
            var list = ArticleToOrderList.GetList(new ArticleToOrderSearchFilter { ArticleNumber = Article.GetArticle(indent.IndentPositions[0].ArticleId).MyArticleNumber });
            Assert.Single(list).ShouldBeOrderd = true;
            var order = Order.GetByPrimaryId(Assert.Single(OrderFactory.CreateFromArticleToOrderList(list)).Save().PrimaryId);
            var reservation = Assert.Single(order.OrderPositions[0].OrderPositionReservations);
            long positionId = reservation.IndentPositionId;
            decimal toOrder = Assert.Single(IndentManagerPositionDataItem.GetByIndentPositionId(positionId).ManagerBetterments).BettermentQuantityToOrder.Amount;

            reservation.OrderedQuantityExtra = reservation.OrderedQuantityExtra.CreateNewWithAmount(2);
            order.Save();
            Assert.Equal(toOrder + 2m, IndentManagerPositionDataItem.GetByIndentPositionId(positionId).ManagerBetterments[0].BettermentQuantityToOrder.Amount);
        }
    }
}
