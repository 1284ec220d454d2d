/*
 * Declares twelve named constants, numbered 0 to 11 in declaration order, so RelayId is 0 and
 * NewTimestamp is 11.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_RelayFutureChange_InsertParameter
    {
        RelayId,
        DateActivate,
        IsDeleted,
        TargetId,
        PrimaryReferenceTypeId,
        DBCurrencyId,
        IsSellingRelay,
        Price,
        Quantity,
        AllRoundPrice,
        NewRelayFutureChangeId,
        NewTimestamp,
    }
}
