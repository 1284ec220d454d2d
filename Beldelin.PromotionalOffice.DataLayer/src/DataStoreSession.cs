using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Defines the <see cref="DataStoreSession"/> class - which will be used to provide access to persisters.
    /// </summary>
    public abstract class DataStoreSession : IDataStoreSession, IDisposable
    {
        private readonly IPersisterProvider  _persisterProvider;
        private readonly IDataStoreSessionContext _sessionContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataStoreSession" /> class.
        /// </summary>
        /// <param name="sessionContext">The session context.</param>
        /// <param name="persisterProvider">The Persister Provider.</param>
        /// <exception cref="ArgumentNullException">
        ///         dataStoreSessionContext 
        ///         or
        ///         persisterProvider 
        /// </exception>
        protected DataStoreSession(IDataStoreSessionContext sessionContext, IPersisterProvider persisterProvider)
        {
            Guard.IsNotNull(sessionContext, "sessionContext");
            Guard.IsNotNull(persisterProvider, "persisterProvider");

            _persisterProvider = persisterProvider;
            _sessionContext = sessionContext;
            _sessionContext.SetConnection(this);
        }

        public IPersister GetPersister(string persisterName)
        {
            return CreatePersister(persisterName);
        }

        /// <summary>
        /// Gets or Sets the session context.
        /// </summary>
        /// <value>The session context.</value>
        public IDataStoreSessionContext SessionContext
        {
            get { return _sessionContext; }
        }

        /// <summary>
        /// Creates the specifiy persister.
        /// </summary>
        /// <param name="persisterName">Name of the persister.</param>
        /// <returns></returns>
        private IPersister CreatePersister(string persisterName)
        {
            return _persisterProvider.CreatePersister(persisterName, this);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources held by the session.
        /// </summary>
        /// <param name="disposing"><c>true</c> when called from <see cref="Dispose()"/>; <c>false</c> when called from the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="T:DataStoreSession"/> is reclaimed by garbage collection.
        /// </summary>
        ~DataStoreSession()
        {
            #if DEBUG
            FinalizeDispose();
            #else
            Dispose(false);
            #endif
        }

        #if DEBUG
        private void FinalizeDispose()
        {
            #if TRACE
            FinalizationDebugger dbg = new FinalizationDebugger(this);
            #endif

            Dispose(false);

            #if TRACE
            dbg.Dispose();
            #endif
        }
        #endif

        #endregion
    }
}
