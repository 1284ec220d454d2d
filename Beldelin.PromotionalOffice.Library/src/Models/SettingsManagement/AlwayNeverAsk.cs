/*
 * Three-way setting choice. Always is 0, so an unset value defaults to Always.
 */
namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    public enum AlwayNeverAsk
    {
        Always,
        Never,
        Ask
    }
}
