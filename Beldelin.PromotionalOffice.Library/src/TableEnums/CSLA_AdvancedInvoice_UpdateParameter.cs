/*
 * Parameter names for updating an advanced invoice, including a NewTIMESTAMP slot.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_AdvancedInvoice_UpdateParameter
    {
        AdvancedIndentId,
        StornoInvoiceId,
        NewTIMESTAMP,
        IsClosed
    }
}
