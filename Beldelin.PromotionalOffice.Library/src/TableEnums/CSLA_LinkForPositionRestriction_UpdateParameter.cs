/*
 * Enumerates six update parameters; LinkForPositionRestrictionId is 0 here but 4 in the insert
 * enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkForPositionRestriction_UpdateParameter
    {
        LinkForPositionRestrictionId,
        LinkForBettermentRestrictionId,
        LacsId,
        PositionId,
        Timestamp,
        NewTimestamp
    }
}
