// Replacement for ACorns.WCF.DynamicClientProxy written for this project: WCFClientProxy<T> hands on to
// System.ServiceModel's ChannelFactory<T>, one factory kept per configured endpoint name.
using System.Collections.Concurrent;
using System.ServiceModel;

namespace ACorns.WCF.DynamicClientProxy
{
    public static class WCFClientProxy<TInterface> where TInterface : class
    {
        private static readonly ConcurrentDictionary<string, ChannelFactory<TInterface>> factories =
            new ConcurrentDictionary<string, ChannelFactory<TInterface>>();

        /// <summary>
        /// Reuses the endpoint's channel factory and opens a new channel from it; the channel is
        /// disposable, and disposing it closes only that channel.
        /// </summary>
        public static TInterface GetReusableInstance(string endpointConfigurationName)
        {
            ChannelFactory<TInterface> factory = factories.GetOrAdd(endpointConfigurationName, name => new ChannelFactory<TInterface>(name));
            return factory.CreateChannel();
        }
    }
}
