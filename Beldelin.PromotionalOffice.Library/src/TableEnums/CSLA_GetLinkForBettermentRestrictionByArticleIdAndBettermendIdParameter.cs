/*
 * Parameters for looking up a betterment restriction by ArticleId and BettermendId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_GetLinkForBettermentRestrictionByArticleIdAndBettermendIdParameter
    {
        ArticleId,
        BettermendId
    }
}
