/*
 * Three-way filter for delivery notes at production suppliers: hide them, show only them, or show
 * both.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote
{
    public enum ShowDeliveryNotesAtProductionSuppliersEnum
    {
        HideDeliveryNotesAtProductionSuppliers,
        ShowOnlyDeliveryNotesAtProductionSuppliers,
        ShowDeliveryNotesAtAndNotAtProductionSuppliers,
    }
}
