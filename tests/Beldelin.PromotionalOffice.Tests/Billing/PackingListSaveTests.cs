using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Start;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // F1: a packing list for an indent is saved (PackingListCreatedEvent), read back by its number
    // and cancelled.
    public class PackingListSaveTests
    {
        private class PackingListCreatedConsumer : ConsumerOf<PackingListCreatedEvent>
        {
            public readonly List<long> Created = new List<long>();
            public void Consume(PackingListCreatedEvent message) { Created.Add(message.PriId); }
        }

        [Fact]
        public void PackingListIsSavedReadBackAndCancelled()
        {
            var indent = PackingListTests.NewSavedIndent();
            var consumer = new PackingListCreatedConsumer();
            ClientStart.Bus.AddInstanceSubscription(consumer);

            var proposal = PackingListFactory.CreateFromIndent(indent.IndentId);
            // One piece is packed, taken from the position's storage area.
            var position = proposal.PackingListPositions[0];
            var one = position.IndentDeliveryQuantity.CreateNewWithAmount(1);
            position.SetQuantity(one);
            position.StorageAreaList[0].AssignedValue = one;
            var packingList = proposal.Save();
            Assert.Contains(packingList.PrimaryId, consumer.Created);

            var number = PackingList.GetByPrimaryId(packingList.PrimaryId).PackingListNumber;
            var loaded = PackingList.GetByPackingListNumber(number);
            Assert.Equal(packingList.PrimaryId, loaded.PrimaryId);
            Assert.Equal(indent.IndentId, loaded.IndentId);
            Assert.Single(loaded.PackingListPositions);

            PackingList.CancelPackingList(loaded.PrimaryId);
            Assert.True(PackingList.GetByPackingListNumber(number).IsCanceled);
        }
    }
}
