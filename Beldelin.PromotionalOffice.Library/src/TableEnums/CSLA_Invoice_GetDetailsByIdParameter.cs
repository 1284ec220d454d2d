/*
 * Declares a single member, InvoiceId, whose value 0 also makes it the enum's default.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Invoice_GetDetailsByIdParameter
    {
        InvoiceId
    }
}
