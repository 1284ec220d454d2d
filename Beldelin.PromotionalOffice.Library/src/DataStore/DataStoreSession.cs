/*
 * Hands out CslaDataStoreSession objects, each built on a new CslaPersisterProvider. The database
 * context comes from the current principal's DatabaseIdentifier or, in the overload, from a given
 * company Guid.
 */
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using System;

namespace Beldelin.PromotionalOffice.Library.DataStore
{
    internal class CslaDataStoreSession : DataStoreSession
    {
        internal CslaDataStoreSession(IDataStoreSessionContext sessionContext, IPersisterProvider persisterProvider) : base(sessionContext, persisterProvider)
        {
        }
    }

    public class CslaDataStoreConnectionProvider : IDataStoreConnectionProvider
    {
        /// <summary>
        /// These are explicit interface members, so callers must hold an
        /// IDataStoreConnectionProvider reference. This overload also needs a current user to be
        /// set.
        /// </summary>
        IDataStoreSession IDataStoreConnectionProvider.CreateSession()
        {
            return new CslaDataStoreSession(new DefaultDataStoreContext(PromotionalOfficePrincipalBase.User.DatabaseIdentifier), new CslaPersisterProvider());
        }

        IDataStoreSession IDataStoreConnectionProvider.CreateSession(Guid companyId)
        {
            return new CslaDataStoreSession(new DefaultDataStoreContext(companyId), new CslaPersisterProvider());
        }
    }
}
