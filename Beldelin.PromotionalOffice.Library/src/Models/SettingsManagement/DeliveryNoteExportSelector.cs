/*
 * Delivery-note export targets. VLog is value 0 and therefore the default choice.
 */
namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    public enum DeliveryNoteExportSelector
    {
        VLog,
        Easylog,
        DHLIntraship,
    }
}
