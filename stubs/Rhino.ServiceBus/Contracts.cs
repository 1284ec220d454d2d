// Replacement for Rhino.ServiceBus written for this project: the contracts the parts use, served by
// the in-process bus in InProcessServiceBus.cs.
using System;
using Rhino.ServiceBus.Impl;
using Rhino.ServiceBus.Internal;

namespace Rhino.ServiceBus
{
    public interface IServiceBus
    {
        /// <summary>
        /// Delivers each message to the consumers subscribed to its type; a message nobody
        /// consumes is dropped.
        /// </summary>
        void Publish(params object[] messages);

        /// <summary>
        /// Delivers like Publish.
        /// </summary>
        void Notify(params object[] messages);
    }

    public interface IMessageConsumer
    {
    }

    public interface ConsumerOf<TMsg> : IMessageConsumer
    {
        void Consume(TMsg message);
    }
}

namespace Rhino.ServiceBus.Internal
{
    /// <summary>
    /// Raised around the delivery of each message: MessageArrived first, then the commit or, when a
    /// consumer failed, the rollback event.
    /// </summary>
    public interface ITransport
    {
        event Func<CurrentMessageInformation, bool> MessageArrived;
        event Action<CurrentMessageInformation> BeforeMessageTransactionCommit;
        event Action<CurrentMessageInformation> BeforeMessageTransactionRollback;
    }
}

namespace Rhino.ServiceBus.MessageModules
{
    public interface IMessageModule
    {
        void Init(ITransport transport, IServiceBus bus);
        void Stop(ITransport transport, IServiceBus bus);
    }
}

namespace Rhino.ServiceBus.Impl
{
    public class CurrentMessageInformation
    {
        public Guid MessageId { get; set; }

        public object Message { get; set; }
    }
}
