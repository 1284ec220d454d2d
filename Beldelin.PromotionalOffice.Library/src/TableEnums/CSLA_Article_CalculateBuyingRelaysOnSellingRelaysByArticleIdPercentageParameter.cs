/*
 * Parameters for deriving an article's buying relays from its selling relays by a percentage.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Article_CalculateBuyingRelaysOnSellingRelaysByArticleIdPercentageParameter
    {
        ArticleId,
        Percentage
    }
}
