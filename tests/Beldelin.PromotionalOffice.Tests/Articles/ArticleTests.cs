using System;
using System.Collections.Generic;
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Start;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // An article is created with its main supplier, texts and colour/size variant, saved, read
    // back by id, by variant and by product identifier and saved again; saving publishes the article
    // events on the client's bus.
    public class ArticleTests
    {
        private class ArticleEventConsumer : ConsumerOf<ArticleCreatedEvent>, ConsumerOf<ArticleUpdatedEvent>
        {
            public readonly List<long> Created = new List<long>();
            public readonly List<long> Updated = new List<long>();
            public void Consume(ArticleCreatedEvent message) { Created.Add(message.ArticleId); }
            public void Consume(ArticleUpdatedEvent message) { Updated.Add(message.ArticleId); }
        }

        // Signed in, in a German client's culture (the default language of new articles follows it).
        public ArticleTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        internal static string UniqueNumber(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        // A supplier row as the persons part keeps it, for the article's main supplier.
        internal static long NewSupplierId()
        {
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.Connection.CreateCommand())
            {
                cmd.CommandText = "INSERT INTO Supplier (Name, CurrencyId) VALUES (@Name, 1); SELECT LAST_INSERT_ID();";
                cmd.Parameters.AddWithValue("@Name", UniqueNumber("Supplier "));
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        // A saved article with the given supplier article number and name.
        internal static Article NewSavedArticle(string articleNumber, string name)
        {
            var article = Article.NewArticle();
            article.SetNewMainSupplier(NewSupplierId());
            article.ArticleNumber = articleNumber;
            article.ArticleTexts.Get(ArticleTextType.ArticleName, Language.DefaultLanguage).Value = name;
            return article.Save();
        }

        [Fact]
        public void ArticleIsSavedReadAgainAndPublishesItsEvents()
        {
            var consumer = new ArticleEventConsumer();
            ClientStart.Bus.AddInstanceSubscription(consumer);
            string number = UniqueNumber("A-");

            var article = NewSavedArticle(number, "Ballpoint pen");
            Assert.True(article.ArticleId > 0);
            Assert.Contains(article.ArticleId, consumer.Created);
            Assert.Equal(number, article.MyArticleNumber);
            Assert.Equal(number, article.ArticleNumber);
            Assert.Equal("Ballpoint pen", article.ArticleTexts.GetArticleText(ArticleTextType.ArticleName, Language.DefaultLanguage));
            var variant = Assert.Single(article.ArticleColorSizes);
            Assert.True(variant.LinkArticleColorSizeId > 0);

            Assert.Equal(article.ArticleId, Article.GetByLinkArticleColorSizeId(variant.LinkArticleColorSizeId).ArticleId);
            Assert.Equal(article.ArticleId, Article.GetByProductIdentifier(article.ProductIdentifier).ArticleId);

            article.Notice = "updated";
            article = article.Save();
            Assert.Contains(article.ArticleId, consumer.Updated);
            Assert.Equal("updated", Article.GetArticle(article.ArticleId).Notice);
        }
    }
}
