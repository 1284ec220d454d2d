/*
 * Names the two entity kinds: customer and supplier.
 */
namespace Beldelin.PromotionalOffice.Module.WordExport
{
    public enum WordExportItem
    {
        Customer,
        Supplier
    }
}
