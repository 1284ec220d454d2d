/*
 * Drives the stock side of the main storage location named by ArticleToOrderTests through static
 * calls on StorageLocation, StorageArea, StorageAreaList and StockOverviewList. Each stock test
 * saves a new article with a unique WH- number and works with its first colour/size variant's link
 * id (lacs), passing 0 as the last argument of each area call. Amounts are built with the
 * article's PurchaseOrderBaseQuantity, so they carry its unit. Extra empty areas are inserted by
 * raw SQL and then picked as the highest id among the free areas. Because areas from earlier runs
 * remain, the tests look up only the ids they create.
 */
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Models.Views;
using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;
using Beldelin.PromotionalOffice.Tests.Articles;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Stock
{
    // An area of the main storage location is made and reserved for a new article's variant, its
    // stock is counted (stock taking) and found in the stock overview and in the location's areas.
    public class WarehouseTests
    {
        /// <summary>
        /// Every test shares this one location, so its area lists grow from run to run.
        /// </summary>
        private const int Location = ArticleToOrderTests.MainStorageLocationId;

        [Fact]
        public void AreaIsReservedCountedAndFound()
        {
            ArticleToOrderTests.SignIn();
            string number = ArticleTests.UniqueNumber("WH-");
            var article = ArticleTests.NewSavedArticle(number, "Warehouse pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;

            // Calling again for the same variant returns the area already reserved instead of
            // making a second one, and GetListForArticle then lists exactly that one.
            int areaId = StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);
            Assert.Equal(areaId, StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0));
            Assert.Equal(areaId, Assert.Single(StorageAreaList.GetListForArticle(Location, lacs, 0)).StorageAreaId);

            // Sets the counted amount in the area to 12, with the given text passed along with the
            // change.
            StockOverviewList.ChangeStockAmount(lacs, areaId, Location, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(12), "stock taking");
            var item = Assert.Single(StockOverviewList.Search(new StockSearchDialogArgument(number, Location)));
            Assert.Equal(areaId, item.StorageAreaId);
            Assert.Equal(12m, item.StockAmountTotal.Amount);
            // The overview search and the area list with the article both report the 12 counted.
            Assert.Equal(12m, Assert.Single(StorageAreaList.GetListWithArticle(Location, lacs, 0)).QuantityTotal.Amount);

            var location = StorageLocation.GetStorageLocation(Location);
            Assert.Contains(location.StorageAreaList, a => a.StorageAreaId == areaId);
            Assert.Equal(2, StorageLocation.GetStorageLocationCountry(Location));
        }

        // Article switching moves part of an area's stock onto a free area; the movement is noted.
        [Fact]
        public void StockIsSwitchedToAFreeArea()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("WH-"), "Warehouse pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            int areaId = StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);
            StockOverviewList.ChangeStockAmount(lacs, areaId, Location, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(12), "stock taking");
            // The area is inserted directly into the table and is free; Max then relies on the new
            // row having the largest id among the free areas.
            ArticleToOrderTests.Execute("INSERT INTO StorageArea (StorageLocationId, Name) VALUES (@Location, @Name)", "@Location", Location, "@Name", ArticleTests.UniqueNumber("Shelf "));
            int freeAreaId = StorageAreaList.GetFreeAreas(Location).Max(a => a.StorageAreaId);

            // Moves 5 of the 12 from the reserved area to the free one, so 12 − 5 leaves 7 at the
            // source, the target holds 5, and the target is no longer free.
            StockOverviewList.ArticleSwitching(Location, areaId, freeAreaId, lacs, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(5), 0);
            var areas = StorageAreaList.GetListWithArticle(Location, lacs, 0);
            Assert.Equal(7m, areas.Single(a => a.StorageAreaId == areaId).QuantityTotal.Amount);
            Assert.Equal(5m, areas.Single(a => a.StorageAreaId == freeAreaId).QuantityTotal.Amount);
            Assert.DoesNotContain(StorageAreaList.GetFreeAreas(Location), a => a.StorageAreaId == freeAreaId);
            // The one movement found with 21 and the target area id records a difference of -5 and
            // a new quantity of 7, the figures of the area the stock left.
            var movement = Assert.Single(StockRotationList.GetList(21, freeAreaId));
            Assert.Equal(-5m, movement.Difference.Amount);
            Assert.Equal(7m, movement.NewQuantity.Amount);
        }

        // Unblocking frees the areas reserved for a variant that were never filled; an area holding stock keeps it.
        [Fact]
        public void UnblockingFreesTheEmptyReservedAreasOnly()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("WH-"), "Warehouse pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            int filledAreaId = StorageLocation.CreateAndReserveAreaForArticle(Location, lacs, 0);
            StockOverviewList.ChangeStockAmount(lacs, filledAreaId, Location, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(12), "stock taking");
            ArticleToOrderTests.Execute("INSERT INTO StorageArea (StorageLocationId, Name) VALUES (@Location, @Name)", "@Location", Location, "@Name", ArticleTests.UniqueNumber("Shelf "));
            int emptyAreaId = StorageAreaList.GetFreeAreas(Location).Max(a => a.StorageAreaId);
            // Reserving ties the empty area to the variant without putting stock into it, which
            // takes it off the free list.
            StorageArea.ToReserve(Location, emptyAreaId, lacs, 0);
            Assert.DoesNotContain(StorageAreaList.GetFreeAreas(Location), a => a.StorageAreaId == emptyAreaId);

            // Takes no arguments. Afterwards the empty reserved area is free again, and the filled
            // area remains the variant's only area, still holding 12.
            StorageLocation.ToUnblockStorageAreas();
            Assert.Contains(StorageAreaList.GetFreeAreas(Location), a => a.StorageAreaId == emptyAreaId);
            var filled = Assert.Single(StorageAreaList.GetListWithArticle(Location, lacs, 0));
            Assert.Equal(filledAreaId, filled.StorageAreaId);
            Assert.Equal(12m, filled.QuantityTotal.Amount);
        }

        // A new area is added to the main storage location and saved with it, renamed and saved again
        // in the same session, its notice is edited; reserved with an amount for a variant it holds it,
        // and counted empty it is cleared and free again.
        [Fact]
        public void AreaIsAddedReservedAndCleared()
        {
            ArticleToOrderTests.SignIn();
            string name = ArticleTests.UniqueNumber("Shelf ");
            var location = StorageLocation.GetStorageLocation(Location);
            var area = StorageArea.NewStorageArea();
            area.Name = "new " + name;
            location.StorageAreaList.Add(area);
            // location is replaced by Save's result, so the rename on the next line is made on the
            // saved object before it is saved again.
            location = location.Save();
            // The temporary name is found with Single, and it is unique because name is.
            location.StorageAreaList.Single(a => a.Name == "new " + name).Name = name;
            location.Save();

            // Reloaded so the notice edit starts from stored data.
            location = StorageLocation.GetStorageLocation(Location);
            location.StorageAreaList.Single(a => a.Name == name).Notice = "top shelf";
            location.Save();
            var saved = StorageLocation.GetStorageLocation(Location).StorageAreaList.Single(a => a.Name == name);
            Assert.Equal("top shelf", saved.Notice);
            int areaId = saved.StorageAreaId;
            // The final name is stored, and a newly added area with nothing reserved counts as
            // free.
            Assert.Equal(name, StorageArea.GetStorageAreaName(areaId));
            Assert.Contains(StorageAreaList.GetFreeAreas(Location), a => a.StorageAreaId == areaId);

            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("WH-"), "Warehouse pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            // Reserving with an amount ties the area to the variant and books 4 into it in one
            // call, so it stops being free.
            StorageArea.ToReserveWithAmount(Location, areaId, lacs, 0, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(4), "counted");
            Assert.Equal(4m, Assert.Single(StorageAreaList.GetListWithArticle(Location, lacs, 0)).QuantityTotal.Amount);
            Assert.DoesNotContain(StorageAreaList.GetFreeAreas(Location), a => a.StorageAreaId == areaId);

            // The area is counted down to 0 before it is cleared. Afterwards the variant has no
            // area left and this one is free again.
            StockOverviewList.ChangeStockAmount(lacs, areaId, Location, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(0), "counted");
            StorageArea.ToClear(Location, areaId, lacs, 0);
            Assert.Empty(StorageAreaList.GetListWithArticle(Location, lacs, 0));
            Assert.Contains(StorageAreaList.GetFreeAreas(Location), a => a.StorageAreaId == areaId);
        }
    }
}
