using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Specifies a specialized ConnectionProvider
    /// </summary>
    public class DataStoreConnectionProvider : IDataStoreConnectionProvider
    {
        /// <summary>
        /// Wraps another provider and forwards both CreateSession calls unchanged. The wrapped
        /// provider is required and fixed at construction.
        /// </summary>
        private readonly IDataStoreConnectionProvider _connectionProvider;

        /// <summary>
        /// Init the class
        /// </summary>
        /// <param name="connectionProvider"></param>
        public DataStoreConnectionProvider(IDataStoreConnectionProvider connectionProvider)
        {
            Guard.IsNotNull(connectionProvider, "connectionProvider");
            _connectionProvider = connectionProvider;
        }

        /// <summary>
        /// initializes a new instance of <see cref="DataStoreSession"/> with a new <see cref="IDataStoreSessionContext"/> by calling the <see cref="IDataStoreConnectionProvider.CreateSession()"/>
        /// </summary>
        /// <returns></returns>
        public IDataStoreSession CreateSession()
        {
            // The returned session belongs to the caller, who disposes it.
            return _connectionProvider.CreateSession();
        }

        /// <summary>
        /// initializes a new instance of <see cref="DataStoreSession"/> with a new <see cref="IDataStoreSessionContext"/> by calling the <see cref="IDataStoreConnectionProvider.CreateSession()"/>
        /// </summary>
        /// <returns></returns>
        public IDataStoreSession CreateSession(System.Guid companyId)
        {
            // The wrapped provider decides how companyId selects the tenant database.
            return _connectionProvider.CreateSession(companyId);
        }
    }
}
