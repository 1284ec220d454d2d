using System;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Carries the tenant Guid and is bound to exactly one session.
    /// </summary>
    public class DefaultDataStoreContext : IDataStoreSessionContext
    {
        private readonly Guid _companyId;
        private IDataStoreSession _session;

        public DefaultDataStoreContext(Guid databaseId)
        {
            _companyId = databaseId;
        }

        /// <summary>
        /// Gets the company id which is set in this context
        /// </summary>
        /// <value>The company id.</value>
        public Guid CompanyId
        {
            get { return _companyId; }
        }

        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>The session.</value>
        public IDataStoreSession Session
        {
            get { return _session; }
        }

        /// <summary>
        /// Sets the connection.
        /// </summary>
        /// <param name="dataStoreSession">The data store session.</param>
        /// <exception cref="System.InvalidOperationException">Connection already set.</exception>
        public void SetConnection(IDataStoreSession dataStoreSession)
        {
            // A context can be attached only once. DataStoreSession calls SetConnection from its
            // constructor, so reusing a context for a second session throws.
            if (_session != null)
            {
                throw new InvalidOperationException("Connection already set.");
            }
            _session = dataStoreSession;
        }
    }
}
