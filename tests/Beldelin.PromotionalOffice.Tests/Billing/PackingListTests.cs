using System.Globalization;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // Packing lists from indents.
    public class PackingListTests
    {
        // A saved indent with one position (10 pieces at the given price) of a new article and a
        // new customer.
        internal static Indent NewSavedIndent(decimal price = 0m)
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            var indent = IndentTests.NewIndentWithPosition();
            ((IndentPosition)indent.IndentPositions[0]).SellingPricePosition = price;
            return indent.Save();
        }

        // The packing list proposed for an indent takes the indent and its position.
        [Fact]
        public void PackingListFromIndentTakesIndentPosition()
        {
            var indent = NewSavedIndent();
            var packingList = PackingListFactory.CreateFromIndent(indent.IndentId);
            Assert.Equal(indent.IndentId, packingList.IndentId);
            var position = Assert.Single(packingList.PackingListPositions);
            Assert.Equal(((IndentPosition)indent.IndentPositions[0]).ArticleNumber, position.ArticleNumber);
        }
    
        // The packing list for the order of an indent position's first finishing carries the
        // position with that finishing, under the position's finishing article combination, and
        // is saved and read back with it.
        [Fact]
        public void PackingListForBettermentOrderTakesTheFinishing()
        {
            // The packing list sends the reserved pieces: 4 of the 6 on stock are reserved.
            var indent = IndentLists.ReservationTests.NewSavedIndentOnStock(6m);
            var reservations = IndentReservationFactory.CreateIndentReservationList(indent.IndentId);
            reservations[0].QuantityReservatedNew = reservations[0].QuantityReservatedNew.CreateNewWithAmount(4);
            IndentReservationFactory.SaveReservations(reservations);
            indent = Indent.GetByPrimaryId(indent.IndentId);
            var details = BettermentDetails.NewBettermentDetails(indent.CustomerId);
            details.BettermentTypeName = "Engraving";
            details = details.Save();
            indent.IndentPositions[0].AddNewIndentBetterment(TenderTests.NewSavedFinishing().ArticleColorSizes[0].LinkArticleColorSizeId,
                indent.AgentLanguageId, indent.TenderIndentAddress.PostAddress.Language, 9000000L, details.BettermentDetailsId, indent.StorageLocationId, "", 0m, 0m);
            indent = Indent.GetByPrimaryId(indent.Save().IndentId);
            var indentPosition = (IndentPosition)indent.IndentPositions[0];

            var packingList = PackingList.CreateForBettermentOrder(indent, indentPosition, 1).Save();
            var position = Assert.Single(PackingList.GetByPrimaryId(packingList.PrimaryId).PackingListPositions);
            Assert.True(position.HaveBetterment);
            Assert.Equal(indentPosition.HandleLacs, position.HandleLacs);
            Assert.Equal(details.BettermentDetailsId, Assert.Single(position.PackingListBetterments).BettermentDetailsId);
        }
    }
}
