/*
 * Enumerates five update parameters; LinkForBettermentRestrictionId is 0 here but 3 in the insert
 * enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkForBettermentRestriction_UpdateParameter
    {
        LinkForBettermentRestrictionId,
        ArticleId,
        BettermentId,
        Timestamp,
        NewTimestamp
    }
}
