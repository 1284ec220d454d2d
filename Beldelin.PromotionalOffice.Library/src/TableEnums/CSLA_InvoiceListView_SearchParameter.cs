/*
 * Two parameters for the invoice list search: a filter and its parameter.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_InvoiceListView_SearchParameter
    {
        searchFilter,
        searchParameter
    }
}
