/*
 * Declares seven constants numbered 0 to 6, from CollectiveInvoiceId through TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CollectiveInvoiceColumns
    {
        CollectiveInvoiceId,
        Show,
        Description,
        UpdateTime,
        IsBase,
        BaseId,
        TIMESTAMP,
    }
}
