using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.DataLayer
{

    /// <summary>
    /// Factory for a <see cref="DataStoreSessionProviderFactory"/> Instance.
    /// </summary>
    public sealed class DataStoreSessionProviderFactory
    {
        /// <summary>
        /// Process-wide default read by Create(). Until something assigns it, it is null.
        /// </summary>
        private static IDataStoreConnectionProvider _defaultDataStoreConnectionProvider;
        private readonly IDataStoreConnectionProvider _dataStoreConnectionProvider;

        public DataStoreSessionProviderFactory(IDataStoreConnectionProvider dataStoreConnectionProvider)
        {
            // Null is accepted here and only fails when CreateSession is called.
            _dataStoreConnectionProvider = dataStoreConnectionProvider;
        }

        /// <summary>
        /// Creates an instance of <see cref="DataStoreSessionProviderFactory"/>.
        /// </summary>
        /// <returns></returns>
        public static DataStoreSessionProviderFactory Create()
        {
            // The default is read at call time. Assigning a new default later does not affect
            // factories that already exist.
            return new DataStoreSessionProviderFactory(DefaultDataStoreConnectionProvider);
        }


        public static IDataStoreConnectionProvider DefaultDataStoreConnectionProvider
        {
            get { return _defaultDataStoreConnectionProvider; }
            set { _defaultDataStoreConnectionProvider = value; }
        }

        /// <summary>
        /// Creates an instance of <see cref="DataStoreSessionProviderFactory"/>.
        /// </summary>
        /// <param name="dataStoreConnectionProvider">The data store connection provider.</param>
        /// <returns></returns>
        public static DataStoreSessionProviderFactory Create(IDataStoreConnectionProvider dataStoreConnectionProvider)
        {
            return new DataStoreSessionProviderFactory(dataStoreConnectionProvider);
        }


        /// <summary>
        /// Creates a specific <see cref="IDataStoreSession"/> over <see cref="IDataStoreConnectionProvider"/>.
        /// </summary>
        /// <returns></returns>
        public IDataStoreSession CreateSession(Guid databaseIdentifier)
        {
            return _dataStoreConnectionProvider.CreateSession(databaseIdentifier);
        }

        /// <summary>
        /// Creates a new <see cref="IDataStoreSession"/> without any settings.
        /// </summary>
        /// <returns></returns>
        public IDataStoreSession CreateSession()
        {
            return _dataStoreConnectionProvider.CreateSession();
        }

    }
}
