/*
 * Static helpers that look up the bus from the application context on each call and pass messages
 * on to it. The sequence overload of Publish copies the sequence into an array before publishing
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Rhino.ServiceBus;

namespace Beldelin.PromotionalOffice.ServiceBus
{
    public static class ServiceBusHelper
    {


        public static void Publish<T>(IEnumerable<T> serviceBusMessage)
        {
            IServiceBus bus = GetService();
            bus.Publish(serviceBusMessage.ToArray());
        }


        public static void Publish<T>(T serviceBusMessage)
        {
            IServiceBus bus = GetService();
            bus.Publish(serviceBusMessage);
        }
        public static void Notify<T>(T serviceBusMessage)
        {
            IServiceBus bus = GetService();
            bus.Notify(serviceBusMessage);
        }

        public static void Send<T>(IEnumerable<T> serviceBusMessages)
        {

        }

        /// <summary>
        /// The bus is looked up on every call rather than cached, so each call uses whatever
        /// instance the context holds at that moment.
        /// </summary>
        private static IServiceBus GetService()
        {
            return DefaultApplicationContext.Current.GetService<IServiceBus>();
        }
    }
}
