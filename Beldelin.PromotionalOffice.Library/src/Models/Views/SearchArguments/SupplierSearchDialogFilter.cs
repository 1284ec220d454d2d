/*
 * Restricts supplier search to either active suppliers or non-active suppliers.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments
{
    public enum SupplierSearchDialogFilter
    {
        OnlyActiveSupplier,
        OnlyNonActiveSupplier
    }
}
