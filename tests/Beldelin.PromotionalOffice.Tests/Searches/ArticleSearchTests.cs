using System;
using System.Globalization;
using Beldelin.PromotionalOffice.Library.SearchModels;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Start;
using Unity;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Searches
{
    // The article search over the own database; the catalogue source needs an importer the
    // program hands in (none here).
    public class ArticleSearchTests
    {
        [Fact]
        public void ArticleIsFoundByNumberAndNameInTheOwnDatabase()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            string number = ArticleTests.UniqueNumber("AS-"), name = ArticleTests.UniqueNumber("Search pen ");
            var article = ArticleTests.NewSavedArticle(number, name);

            var found = Assert.Single(ArticleSearchResultList.Search(ArticleSearchArgument.CreateNonRestricted(number, ShowActivArticleSelectionEnum.ShowAllArticles)));
            Assert.Equal(article.ArticleId, found.ArticleId);
            Assert.Equal(name, found.ArticleName1);
            Assert.Equal(ArticleOverviewItemSource.PromotionalOffice, found.ItemSource);
            Assert.Equal(article.ArticleId, Assert.Single(ArticleSearchResultList.Search(ArticleSearchArgument.CreateNonRestricted(name, ShowActivArticleSelectionEnum.ShowAllArticles))).ArticleId);
        }

        // Without the company right the catalogue filter is not offered; chosen anyway, the search
        // finds no importer and fails as a search error.
        [Fact]
        public void CatalogueSourceIsNotOfferedAndFailsWithoutItsImporter()
        {
            ClientStart.SignIn();
            Assert.DoesNotContain(ArticleSearchArgument.CreateNonRestricted().FilterList, f => f.FilterName == "ArticleFilterOption_PromotionalContent");
            var argument = ArticleSearchArgument.CreatePromotionalContentRestricted();
            argument.SearchString = "pen";
            var error = Assert.Throws<SearchException>(() => ArticleSearchResultList.Search(argument));
            Assert.IsType<ResolutionFailedException>(error.InnerException);
        }
    }
}
