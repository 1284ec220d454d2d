/*
 * Internal wrapper that gives access to the ArticleSearchResultList produced by an article search.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    internal interface IArticleSearchResult
    {
        ArticleSearchResultList Result { get; }
    }
}
