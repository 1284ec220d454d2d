using Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // A partial delivery chosen in the delivery correction becomes a packing list.
    public class DeliveryCorrectionTests
    {
        // After one of the indent's 10 pieces is delivered (booked from stock), one more chosen
        // to deliver now gives a packing list of one piece of the position's article.
        [Fact]
        public void PartialDeliveryBecomesAPackingList()
        {
            var indent = PackingListTests.NewSavedIndent();
            Lieferschein.CreateFromPackingList(DeliveryNoteTests.NewSavedPackingList(indent).PrimaryId).Save();
            var partial = DeliveryCorrectionFactory.CreateDeliveryCorrectionPartialMainObject(indent.IndentId);
            var position = Assert.Single(partial.DeliveryCorrectionPartialPositions);
            Assert.Equal(10m, position.IndentQuantity.Amount);
            Assert.Equal(1m, position.DeliveredQuantity.Amount);
            position.QuantityToDeliverNow = position.IndentQuantity.CreateNewWithAmount(1);

            var packing = DeliveryCorrectionFactory.CreateDeliveryCorrectionPackingMainObject(partial);
            var packingList = DeliveryCorrectionFactory.CreatePackingList(packing).Save();
            var packed = Assert.Single(packingList.PackingListPositions);
            Assert.Equal(position.LinkArticleColorSizeId, packed.LinkArticleColorSizeId);
            Assert.Equal(1m, packed.DeliveryQuantity.Amount);
        }
    }
}
