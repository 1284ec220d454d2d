/*
 * Internal searcher contract: takes an ArticleSearchArgument and returns an IArticleSearchResult.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    internal interface IArticleSearcher
    {
        IArticleSearchResult Search(ArticleSearchArgument searchArgument);
    }
}
