/*
 * The tests build webshops, product groups, mappings and articles through the business objects.
 * They check the stored result by loading it again or, for mapping items, by counting rows with
 * SQL. Export to a webshop is tried although it must fail here, because the link between article
 * and webshop, and the mapping that link names, are written before the refusal and are what the
 * tests inspect. The last test shows that saving a webshop from a stale copy is refused.
 */
using System.Globalization;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Export;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Tests.Security;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // Articles are exported to CSV rows, a webshop is saved and listed, a product group mapping
    // names a webshop's own group; exporting articles to it links them to the webshop and then
    // hands them to the export module the program registers - none is registered here, so the
    // export itself is refused.
    public class WebshopExportTests
    {
        public WebshopExportTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [Fact]
        public void ExportLinksTheArticleButIsRefusedWithoutAnExportModule()
        {
            var webshop = Webshop.CreateNew(ArticleTests.UniqueNumber("Shop "), "https://shop.example.org/api", "user", "secret");
            webshop.ExportTargetId = ExportTargets.BeldelinWebshop;
            webshop = webshop.Save();
            // WebshopList entries are keyed by the webshop id.
            Assert.Contains(WebshopList.GetList(), w => w.Key == webshop.WebshopId);
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("E-"), "Lanyard");

            // Even with no product group mapping passed (null), the export ends in
            // ArticleExportException.
            Assert.Throws<ArticleExportException>(() => ArticleExportCommand.ExportArticle(webshop, new[] { article.ArticleId }, Language.GetLanguage("de"), null));

            // The link was stored before the refusal and stays, so the reloaded article has
            // exactly one webshop relation.
            var relation = Assert.Single(Article.GetArticle(article.ArticleId).WebshopRelations);
            Assert.Equal(webshop.WebshopId, relation.WebshopId);
        }
        [Fact]
        public void ProductGroupMappingNamesTheWebshopsGroup()
        {
            var group = ProductGroupEdit.CreateNew();
            group.Show = "M" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            group.Description = "Caps";
            group = group.Save();
            // A second group is saved but left out of the mapping, to show the fallback below.
            var unmapped = ProductGroupEdit.CreateNew();
            unmapped.Show = "U" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            unmapped.Description = "Mugs";
            unmapped = unmapped.Save();
            var mapping = ProductGroupMapping.CreateNew();
            mapping.Name = ArticleTests.UniqueNumber("Mapping ");
            // A new mapping already holds one item, which is filled here with the mapped group and
            // the shop's name for that group.
            mapping.Items[0].ProductGroupId = group.ArticleGroupId;
            mapping.Items[0].ExternalProductGroup = "shop-caps";
            mapping = mapping.Save();

            var loaded = ProductGroupMapping.Load(mapping.ProductGroupMapId);
            Assert.Equal(mapping.Name, loaded.Name);
            var articleGroups = ArticleGroupList.GetList();
            Assert.Equal("shop-caps", loaded.GetValue(articleGroups.Single(g => g.ArticleGroupId == group.ArticleGroupId)));
            // A group the mapping does not name yields its own Show code instead of an external
            // name.
            Assert.Equal(unmapped.Show, loaded.GetValue(articleGroups.Single(g => g.ArticleGroupId == unmapped.ArticleGroupId)));
        }
        // A mapping that an article's webshop link uses is refused deletion; one that none uses is
        // deleted with its items.
        [Fact]
        public void MappingInUseIsNotDeleted()
        {
            var webshop = Webshop.CreateNew(ArticleTests.UniqueNumber("Shop "), "https://shop.example.org/api", "user", "secret");
            webshop.ExportTargetId = ExportTargets.BeldelinWebshop;
            webshop = webshop.Save();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("E-"), "Lanyard");
            var mapping = NewSavedMapping();
            // This time the mapping id is passed, so the relation written before the refusal
            // refers to the mapping.
            Assert.Throws<ArticleExportException>(() => ArticleExportCommand.ExportArticle(webshop, new[] { article.ArticleId }, Language.GetLanguage("de"), mapping.ProductGroupMapId));

            // Deleting the referenced mapping throws ReferenceIntegrityException, and the relation
            // still names the mapping afterwards.
            Assert.Throws<ReferenceIntegrityException>(() => ProductGroupMapping.Delete(mapping.ProductGroupMapId));
            Assert.Equal(mapping.ProductGroupMapId, Assert.Single(Article.GetArticle(article.ArticleId).WebshopRelations).ProductGroupMappingId);
        }
        [Fact]
        public void UnusedMappingIsDeletedWithItsItems()
        {
            var mapping = NewSavedMapping();
            ProductGroupMapping.Delete(mapping.ProductGroupMapId);
            // Counting the items with SQL shows that the delete removed them too, not only the
            // mapping.
            Assert.Equal(0L, System.Convert.ToInt64(SecurityData.Execute(
                "SELECT COUNT(*) FROM ProductGroupMappingItems WHERE ProductGroupMappingId = @Id", "Id", mapping.ProductGroupMapId)));
        }

        // A saved mapping of a new product group.
        private static ProductGroupMapping NewSavedMapping()
        {
            var group = ProductGroupEdit.CreateNew();
            group.Show = "M" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            group.Description = "Caps";
            group = group.Save();
            var mapping = ProductGroupMapping.CreateNew();
            mapping.Name = ArticleTests.UniqueNumber("Mapping ");
            mapping.Items[0].ProductGroupId = group.ArticleGroupId;
            mapping.Items[0].ExternalProductGroup = "shop-caps";
            return mapping.Save();
        }
        [Fact]
        public void ArticlesAreExportedToCsvRows()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("F-"), "Kugelschreiber");

            var row = Assert.Single(ArticleExportToCsvCommand.Execute(new[] { article.ArticleId }));
            Assert.Equal(article.MyArticleNumber, row.ArticleNumber);
            // The name was set in the default language, which follows the German culture set in
            // the constructor, so it comes out in the German name column.
            Assert.Equal("Kugelschreiber", row.ArticleNameDE);
            Assert.Equal(article.SupplierName, row.SupplierName);
        }

        [Fact]
        public void WebshopSavedByAnotherUserSinceItWasLoadedIsRefused()
        {
            var webshop = Webshop.CreateNew(ArticleTests.UniqueNumber("Shop "), "https://shop.example.org/api", "user", "secret");
            webshop.ExportTargetId = ExportTargets.BeldelinWebshop;
            webshop = webshop.Save();

            // Both copies are loaded before either is saved, so both hold the same stored version.
            var mine = Webshop.GetWebshop(webshop.WebshopId);
            var theirs = Webshop.GetWebshop(webshop.WebshopId);
            theirs.Username = "theirs";
            theirs.Save();

            mine.Username = "mine";
            // The stale copy's save fails with a DBConcurrencyException wrapped in the data
            // portal's exception, and the user name from the first save is kept.
            var error = Assert.Throws<Csla.DataPortalException>(() => mine.Save());
            Assert.IsType<System.Data.DBConcurrencyException>(error.BusinessException);
            Assert.Equal("theirs", Webshop.GetWebshop(webshop.WebshopId).Username);
        }
    }
}
