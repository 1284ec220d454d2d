/*
 * Checks a sales tax id from the given parameters and returns the response.
 */
using Beldelin.PromotionalOffice.TaxModule.Contract;

namespace Beldelin.PromotionalOffice.Module.Tax
{
    public interface ISalesTaxIdCheck
    {
        ReturnSalesTaxRequest SalesTaxIdCheck(GetSalesTaxParam taxParam);
    }
}
