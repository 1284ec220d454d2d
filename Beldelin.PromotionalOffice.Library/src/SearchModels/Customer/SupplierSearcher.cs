/*
 * Exposes a static entry point for supplier search that passes the parameter list straight to
 * SupplierSearcherCommand.Execute and returns its result list.
 */
using Beldelin.PromotionalOffice.Library.SearchModels.Supplier;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
    public static class SupplierSearcher
    {

        public static SupplierSearchResultList DoSearch(SupplierSearcherParameterList customerSearchParameters)
        {
            return SupplierSearcherCommand.Execute(customerSearchParameters);
        }

    }

}
