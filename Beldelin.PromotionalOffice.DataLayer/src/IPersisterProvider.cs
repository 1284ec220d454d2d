/*
 * Factory contract that builds a named persister for a given data store session.
 */
namespace Beldelin.PromotionalOffice.DataLayer
{
    public interface IPersisterProvider
    {
        IPersister CreatePersister(string persisterName, IDataStoreSession dataStoreSession);
    }
}
