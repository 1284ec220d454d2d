/*
 * Declares a single constant, StockPrice, with underlying value 0.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_TenderPosition_InsertParameter
    {
        StockPrice,
    }
}
