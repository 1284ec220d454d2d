using System;
using System.Globalization;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Stock
{
    // A stock article below its minimum amount at the main storage location is listed to order,
    // for stock (minimum less stock and open orders) and for future stock rotation.
    public class ArticleToOrderTests
    {
        internal const int MainStorageLocationId = 1;

        // Signed in, in a German client's culture (new articles take their language from it).
        internal static void SignIn()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        internal static void Execute(string sql, params object[] nameValues)
        {
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.Connection.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < nameValues.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
                cmd.ExecuteNonQuery();
            }
        }

        // A saved article whose only variant has a minimum stock amount at the main location.
        internal static Article NewArticleWithMinimumAmount(string number, decimal minimumAmount)
        {
            var article = ArticleTests.NewSavedArticle(number, "Stock pen");
            Execute("INSERT INTO ArticleMinimumAmount (StorageLocationId, LinkArticleColorSizeId, QuantityAmount, QuantityUnit) SELECT @StorageLocationId, @Lacs, @Amount, PurchaseOrderBaseQuantityUnit FROM Article WHERE ArticleId = @ArticleId",
                "@StorageLocationId", MainStorageLocationId, "@Lacs", article.ArticleColorSizes[0].LinkArticleColorSizeId, "@Amount", minimumAmount, "@ArticleId", article.ArticleId);
            return article;
        }

        [Fact]
        public void ArticleBelowMinimumAmountIsListedToOrder()
        {
            SignIn();
            string number = ArticleTests.UniqueNumber("AO-");
            NewArticleWithMinimumAmount(number, 25);

            var filter = new ArticleToOrderSearchFilter { ArticleNumber = number };
            var item = Assert.Single(ArticleToOrderList.GetList(filter));
            Assert.Equal(25m, item.AmountForStock.Amount);
            Assert.Equal(0m, item.AmountForIndent.Amount);

            filter.CreateStorageOrdersOnFutureStockReceipts = true;
            item = Assert.Single(ArticleToOrderList.GetList(filter));
            Assert.Equal(25m, item.QuantityForFutureRotation.Amount);
        }
    }
}
