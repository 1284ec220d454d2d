namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// A persister handed out by a data-store session under a name (see IPersisterProvider).
    /// </summary>
    public interface IPersister
    {
    }
}
