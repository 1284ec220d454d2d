using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Security;
using Beldelin.PromotionalOffice.Tests.Start;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.IndentLists
{
    // An indent position is reserved from the free stock of its storage location; more than
    // the free stock is refused. The quick quantity change needs a company right (None here), so
    // its dialog stays empty.
    public class ReservationTests
    {
        // A saved indent of 10 pieces of a new stock article that has the given quantity on stock
        // at the indent's storage location.
        internal static Indent NewSavedIndentOnStock(decimal stock)
        {
            ClientStart.SignIn();
            // The article and indent are made under de-DE.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            var article = Article.NewArticle();
            article.SetNewMainSupplier(ArticleTests.NewSupplierId());
            article.ArticleNumber = ArticleTests.UniqueNumber("R");
            article.IsStockArticle = true;
            article.ArticleTexts.Get(ArticleTextType.ArticleName, Language.DefaultLanguage).Value = "Mug";
            var indent = IndentTests.NewIndentWithPosition(article.Save()).Save();
            var position = (IndentPosition)indent.IndentPositions[0];
            // Returns a stock area for the position's article colour/size link at the indent's
            // storage location, creating one if none exists. The stock change below needs it.
            object area = SecurityData.Execute("CALL CSLA_Stock_GetStockLocationsForArticleOrCreateNew(@L, 0, @S)", "L", position.LinkArticleColorSizeId, "S", indent.StorageLocationId);
            // Books the given quantity as a count in the position's purchase-order base unit, so
            // the free stock equals the given quantity.
            SecurityData.Execute("CALL CSLA_StockTaking_ChangeStockAmount(@L, @A, @S, @Q, @U, 'count')", "L", position.LinkArticleColorSizeId,
                "A", area, "S", indent.StorageLocationId, "Q", stock, "U", position.PurchaseOrderBaseQuantity.Unit.Name);
            return indent;
        }

        [Fact]
        public void IndentPositionIsReservedFromFreeStock()
        {
            var indent = NewSavedIndentOnStock(6m);
            var reservations = IndentReservationFactory.CreateIndentReservationList(indent.IndentId);
            var item = Assert.Single(reservations);
            // With 6 on stock and nothing reserved yet, all 6 pieces are free.
            Assert.Equal(6m, item.QuantityFreeOnStorage.Amount);
            item.QuantityReservatedNew = item.QuantityReservatedNew.CreateNewWithAmount(7);
            // 7 is more than the 6 free pieces, so saving is refused with "QuantityNotOnStock".
            Assert.Equal("QuantityNotOnStock", Assert.Throws<System.InvalidOperationException>(() => IndentReservationFactory.SaveReservations(reservations)).Message);

            item.QuantityReservatedNew = item.QuantityReservatedNew.CreateNewWithAmount(4);
            IndentReservationFactory.SaveReservations(reservations);
            var reloaded = Assert.Single(IndentReservationFactory.CreateIndentReservationList(indent.IndentId));
            Assert.Equal(4m, reloaded.QuantityReservatedOld.Amount);
            // Free after the reservation: 6 - 4 = 2.
            Assert.Equal(2m, reloaded.QuantityFreeOnStorage.Amount);
        }

        [Fact]
        public void QuickQuantityChangeOffersNothingWithoutTheCompanyRight()
        {
            // 20 on stock is more than the 10 ordered, so the empty dialog comes from the missing
            // right, not from stock.
            var indent = NewSavedIndentOnStock(20m);
            Assert.Empty(QuickChangeIndentQuantityDialogFactory.CreateQuickChangeIndentQuantityDialogObject(indent.IndentId).Positions);
        }
    }
}
