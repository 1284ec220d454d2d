/*
 * A disposable data store session that hands out named persisters and exposes its session context.
 */
using System;

namespace Beldelin.PromotionalOffice.DataLayer
{
    public interface IDataStoreSession : IDisposable
    {
        IPersister GetPersister(string persisterName);

        IDataStoreSessionContext SessionContext { get; }
    }
}
