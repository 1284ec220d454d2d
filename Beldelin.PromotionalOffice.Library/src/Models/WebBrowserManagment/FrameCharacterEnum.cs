/*
 * Roles a frame can be tagged with. Nothing is value 0 and the default.
 */
namespace Beldelin.PromotionalOffice.Library.Models.WebBrowserManagment
{
    public enum FrameCharacterEnum
    {
        Nothing,
        distributor,
        Suche,
    }
}
