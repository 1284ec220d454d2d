/*
 * The mirror of the buying calculation: selling relays are derived from buying relays by
 * Percentage.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Article_CalculateSellingRelaysOnBuyingRelaysByArticleIdPercentageParameter
    {
        ArticleId,
        Percentage
    }
}
