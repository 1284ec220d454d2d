/*
 * Reserves an area for a new product and for a new part at the main storage location, books 30 of
 * the part onto its area, then writes a production row and its sub-article row straight into the
 * database. The test then finds that production through the overview search and loads it by id,
 * checking its state, its quantity, the product's area and the part's area.
 */
using System;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.ProductionManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Models.Views;
using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;
using Beldelin.PromotionalOffice.Tests.Articles;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Stock
{
    // A created production of an article from a sub-article is read with the area the product
    // goes to and the areas the sub-article can be taken from, and found in the production overview.
    // Productions are no longer processed: saving one is refused.
    public class ProductionTests
    {
        /// <summary>
        /// The production row, both areas and the overview search all use this location, so the
        /// search and the area lookups meet on the same place.
        /// </summary>
        private const int Location = ArticleToOrderTests.MainStorageLocationId;

        [Fact]
        public void ProductionIsReadWithItsAreasAndFound()
        {
            ArticleToOrderTests.SignIn();
            var product = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("PR-"), "Pen set");
            var part = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("PR-"), "Pen");
            // Areas, stock and the production rows are keyed by each article's first variant id,
            // not by the article id.
            long productLacs = product.ArticleColorSizes[0].LinkArticleColorSizeId, partLacs = part.ArticleColorSizes[0].LinkArticleColorSizeId;
            int productArea = StorageLocation.CreateAndReserveAreaForArticle(Location, productLacs, 0);
            int partArea = StorageLocation.CreateAndReserveAreaForArticle(Location, partLacs, 0);
            StockOverviewList.ChangeStockAmount(partLacs, partArea, Location, part.PurchaseOrderBaseQuantity.CreateNewWithAmount(30), "counted");
            // The unique reason number lets the search match only this production, which
            // Assert.Single relies on.
            string reason = ArticleTests.UniqueNumber("P-");
            // LAST_INSERT_ID() links the sub-article to the production inserted just before it, so
            // the two statements must stay in this order in one command; state id 1 is what is
            // read back as ProductionCreated.
            ArticleToOrderTests.Execute(@"INSERT INTO Production (DateCreation, QuantityAmount, QuantityUnit, LinkArticleColorSizeId, ProductionStateId, ArticleName, ProductionReasonNumber, StorageLocationId, StorageLocationName)
SELECT NOW(), 10, PurchaseOrderBaseQuantityUnit, @Lacs, 1, 'Pen set', @Reason, @Location, 'Hauptlager' FROM Article WHERE ArticleId = @ArticleId;
INSERT INTO ProductionSubArticle (ProductionId, ArticleName, QuantityPerPackageAmount, QuantityPerPackageUnit, LinkArticleColorSizeId)
SELECT LAST_INSERT_ID(), 'Pen', 3, PurchaseOrderBaseQuantityUnit, @PartLacs FROM Article WHERE ArticleId = @PartId",
                "@Lacs", productLacs, "@Reason", reason, "@Location", Location, "@ArticleId", product.ArticleId, "@PartLacs", partLacs, "@PartId", part.ArticleId);

            var found = Assert.Single(ProductionOverviewList.Search(new ProductionSearchDialogArgument(reason, Location)));
            var production = Production.GetProduction(found.ProductionId);
            Assert.Equal(ProductionStateEnum.ProductionCreated, production.CurrentProductionState);
            Assert.Equal(10m, production.ProductionQuantity.Amount);
            Assert.Equal(productArea, production.StorageAreaId);
            var subArticle = Assert.Single(production.ProductionSubArticles);
            Assert.Equal(partArea, Assert.Single(subArticle.StorageAreaAssignList).StorageAreaId);
            Assert.Equal("ProductionsCantBeProcessedAnymore", Assert.Throws<NotImplementedException>(() => production.Save()).Message);
        }
    }
}
