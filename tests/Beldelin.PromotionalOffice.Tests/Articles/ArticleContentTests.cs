using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // C9: a variant's links and the texts of a further language are saved with the article and read
    // back; an article that was not imported has no import source.
    public class ArticleContentTests
    {
        public ArticleContentTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [Fact]
        public void LinksAndTextsOfAnotherLanguageAreSaved()
        {
            var article = Article.NewArticle();
            article.SetNewMainSupplier(ArticleTests.NewSupplierId());
            article.ArticleNumber = ArticleTests.UniqueNumber("Z-");
            var link = article.ArticleColorSizes[0].Links.AddNew();
            link.LinkName = "Data sheet";
            link.LinkString = "https://example.org/sheet.pdf";
            var english = Language.GetLanguage("en");
            article.AddArticleText(english);
            article.ArticleTexts.Get(ArticleTextType.ArticleDescription, english).Value = "A sturdy bag";
            Assert.Throws<System.InvalidOperationException>(() => article.AddArticleText(english));
            article = article.Save();

            var loaded = Assert.Single(article.ArticleColorSizes[0].Links);
            Assert.Equal("Data sheet", loaded.LinkName);
            Assert.Equal("https://example.org/sheet.pdf", loaded.LinkString);
            Assert.Equal("A sturdy bag", article.ArticleTexts.GetArticleText(ArticleTextType.ArticleDescription, english));
            Assert.Contains(english, article.ArticleTexts.AvailableLanguages);

            article.RemoveArticleText(english);
            article = article.Save();
            Assert.DoesNotContain(english, article.ArticleTexts.AvailableLanguages);
            Assert.Null(Article.GetImportSource(article.ArticleId));
        }
    }
}
