using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // Delivery notes from packing lists.
    public class DeliveryNoteTests
    {
        // A saved packing list of one piece of the indent (a new one if none is given).
        internal static PackingList NewSavedPackingList(Indent indent = null)
        {
            indent = indent ?? PackingListTests.NewSavedIndent();
            var proposal = PackingListFactory.CreateFromIndent(indent.IndentId);
            var position = proposal.PackingListPositions[0];
            var one = position.IndentDeliveryQuantity.CreateNewWithAmount(1);
            position.SetQuantity(one);
            position.StorageAreaList[0].AssignedValue = one;
            return proposal.Save();
        }

        // The delivery note made from a packing list closes the list; read back (also for printing)
        // it carries the list's position. Sent from the storage location it can be cancelled, once; its list is
        // then cancelled too, as the company does not use the packing module (right None).
        [Fact]
        public void DeliveryNoteFromPackingListIsSavedReadBackAndCancelled()
        {
            var packingList = NewSavedPackingList();
            var note = Lieferschein.CreateFromPackingList(packingList.PrimaryId).Save();

            var loaded = Lieferschein.GetByPrimaryId(note.PrimaryId);
            Assert.Equal(packingList.PrimaryId, loaded.PackingListId);
            Assert.Equal(packingList.PackingListPositions[0].ArticleNumber, Assert.Single(loaded.LieferscheinPositions).ArticleNumber);
            Assert.True(PackingList.GetByPrimaryId(packingList.PrimaryId).IsClosed);
            Assert.True(Assert.Single(LieferscheinPrintingFactory.GetPrintList(new[] { note.PrimaryId })).PrintOnly);
            Assert.Equal("LieferscheinAllreadyCreated", Assert.Throws<System.InvalidOperationException>(
                () => Lieferschein.CreateFromPackingList(packingList.PrimaryId)).Message);

            Lieferschein.CancelLieferschein(note.PrimaryId);
            Assert.True(Lieferschein.GetByPrimaryId(note.PrimaryId).IsCanceled);
            Assert.Equal("AlreadyCanceled", Assert.Throws<NotCancelableException>(
                () => Lieferschein.CancelLieferschein(note.PrimaryId)).Message);
            Assert.True(PackingList.GetByPrimaryId(packingList.PrimaryId).IsCanceled);
        }

        // A finishing on a new delivery note marked for direct dispatch keeps the mark when read back.
        [Fact]
        public void FinishingKeepsItsDirectDispatchMarkAndDiscount()
        {
            var indent = PackingListTests.NewSavedIndent();
            var details = BettermentDetails.NewBettermentDetails(indent.CustomerId);
            details.BettermentTypeName = "Engraving";
            details = details.Save();
            indent.IndentPositions[0].AddNewIndentBetterment(TenderTests.NewSavedFinishing().ArticleColorSizes[0].LinkArticleColorSizeId,
                indent.AgentLanguageId, indent.TenderIndentAddress.PostAddress.Language, 9000000L, details.BettermentDetailsId, indent.StorageLocationId, "", 0m, 0m);
            var note = Lieferschein.CreateFromPackingList(NewSavedPackingList(indent.Save()).PrimaryId);
            var finishing = Assert.Single(note.LieferscheinPositions[0]._Betterments);
            finishing.DirectDispatch = true;
            finishing.SellingPriceDiscountType = false;
            finishing.SellingPriceDiscountValue = 2.5m;

            note = Lieferschein.GetByPrimaryId(note.Save().PrimaryId);
            finishing = Assert.Single(note.LieferscheinPositions[0]._Betterments);
            Assert.True(finishing.DirectDispatch);
            Assert.False(finishing.SellingPriceDiscountType);
            Assert.Equal(2.5m, finishing.SellingPriceDiscountValue);
        }
    }
}
