using System;
using System.Globalization;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // C7: colours and sizes are created with their names per language and found by key and id, a
    // product group gets a translation and is listed in it and by article, and the small lookup
    // lists are read.
    public class LookupTableTests
    {
        public LookupTableTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [Fact]
        public void ColorAndSizeAreSavedWithTheirNames()
        {
            string key = "K" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var color = ColorEdit.CreateNew();
            color.ColorKey = key;
            color.AddText(Language.GetLanguage("de"), "Rot");
            color.AddText(Language.GetLanguage("en"), "Red");
            color = color.Save();

            Assert.Contains(ColorEdit.GetById(color.ColorId).Translations, t => t.Value == "Red");
            Assert.Equal(color.ColorId, ColorKeys.GetColor(key).ColorId);
            Assert.Equal("Red", Colors.GetList(Language.GetLanguage("en")).GetItemByKey(color.ColorId).Value);
            Assert.Equal("Rot", ColorHelper.GetColorName(color.ColorId));

            var size = SizeEdit.CreateNew();
            size.SizeKey = key;
            size.AddText(Language.GetLanguage("de"), "XL");
            size = size.Save();
            Assert.Equal(size.SizeId, SizeKeys.GetSize(key).SizeId);
            Assert.Equal("XL", Sizes.GetList(Language.GetLanguage("de")).GetItemByKey(size.SizeId).Value);
        }

        [Fact]
        public void ProductGroupIsListedInItsTranslationAndByArticle()
        {
            var group = ProductGroupEdit.CreateNew();
            group.Show = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            group.Description = "Textiles";
            group.AddText(Language.GetLanguage("en"), group.Show + "E", "Textiles EN");
            group = group.Save();
            group.Description = "Textiles and bags";
            group = group.Save();

            Assert.Equal("Textiles and bags", ProductGroupEdit.GetById(group.ArticleGroupId).Description);
            Assert.Equal("Textiles EN", ArticleGroupList.GetList(Language.GetLanguage("en")).Single(g => g.ArticleGroupId == group.ArticleGroupId).Description);

            var article = Article.NewArticle();
            article.SetNewMainSupplier(ArticleTests.NewSupplierId());
            article.ArticleNumber = ArticleTests.UniqueNumber("Y-");
            article.AddArticleGroup(group);
            article = article.Save();
            Assert.Equal(group.ArticleGroupId, Assert.Single(ArticleGroupList.GetListByOwner(article.ArticleId)).ArticleGroupId);
        }

        [Fact]
        public void LookupListsAreRead()
        {
            Assert.Contains(SalesTaxList.GetList(), t => t.SaleTaxId == 1);
            Assert.Contains(WeightUnitList.GetList(), u => u.WeightUnitId == 1);
            Assert.NotNull(DutyList.GetList());
            Assert.NotNull(QuantityUnitList.GetList());
            Assert.NotNull(IdeaList.GetList());
            Assert.NotNull(PrintGroupList.GetList());
        }
    }
}
