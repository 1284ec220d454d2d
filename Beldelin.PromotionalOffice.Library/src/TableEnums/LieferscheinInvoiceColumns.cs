/*
 * Declares three constants: LieferscheinInvoiceId 0, LieferscheinId 1 and InvoiceId 2.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum LieferscheinInvoiceColumns
    {
        LieferscheinInvoiceId,
        LieferscheinId,
        InvoiceId,
    }
}
