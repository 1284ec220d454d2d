/*
 * A private consumer records every TenderCreatedEvent it gets and the ambient transaction it ran
 * under; the test subscribes it to ClientStart's bus and publishes inside a TransactionScope that
 * is never completed.
 */
using System.Collections.Generic;
using System.Transactions;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Start;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.ServiceBus
{
    // An event published through ServiceBusHelper reaches its consumer on the client's bus;
    // TransactionalMessageModule keeps the consumer outside the publisher's transaction.
    public class ServiceBusTests
    {
        private class TenderCreatedConsumer : ConsumerOf<TenderCreatedEvent>
        {
            public readonly List<TenderCreatedEvent> Received = new List<TenderCreatedEvent>();
            /// <summary>
            /// Set by Consume; null means the consumer ran with no ambient transaction.
            /// </summary>
            public Transaction TransactionWhileConsuming;

            public void Consume(TenderCreatedEvent message)
            {
                Received.Add(message);
                TransactionWhileConsuming = Transaction.Current;
            }
        }

        [Fact]
        public void PublishedEventReachesItsConsumer()
        {
            var consumer = new TenderCreatedConsumer();
            ClientStart.Bus.AddInstanceSubscription(consumer);

            // The scope is disposed without Complete, so it rolls back, yet the event is still
            // expected afterwards.
            using (new TransactionScope())
            {
                ServiceBusHelper.Publish(new TenderCreatedEvent { PriId = 42, DatabaseIdentifier = ClientStart.DatabaseIdentifier });
                // The publisher does have a transaction, but the consumer did not see one.
                Assert.Null(consumer.TransactionWhileConsuming);
                Assert.NotNull(Transaction.Current);
            }
            // Exactly one event arrived, and it carries the PriId that was published.
            Assert.Equal(42, Assert.Single(consumer.Received).PriId);
        }
    }
}
