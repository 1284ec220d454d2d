/*
 * Lists four request filters in declaration order, from FromDate at 0 to Search at 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_InvoicePositionRequestParameter
    {
        FromDate,
        ToDate,
        LanguageId,
        Search
    }
}
