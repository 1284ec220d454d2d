/*
 * Restricts contact person search to either customer contacts or supplier contacts.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments
{
    public enum ContactPersonSearchDashboardFilter
    {
        OnlyCustomerContactPersons,
        OnlySupplierContactPersons
    }
}
