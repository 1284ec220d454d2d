/*
 * Three-way filter for orders at production suppliers. Hiding them is value 0.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
    public enum ShowOrdersAtProductionSuppliersEnum
    {
        HideOrdersAtProductionSuppliers,
        ShowOnlyOrdersAtProductionSuppliers,
        ShowOrdersAtAndNotAtProductionSuppliers,
    }
}
