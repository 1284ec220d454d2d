using Beldelin.PromotionalOffice.Library.Models.Canceling;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // Cancelling an indent's downstream documents.
    public class CancelListTests
    {
        // The cancel list of an indent holds its packing list and the delivery note below it; all
        // marked and processed, the note is cancelled first, then the packing list.
        [Fact]
        public void CancelListCancelsTheDeliveryNoteAndPackingListOfAnIndent()
        {
            var indent = PackingListTests.NewSavedIndent();
            var packingList = DeliveryNoteTests.NewSavedPackingList(indent);
            var note = Lieferschein.CreateFromPackingList(packingList.PrimaryId).Save();

            var list = CancelList.CreateList(indent.IndentId);
            list.SetAllElemtsToCancelValue(true);
            CancelList.ProcessCanceling(list);
            Assert.True(Lieferschein.GetByPrimaryId(note.PrimaryId).IsCanceled);
            Assert.True(PackingList.GetByPrimaryId(packingList.PrimaryId).IsCanceled);
        }
    }
}
