// Replacement for Rhino.ServiceBus written for this project: an in-process bus. Publish and Notify
// hand each message on the calling thread to the subscribed consumers of its type; the message
// modules see the transport's events around each delivery.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Rhino.ServiceBus.Internal;
using Rhino.ServiceBus.MessageModules;

namespace Rhino.ServiceBus.Impl
{
    public class InProcessServiceBus : IServiceBus, ITransport, IDisposable
    {
        private readonly IMessageModule[] modules;
        private readonly List<IMessageConsumer> consumers = new List<IMessageConsumer>();

        public InProcessServiceBus(params IMessageModule[] modules)
        {
            this.modules = modules;
        }

        public event Func<CurrentMessageInformation, bool> MessageArrived;
        public event Action<CurrentMessageInformation> BeforeMessageTransactionCommit;
        public event Action<CurrentMessageInformation> BeforeMessageTransactionRollback;

        /// <summary>
        /// Hands the transport and the bus to every message module.
        /// </summary>
        public void Start()
        {
            foreach (IMessageModule module in modules)
            {
                module.Init(this, this);
            }
        }

        public void AddInstanceSubscription(IMessageConsumer consumer)
        {
            lock (consumers)
            {
                consumers.Add(consumer);
            }
        }

        /// <summary>
        /// Here delivery runs synchronously and a message without consumers is silently dropped.
        /// Rhino.ServiceBus instead sends published messages through its queues to subscribed
        /// endpoints. It also throws a MessagePublicationException when a published message has no
        /// subscribers.
        /// </summary>
        public void Publish(params object[] messages)
        {
            foreach (object message in messages)
            {
                Deliver(message);
            }
        }

        public void Notify(params object[] messages)
        {
            Publish(messages);
        }

        private void Deliver(object message)
        {
            var information = new CurrentMessageInformation { MessageId = Guid.NewGuid(), Message = message };
            MessageArrived?.Invoke(information);
            try
            {
                IMessageConsumer[] subscribed;
                lock (consumers)
                {
                    subscribed = consumers.ToArray();
                }
                foreach (IMessageConsumer consumer in subscribed)
                {
                    foreach (Type consumerOf in consumer.GetType().GetInterfaces()
                        .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ConsumerOf<>)
                                    && i.GetGenericArguments()[0].IsInstanceOfType(message)))
                    {
                        try
                        {
                            consumerOf.GetMethod("Consume").Invoke(consumer, new[] { message });
                        }
                        catch (TargetInvocationException e)
                        {
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                    }
                }
            }
            catch
            {
                BeforeMessageTransactionRollback?.Invoke(information);
                throw;
            }
            BeforeMessageTransactionCommit?.Invoke(information);
        }

        /// <summary>
        /// Stops the message modules again.
        /// </summary>
        public void Dispose()
        {
            foreach (IMessageModule module in modules)
            {
                module.Stop(this, this);
            }
        }
    }
}
