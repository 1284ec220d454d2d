/*
 * Where an article overview item came from. PromotionalOffice is value 0.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    public enum ArticleOverviewItemSource
    {
        PromotionalOffice,
        PromotionalContent,
    }
}
