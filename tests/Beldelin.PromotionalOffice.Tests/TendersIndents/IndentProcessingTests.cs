using System;
using System.Globalization;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Beldelin.PromotionalOffice.Tests.Stock;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    // An indent with one position of 10 is reserved in the mass reservation and ordered through
    // the processing wizard; fast booking and the wizard's reservation are refused where stock or the
    // company right Storage is missing; the delivery date is calculated from stock.
    public class IndentProcessingTests
    {
        public IndentProcessingTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        // The mass reservation lists the position's missing 10, which the free 15 of the variant
        // cover, and reserves them.
        [Fact]
        public void MassReservationReservesTheMissingQuantity()
        {
            var indent = IndentLists.ReservationTests.NewSavedIndentOnStock(15);
            var dialog = IndentFactory.CreateMassReservationDialogObject(DateTime.Today.AddYears(5));
            var line = dialog.MassReservationDialogObjectPositions.Single(p => p.IndentId == indent.IndentId);
            Assert.Equal(10m, line.ArticleQuantityMissing.Amount);
            foreach (var p in dialog.MassReservationDialogObjectPositions)
                p.ReservateNow = p == line;
            IndentFactory.ProcessMassReservationDialogObject(dialog);

            Assert.Equal(10m, IndentManagerPositionDataItem.GetByIndentPositionId(indent.IndentPositions[0].IndentPositionId).ArticleQuantityReservated.Amount);
        }

        // The wizard on a fresh indent: the missing 10 of the position are to order, the processing
        // dialog holds one order item and processing saves that order, to the supplier's main post
        // address.
        [Fact]
        public void ProcessingOrdersTheMissingQuantity()
        {
            var indent = IndentTests.NewIndentWithPosition().Save();
            ArticleToOrderTests.Execute("INSERT INTO RootAddress (SupplierId, CompanyName, City, IsMain, AddressType, CountryId) VALUES (@SupplierId, 'Pen supplier', 'Hamburg', 1, 'PostAddress', 2)",
                "@SupplierId", indent.IndentPositions[0].SupplierId);
            var process = IndentFactory.GetIndentProcessDialogObject(indent.IndentId);
            Assert.Equal(10m, Assert.Single(process.Positions).QuantityToOrder.Amount);
            var processing = IndentFactory.CreateIndentProcessingDialogObject(process);
            Assert.Equal(IndentProcessingType.Order, Assert.Single(processing.Items).ProcessingType);

            var result = IndentFactory.Process(processing);
            var order = Order.GetByPrimaryId(Assert.Single(result.CreatedOrderIds));
            Assert.Equal(10m, Assert.Single(order.OrderPositions).OrderedAmount.Amount);
        }

        // A stock article in stock is reserved in the wizard only with the company right Storage,
        // which stays None: nothing is reserved (and stock articles are not ordered with indents).
        [Fact]
        public void WizardReservesNothingWithoutStorageRight()
        {
            var position = Assert.Single(IndentFactory.GetIndentProcessDialogObject(IndentLists.ReservationTests.NewSavedIndentOnStock(15).IndentId).Positions);
            Assert.Equal(15m, position.FreeStockQuantity.Amount);
            Assert.Equal(0m, position.QuantityToReserve.Amount);
        }

        // Fast booking is refused for an article that is not kept in stock, and for a stock article
        // without enough free stock.
        [Fact]
        public void FastBookingIsRefusedWithoutStock()
        {
            Assert.Equal("IndentHasNonStockArticle", IndentFactory.CheckFastBookingPossible(IndentTests.NewIndentWithPosition().Save().IndentId).Result);
            var indent = IndentLists.ReservationTests.NewSavedIndentOnStock(5);
            Assert.Equal("ArticleNotAvailableNow", IndentFactory.CheckFastBookingPossible(indent.IndentId).Result);
            Assert.Equal("IndentNotFastBookable", Assert.Throws<InvalidOperationException>(() => IndentFactory.DoFastBooking(indent.IndentId, false)).Message);
        }

        // Delivery-date calculation: of 20 needed, the 15 on stock (the indent's own 10 left out)
        // can go today; the rest has no date.
        [Fact]
        public void DeliveryDateIsCalculatedFromStock()
        {
            var indent = IndentLists.ReservationTests.NewSavedIndentOnStock(15);
            var position = indent.IndentPositions[0];
            var rotation = IndentFactory.GetFutureStockRotationInfoCollection(position.ArticleId, position.LinkArticleColorSizeId, indent.StorageLocationId, indent.IndentId);
            var dialog = IndentFactory.GetDeliverDateCalculationDialogObject(rotation, position.Quantity.CreateNewWithAmount(20));
            var row = Assert.Single(dialog.DeliverDateCalculationDialogPositions);
            Assert.Equal(15m, row.QuantityUse.Amount);
            Assert.Equal(5m, dialog.RestQuantity.Amount);
            Assert.Null(dialog.RestDeliveryDate);
        }
    }
}
