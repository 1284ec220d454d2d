/*
 * Checks reserving an indent position against the free stock at its storage location, refusing a
 * stale copy of a position's finishing data, and the empty quick quantity dialog. The helper
 * builds a saved stock article and an indent of it, then sets the stock through two stored
 * procedures: the first returns a storage area and the second books the quantity to that area.
 * Each test signs in and builds its own data, so the tests share no state.
 */
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Common;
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
            // Signing in has to come first because every save and stored procedure call below
            // needs a session; the German culture applies to the current thread's number and date
            // handling.
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            var article = Article.NewArticle();
            article.SetNewMainSupplier(ArticleTests.NewSupplierId());
            article.ArticleNumber = ArticleTests.UniqueNumber("R");
            article.IsStockArticle = true;
            article.ArticleTexts.Get(ArticleTextType.ArticleName, Language.DefaultLanguage).Value = "Mug";
            // The article is saved before the indent is built on it, and the indent is saved so
            // that its position and storage location carry the ids the procedures need.
            var indent = IndentTests.NewIndentWithPosition(article.Save()).Save();
            var position = (IndentPosition)indent.IndentPositions[0];
            // The procedure's result is kept as a plain object and passed unchanged as @A to the
            // next call, so the stock is booked to exactly that storage area.
            object area = SecurityData.Execute("CALL CSLA_Stock_GetStockLocationsForArticleOrCreateNew(@L, 0, @S)", "L", position.LinkArticleColorSizeId, "S", indent.StorageLocationId);
            // The stock is set at the indent's storage location, using the unit name of the
            // position's purchase order base quantity.
            SecurityData.Execute("CALL CSLA_StockTaking_ChangeStockAmount(@L, @A, @S, @Q, @U, 'count')", "L", position.LinkArticleColorSizeId,
                "A", area, "S", indent.StorageLocationId, "Q", stock, "U", position.PurchaseOrderBaseQuantity.Unit.Name);
            return indent;
        }

        /// <summary>
        /// With 6 on stock, a reservation of 7 is refused, while 4 is stored and leaves 6 - 4 = 2
        /// free.
        /// </summary>
        [Fact]
        public void IndentPositionIsReservedFromFreeStock()
        {
            var indent = NewSavedIndentOnStock(6m);
            // The list has one item for the indent's single position.
            var reservations = IndentReservationFactory.CreateIndentReservationList(indent.IndentId);
            var item = Assert.Single(reservations);
            Assert.Equal(6m, item.QuantityFreeOnStorage.Amount);
            item.QuantityReservatedNew = item.QuantityReservatedNew.CreateNewWithAmount(7);
            // The refused save leaves the list usable, so the same item is changed and saved again
            // below.
            Assert.Equal("QuantityNotOnStock", Assert.Throws<System.InvalidOperationException>(() => IndentReservationFactory.SaveReservations(reservations)).Message);

            item.QuantityReservatedNew = item.QuantityReservatedNew.CreateNewWithAmount(4);
            IndentReservationFactory.SaveReservations(reservations);
            var reloaded = Assert.Single(IndentReservationFactory.CreateIndentReservationList(indent.IndentId));
            // After reloading, the stored reservation shows up as the old quantity.
            Assert.Equal(4m, reloaded.QuantityReservatedOld.Amount);
            Assert.Equal(2m, reloaded.QuantityFreeOnStorage.Amount);
        }

        // A finishing line of the position data saved elsewhere since it was read is neither
        // overwritten nor removed by the stale copy: both saves are refused.
        [Fact]
        public void FinishingDataChangedElsewhereIsNotUpdatedOrDeleted()
        {
            // Unlike the other tests, this one adds the finishing before the indent's first save,
            // so both are stored together.
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            var indent = IndentTests.NewIndentWithPosition();
            var details = BettermentDetails.NewBettermentDetails(indent.CustomerId);
            details.BettermentTypeName = "Engraving";
            indent.IndentPositions[0].AddNewIndentBetterment(TenderTests.NewSavedFinishing().ArticleColorSizes[0].LinkArticleColorSizeId,
                indent.AgentLanguageId, indent.TenderIndentAddress.PostAddress.Language, 9000000L, details.Save().BettermentDetailsId, indent.StorageLocationId, "", 0m, 0m);
            // Save returns the saved copy, and that copy is the one that carries the new position
            // id.
            long positionId = indent.Save().IndentPositions[0].IndentPositionId;
            // The three copies are read separately before any change, so all three start from the
            // same stored state.
            var mine = IndentManagerPositionDataItem.GetByIndentPositionId(positionId);
            var stale = IndentManagerPositionDataItem.GetByIndentPositionId(positionId);
            var theirs = IndentManagerPositionDataItem.GetByIndentPositionId(positionId);
            theirs.ManagerBetterments[0].BettermentQuantityOrdered = theirs.ManagerBetterments[0].BettermentQuantityOrdered.CreateNewWithAmount(3);
            // Only the save of this copy goes through; after it, the other two copies are
            // outdated.
            theirs.Save();

            mine.ManagerBetterments[0].BettermentQuantityOrdered = mine.ManagerBetterments[0].BettermentQuantityOrdered.CreateNewWithAmount(5);
            // The data portal wraps the refusal, and the concurrency error is found as its
            // BusinessException.
            Assert.IsType<System.Data.DBConcurrencyException>(Assert.Throws<Csla.DataPortalException>(() => mine.Save()).BusinessException);
            stale.ManagerBetterments.RemoveAt(0);
            Assert.IsType<System.Data.DBConcurrencyException>(Assert.Throws<Csla.DataPortalException>(() => stale.Save()).BusinessException);
            // The stored line still exists and still holds the 3 saved by the other copy.
            Assert.Equal(3m, Assert.Single(IndentManagerPositionDataItem.GetByIndentPositionId(positionId).ManagerBetterments).BettermentQuantityOrdered.Amount);
        }

        [Fact]
        public void QuickQuantityChangeOffersNothingWithoutTheCompanyRight()
        {
            // The 20 on stock is more than the 10 pieces ordered, so the empty dialog below cannot
            // come from a lack of stock.
            var indent = NewSavedIndentOnStock(20m);
            Assert.Empty(QuickChangeIndentQuantityDialogFactory.CreateQuickChangeIndentQuantityDialogObject(indent.IndentId).Positions);
        }
    }
}
