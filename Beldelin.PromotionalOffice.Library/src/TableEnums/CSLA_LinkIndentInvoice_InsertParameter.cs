/*
 * Enumerates four insert parameters, from InvoiceId at 0 to IndentCustomerText at 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkIndentInvoice_InsertParameter
    {
        InvoiceId,
        IndentId,
        NewLinkIndentInvoiceId,
        IndentCustomerText
    }
}
