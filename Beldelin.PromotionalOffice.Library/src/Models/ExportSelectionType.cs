/*
 * Export selection scope: supplier, product group or product.
 */
namespace Beldelin.PromotionalOffice.Library.Models
{
    public enum ExportSelectionType
    {
        Supplier,
        ProductGroup,
        Product
    }
}
