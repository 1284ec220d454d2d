/*
 * Every test works on articles it creates with unique numbers and checks the outcome by loading
 * them again from the database. Two tests write rows directly with SQL to put the data into a
 * state the test needs, such as a temporary article holding an own number another article already
 * has, and then see how the later step reacts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // Articles are copied, switched inactive (and asked for their active state), numbered from
    // their product group on save, refused when their own number is taken, deleted, and converted
    // from temporary articles.
    public class ArticleMaintenanceTests
    {
        public ArticleMaintenanceTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [Fact]
        public void ArticleIsCopiedWithoutOwnNumberAndSwitchedInactive()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("C-"), "Mug");

            // Copy returns the new article's id, not an object, so the copy is loaded by that id.
            var copy = Article.GetArticle(Article.Copy(article.ArticleId));
            Assert.NotEqual(article.ArticleId, copy.ArticleId);
            // The copy gets an empty own number, as own numbers must be unique (a taken one is
            // refused below), while the name, main supplier and supplier number are carried over.
            Assert.Equal(string.Empty, copy.MyArticleNumber);
            Assert.True(copy.HadToBeSaved);
            Assert.Equal("Mug", copy.ArticleTexts.GetArticleText(ArticleTextType.ArticleName, Language.DefaultLanguage));
            Assert.Equal(article.MainSupplier.SupplierId, copy.MainSupplier.SupplierId);
            Assert.Equal(article.ArticleNumber, copy.ArticleNumber);
            // The variant is copied as a new row with its own id.
            Assert.NotEqual(article.ArticleColorSizes[0].LinkArticleColorSizeId, Assert.Single(copy.ArticleColorSizes).LinkArticleColorSizeId);

            Article.SetArticleIdListState(new List<long> { article.ArticleId }, false);
            long lacsId = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            // The active info is asked per variant id and per supplier id. Switching the article
            // off changes only the article flag: its variant stays enabled, its supplier stays
            // active and the copy stays active.
            var info = Article.GetArticleActiveInfo(new List<long> { lacsId }, new List<long> { article.MainSupplier.SupplierId });
            Assert.False(info.GetByLinkArticleColorSizeId(lacsId).ArticleIsActive);
            Assert.True(info.GetByLinkArticleColorSizeId(lacsId).ColorSizeIsEnabled);
            Assert.True(info.GetBySupplierId(article.MainSupplier.SupplierId).SupplierIsActive);
            Assert.False(Article.GetArticle(article.ArticleId).IsActive);
            Assert.True(Article.GetArticle(copy.ArticleId).IsActive);
        }

        [Fact]
        public void OwnNumberIsGeneratedFromTheProductGroupOnSave()
        {
            var group = ProductGroupEdit.CreateNew();
            group.Show = "G" + Guid.NewGuid().ToString("N").Substring(0, 8);
            group.Description = "Pens";
            group = group.Save();

            for (int counter = 1; counter <= 2; counter++)
            {
                var article = Article.NewArticle();
                article.SetNewMainSupplier(ArticleTests.NewSupplierId());
                article.ArticleNumber = ArticleTests.UniqueNumber("S-");
                article.AddArticleGroup(group);
                article.GenerateMyArticleNumberOnSave = true;
                // Before the save the own number only shows the group code with the placeholder
                // {XXXX}. The save replaces it with a four-digit counter of that group, so with a
                // new group the first article gets code.0001 and the second code.0002.
                Assert.Equal(group.Show + ".{XXXX}", article.MyArticleNumber);
                article = article.Save();
                Assert.Equal(group.Show + ".000" + counter, article.MyArticleNumber);
                Assert.Equal(group.ArticleGroupId, Assert.Single(article.ArticleGroups).ArticleGroupId);
            }
        }

        [Fact]
        public void ArticleWithATakenOwnNumberIsRefused()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("D-"), "Cap");

            // NewSavedArticle gives the article the supplier number as its own number too, so
            // reusing the first article's own number makes the save fail validation.
            Assert.Throws<Csla.Rules.ValidationException>(() => ArticleTests.NewSavedArticle(article.MyArticleNumber, "Other cap"));
        }

        [Fact]
        public void ArticlesFoundBySearchAreDeleted()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("E-"), "Umbrella");
            var argument = ArticleSearchArgument.CreateNonRestricted();
            argument.SearchString = article.MyArticleNumber;
            // The own number is unique, so an unrestricted search for it yields exactly this
            // article.
            var found = Assert.Single(ArticleSearchResultList.Search(argument));
            Assert.Equal(article.ArticleId, found.ArticleId);

            Article.DeleteArticles(new[] { found });

            Assert.Empty(ArticleSearchResultList.Search(argument));
            // Any exception is accepted, as the test only checks that the deleted article can no
            // longer be loaded.
            Assert.ThrowsAny<System.Exception>(() => Article.GetArticle(article.ArticleId));
        }

        // A temporary article is made a normal one; one whose own number another article has is
        // left temporary.
        [Fact]
        public void TemporaryArticleIsConvertedUnlessItsOwnNumberIsTaken()
        {
            var taken = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("T-"), "Bag");
            var articles = new Article[2];
            for (int i = 0; i < 2; i++)
            {
                var article = Article.NewArticle();
                article.SetNewMainSupplier(ArticleTests.NewSupplierId());
                article.ArticleNumber = ArticleTests.UniqueNumber("T-");
                article.IsTemp = true;
                articles[i] = article.Save();
                // Saving with IsTemp set keeps the article temporary.
                Assert.True(articles[i].IsTemp);
            }
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.Connection.CreateCommand())
            {
                // The taken own number is written straight into the second temporary article with
                // SQL, so its conversion meets an existing duplicate.
                cmd.CommandText = "UPDATE Article SET MyArticleNumber = @Number WHERE ArticleId = @ArticleId";
                cmd.Parameters.AddWithValue("@Number", taken.MyArticleNumber);
                cmd.Parameters.AddWithValue("@ArticleId", articles[1].ArticleId);
                cmd.ExecuteNonQuery();
            }

            Assert.True(Article.ConvertTempArticle(articles[0].ArticleId).Success);
            Assert.False(Article.GetArticle(articles[0].ArticleId).IsTemp);
            var refused = Article.ConvertTempArticle(articles[1].ArticleId);
            Assert.False(refused.Success);
            // A refused conversion reports through Success and an error key instead of throwing,
            // and the article stays temporary.
            Assert.Equal("DuplicateMyArticleNotAllowed", refused.Error);
            Assert.True(Article.GetArticle(articles[1].ArticleId).IsTemp);
        }
    }
}
