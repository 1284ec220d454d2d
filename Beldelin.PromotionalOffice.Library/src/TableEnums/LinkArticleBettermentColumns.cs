/*
 * Declares three constants: ArticleId 0, BettermentArticleId 1 and Quantity 2.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum LinkArticleBettermentColumns
    {
        ArticleId,
        BettermentArticleId,
        Quantity,
    }
}
