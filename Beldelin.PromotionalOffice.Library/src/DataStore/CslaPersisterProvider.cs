/*
 * Builds persisters for a data store session. The string overload picks one by name and the
 * generic overload picks one by the requested type. Both hand the session to a new
 * CslaUserPersister or throw InvalidOperationException.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;

using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.DataStore
{
    internal class CslaPersisterProvider : IPersisterProvider
    {
        #region Implementation of IPersisterProvider

        public IPersister CreatePersister(string persisterName, IDataStoreSession dataStoreSession)
        {
            Guard.IsNotNull(persisterName, "persisterName");
            switch (persisterName)
            {
                // Only the exact, case-sensitive name "User" is recognised; any other name,
                // including an empty one, reaches the default branch.
                case "User":
                    return new CslaUserPersister(dataStoreSession);
                default:
                    throw new InvalidOperationException("No Persister found.");
            }
        }

        /// <summary>
        /// Returns the user persister when T is a type that the user persister implements;
        /// every other T throws.
        /// </summary>
        public T CreatePersister<T>(string persisterName, IDataStoreSession dataStoreSession) where T : IPersister
        {
            // T is accepted when a CslaUserPersister can be assigned to it, so T = IPersister or
            // IUserPersister succeeds; persisterName plays no part in this choice.
            if (typeof(T).IsAssignableFrom(typeof(CslaUserPersister)))
                return (T)(IPersister)(new CslaUserPersister(dataStoreSession));
            throw new InvalidOperationException("Not supplier type");
        }

        #endregion
    }
}
