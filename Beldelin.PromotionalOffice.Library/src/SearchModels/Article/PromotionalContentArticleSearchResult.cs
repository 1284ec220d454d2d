/*
 * Wraps an article search result list as an ArticleSearchResult by handing it to the base
 * constructor, adding nothing of its own.
 */
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
  internal class PromotionalContentArticleSearchResult : ArticleSearchResult
  {
    public PromotionalContentArticleSearchResult(ArticleSearchResultList createFromPromotionalContentSearch)
      : base(createFromPromotionalContentSearch)
    {
    }
  }
}
