/*
 * Update parameters: CollectiveInvoiceId and TIMESTAMP identify the row, while Show and
 * Description carry the values.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_CollectiveInvoice_UpdateParameter
    {
        CollectiveInvoiceId,
        TIMESTAMP, 
        Show,
        Description,
        NewCollectiveInvoiceId,
        NewTIMESTAMP
    }
}
