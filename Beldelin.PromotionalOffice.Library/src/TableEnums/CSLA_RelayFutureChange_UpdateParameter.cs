/*
 * Declares eleven constants valued 0 to 10; the order differs from the insert enum, so a shared
 * name can carry another number, e.g. RelayId is 3 here.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_RelayFutureChange_UpdateParameter
    {
        RelayFutureChangeId,
        DateActivate,
        IsDeleted,
        RelayId,
        Timestamp,
        DBCurrencyId,
        IsSellingRelay,
        Price,
        Quantity,
        AllRoundPrice,
        NewTimestamp,
    }
}
