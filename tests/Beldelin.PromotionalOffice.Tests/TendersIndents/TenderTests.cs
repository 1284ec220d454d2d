using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Start;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    // D1: a new tender takes its defaults, is saved (publishing TenderCreatedEvent), read back as the
    // latest revision, changed and saved again (TenderUpdatedEvent).
    public class TenderTests
    {
        private class TenderEventConsumer : ConsumerOf<TenderCreatedEvent>, ConsumerOf<TenderUpdatedEvent>
        {
            public readonly List<long> Created = new List<long>();
            public readonly List<long> Updated = new List<long>();
            public void Consume(TenderCreatedEvent message) { Created.Add(message.PriId); }
            public void Consume(TenderUpdatedEvent message) { Updated.Add(message.PriId); }
        }

        internal static Tender NewSavableTender()
        {
            var dispatchType = DispatchTypeEdit.CreateNew();
            dispatchType.Show = "Post";
            dispatchType.Description = "Parcel post";
            dispatchType = dispatchType.Save();

            var customer = Customer.NewCustomer();
            customer.Name = "Tender customer " + Guid.NewGuid().ToString("N").Substring(0, 10);
            customer.MainPostAddress.City = "Berlin";
            customer.ContactPersons[0].LastName = "Miller";
            customer = customer.Save();

            var tender = Tender.NewTender();
            tender.SetCustomer(customer.CustomerId);
            tender.TenderCategoriesId = 1;
            tender.DispatchTypeId = dispatchType.DispatchTypeId;
            tender.NumberRangeId = Guid.NewGuid();
            return tender;
        }

        [Fact]
        public void TenderIsSavedReadAsLatestAndUpdated()
        {
            ClientStart.SignIn();
            var consumer = new TenderEventConsumer();
            ClientStart.Bus.AddInstanceSubscription(consumer);

            var tender = NewSavableTender();
            Assert.Equal(1L, tender.CreatorId);
            string reference = "Job " + Guid.NewGuid().ToString("N").Substring(0, 10);
            tender.JobReference = reference;
            tender = tender.Save();
            Assert.Contains(tender.TenderId, consumer.Created);

            var loaded = Tender.GetLatestTender(tender.TenderId);
            Assert.Equal(tender.TenderId, loaded.TenderId);
            Assert.Equal(reference, loaded.JobReference);
            Assert.Equal(tender.TenderNumber, loaded.TenderNumber);
            Assert.Equal("Administrator", loaded.CreatorFirstName);

            loaded.ContactNotice = "call back";
            loaded = loaded.Save();
            Assert.Contains(loaded.TenderId, consumer.Updated);
            Assert.Equal("call back", Tender.GetLatestTender(tender.TenderId).ContactNotice);
        }
    }
}
