/*
 * Holds article search results for the searcher: either a result list handed to the base, or an
 * empty result when a filter matches nothing.
 */
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
  internal class PromotionalOfficeArticleSearchResult : ArticleSearchResult
  {
    public PromotionalOfficeArticleSearchResult(ArticleSearchResultList execute) : base(execute)
    {

    }

      public PromotionalOfficeArticleSearchResult()
      {
          
      }
  }
}
