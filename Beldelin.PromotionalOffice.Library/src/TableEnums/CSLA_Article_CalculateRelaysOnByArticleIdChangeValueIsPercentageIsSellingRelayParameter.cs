/*
 * Parameters for changing an article's relays by ChangeValue. One flag says whether the value is a
 * percentage; the other says whether selling relays are meant.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Article_CalculateRelaysOnByArticleIdChangeValueIsPercentageIsSellingRelayParameter
    {
        ArticleId,
        ChangeValue,
        IsPercentage,
        IsSellingRelay
    }
}
