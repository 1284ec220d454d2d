/*
 * Declares five constants numbered 0 to 4, from LacsId to NewTimestamp.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StockPrice_InsertParameter
    {
        LacsId,
        StockPrice,
        Date,
        NewStockPriceId,
        NewTimestamp,
    }
}
