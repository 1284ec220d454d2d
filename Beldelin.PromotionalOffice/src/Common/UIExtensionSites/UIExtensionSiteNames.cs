/*
 * Holds string names of UI extension sites, here only MainMenu.
 */
namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    public class UIExtensionSiteNames
    {
        public const string MainMenu = "MainMenu";
    }
}
