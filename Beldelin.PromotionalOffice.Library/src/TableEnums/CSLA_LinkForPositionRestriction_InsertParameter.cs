/*
 * Enumerates five insert parameters, from LinkForBettermentRestrictionId at 0 to
 * LinkForPositionRestrictionId at 4.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkForPositionRestriction_InsertParameter
    {
        LinkForBettermentRestrictionId,
        LacsId,
        PositionId,
        Timestamp,
        LinkForPositionRestrictionId
    }
}
