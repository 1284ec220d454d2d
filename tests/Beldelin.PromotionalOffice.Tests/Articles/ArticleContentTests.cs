using System;
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Import;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // A variant's links and the texts of a further language are saved with the article and read
    // back; an article that was not imported has no import source, an imported one is found by it.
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

        // An import source and external id are set on an article, read back and found again; the
        // same pair is refused for a second article, and a source without external id is refused.
        [Fact]
        public void ImportSourceIsSetFoundAndNotGivenTwice()
        {
            var source = ImportSourceEdit.CreateNew();
            source.Name = "I" + Guid.NewGuid().ToString("N").Substring(0, 8);
            source = source.Save();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("I-"), "Pen");
            var other = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("I-"), "Pen");
            string externId = Guid.NewGuid().ToString("N");

            Article.SetImportSource(article.ArticleId, source.Name, externId);
            var details = Article.GetImportSource(article.ArticleId);
            Assert.Equal(source.Id, details.ImportSource.ImportSourceId);
            Assert.Equal(externId, details.ImportSource.ExternId);
            Assert.Equal(article.ArticleId, Article.GetArticleId(source, externId));
            Assert.Equal(-1, Article.GetArticleId(source, "none"));

            Assert.ThrowsAny<Exception>(() => Article.SetImportSource(other.ArticleId, source.Name, externId));
            Assert.Null(Article.GetImportSource(other.ArticleId));
            Assert.Throws<InvalidOperationException>(() => Article.SetImportSource(other.ArticleId, source.Name, ""));
        }
    
        // A picture is a file of the file store linked to the article (adding one needs the host's
        // file system); a linked picture is loaded with the article and removed from it.
        [Fact]
        public void LinkedPictureIsLoadedAndRemoved()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("B-"), "Cup");
            var pictureId = Guid.NewGuid();
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.Connection.CreateCommand())
            {
                cmd.CommandText = "INSERT INTO TreeNode (TreeNodeId, NodeType, Name, CreatedAt) VALUES (@PictureId, 2, 'cup.png', NOW()); INSERT INTO ArticlePicture (ArticleId, PictureId) VALUES (@ArticleId, @PictureId)";
                cmd.Parameters.AddWithValue("@PictureId", pictureId);
                cmd.Parameters.AddWithValue("@ArticleId", article.ArticleId);
                cmd.ExecuteNonQuery();
            }

            article = Article.GetArticle(article.ArticleId);
            Assert.Equal(1, article.ArticlePictures.Count);
            Assert.Equal("cup.png", article.ArticlePictures[0].Name);
            article.RemoveArticlePicture(pictureId);
            article = article.Save();
            Assert.Equal(0, article.ArticlePictures.Count);
        }
    }
}
