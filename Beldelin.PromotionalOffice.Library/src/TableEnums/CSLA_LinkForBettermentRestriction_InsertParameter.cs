/*
 * Lists four insert parameters: ArticleId is 0, BettermentId is 1, Timestamp is 2 and
 * LinkForBettermentRestrictionId is 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkForBettermentRestriction_InsertParameter
    {
        ArticleId,
        BettermentId,
        Timestamp,
        LinkForBettermentRestrictionId
    }
}
