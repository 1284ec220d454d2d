/*
 * Two separate date ranges: one for invoices and one for Gutschrift entries.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_InvoiceAndGutschrift_GetByDateParameter
    {
        InvoiceStartDate,
        InvoiceEndDate,
        GutschriftStartDate,
        GutschriftEndDate
    }
}
