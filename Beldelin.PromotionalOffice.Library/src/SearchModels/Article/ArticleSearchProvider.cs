/*
 * Maps an ArticleSearchProviders value to an IArticleSearcher and holds result wrappers for
 * article searches. The PromotionalContent searcher wraps the search text in % wildcards, fetches
 * the "PromotionalContent" import adapter, and searches with the current user's language and the
 * country of storage location 1. It then wraps the returned rows in an ArticleSearchResultList.
 * ArticleSearchResult is the shared base: it holds that list, or an empty one when no list is
 * given.
 */
using System;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;
using Beldelin.PromotionalOffice.Common.Security;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    internal static class ArticleSearchProvider
    {
        public static IArticleSearcher GetSearchProvider(ArticleSearchProviders providers)
        {
            switch (providers)
            {
                case ArticleSearchProviders.PromotionalOfficeDatabase:
                    return new PromotionalOfficeArticleSearcher();
                case ArticleSearchProviders.PromotionalContent:
                    return new PromotionalContentArticleSearcher();
                default:
                    // Any enum value other than the two handled cases throws, and the parameter
                    // name "providers" is reported.
                    throw new ArgumentOutOfRangeException("providers", "No Article Search Provider Available");
            }
        }
               
    }

    class PromotionalContentArticleSearcher : IArticleSearcher
    {
        public IArticleSearchResult Search(ArticleSearchArgument searchArgument)
        {
            var searchFor = searchArgument.SearchString;

            // Makes the search a contains-match: "pen" becomes "%pen%", "%pen" becomes "%pen%",
            // and "%pen%" stays unchanged. An empty string becomes "%", which already ends with %,
            // so it stays "%".
            if (!searchFor.StartsWith("%"))
            {
                searchFor = string.Format("%{0}", searchFor);
            }

            if (!searchFor.EndsWith("%"))
            {
                searchFor = string.Format("{0}%", searchFor);
            }

            var searchProvider = POServiceProvider.GetService<IArticleImporterDataAdapter>("PromotionalContent");

            // The language comes from the signed-in principal. The country comes from the address
            // of storage location 1, read on the server and cast to Common.Country.
            var result = searchProvider.SearchArticle(searchFor, PromotionalOfficePrincipalBase.User.Language, (Common.Country)Models.StockManagement.StorageLocation.GetStorageLocationOnServer(1).Address.CountryId);
           
            return new PromotionalContentArticleSearchResult(ArticleSearchResultList.CreateFromPromotionalContentSearch(result, ArticleOverviewItemSource.PromotionalContent));
        }
    }

    abstract class ArticleSearchResult : IArticleSearchResult
    {
        private ArticleSearchResultList _result;

        protected ArticleSearchResult()
        {
            // With no list given, the result starts as a new empty list.
            _result = ArticleSearchResultList.CreateNew();            
        }

        protected ArticleSearchResult(ArticleSearchResultList searchResult)
        {
            _result = searchResult;
        }

        public ArticleSearchResultList Result
        {
            get { return _result; }
        }
    }

    class DataAggregationArticleSearchResult : ArticleSearchResult
    {
        public DataAggregationArticleSearchResult(ArticleSearchResultList searchResult)
            : base(searchResult)
        {

        }
    }
}
