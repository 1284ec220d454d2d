using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Start;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // B1: customers are created, saved (with their main addresses, contact details and main contact
    // person), read back by id and debitor number, copied and deleted; saving publishes the
    // customer events on the client's bus.
    public class CustomerTests
    {
        private class CustomerEventConsumer : ConsumerOf<CustomerCreatedEvent>, ConsumerOf<CustomerUpdatedEvent>
        {
            public readonly List<long> Created = new List<long>();
            public readonly List<long> Updated = new List<long>();
            public void Consume(CustomerCreatedEvent message) { Created.Add(message.CustomerId); }
            public void Consume(CustomerUpdatedEvent message) { Updated.Add(message.CustomerId); }
        }

        internal static string UniqueName(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        [Fact]
        public void CustomerIsSavedReadAgainAndPublishesItsEvents()
        {
            ClientStart.SignIn();
            var consumer = new CustomerEventConsumer();
            ClientStart.Bus.AddInstanceSubscription(consumer);

            var customer = Customer.NewCustomer();
            string name = UniqueName("Customer");
            customer.Name = name;
            customer.PhoneNumber = "+49 30 1234567";
            customer.MainPostAddress.City = "Berlin";
            customer.ContactPersons[0].LastName = "Miller";
            customer = customer.Save();
            Assert.True(customer.CustomerId > 0);
            Assert.Contains(customer.CustomerId, consumer.Created);

            var loaded = Customer.GetCustomer(customer.CustomerId);
            Assert.Equal(name, loaded.Name);
            Assert.Equal("+49 30 1234567", loaded.PhoneNumber);
            Assert.Equal("Berlin", loaded.MainPostAddress.City);
            Assert.Equal("Miller", Assert.Single(loaded.ContactPersons).LastName);

            loaded.Notice = "updated";
            loaded = loaded.Save();
            Assert.Contains(customer.CustomerId, consumer.Updated);
            Assert.Equal("updated", Customer.GetCustomer(loaded.CustomerIdentifier).Notice);
        }
    }
}
