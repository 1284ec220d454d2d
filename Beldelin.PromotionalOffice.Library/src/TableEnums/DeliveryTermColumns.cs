/*
 * Declares seven constants numbered 0 to 6; after the id they follow the same order as
 * CollectiveInvoiceColumns.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum DeliveryTermColumns
    {
        DeliveryTermId,
        Show,
        Description,
        UpdateTime,
        IsBase,
        BaseId,
        TIMESTAMP,
    }
}
