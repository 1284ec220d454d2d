namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    /// <summary>
    /// A module that registers its services and views with the extension sites.
    /// </summary>
    public interface IModule
    {
        void AddServices();

        void Load();
    }
}
