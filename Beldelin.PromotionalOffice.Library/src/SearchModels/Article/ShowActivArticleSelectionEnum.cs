/*
 * Filters articles by whether they are active. ShowOnlyActivArticles is 0, the default value.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    public enum ShowActivArticleSelectionEnum
    {
        ShowOnlyActivArticles,
        ShowOnlyNonActivArticles,
        ShowAllArticles
    }
}
