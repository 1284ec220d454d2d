/*
 * Each test builds its own article through the ArticleTests helpers, which insert a fresh supplier
 * row and draw numbers from a GUID, so no test depends on data left by another test or run. The
 * article is saved first, because the variant id, the search and the info query only see what the
 * save has written.
 */
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // Variants are found by own number or EAN, an article's position info is read, and
    // alternative suppliers are added, listed and made the main supplier.
    public class ArticleLookupTests
    {
        public ArticleLookupTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [Fact]
        public void VariantIsFoundByNumberOrEanAndArticleInfoIsRead()
        {
            var article = Article.NewArticle();
            article.SetNewMainSupplier(ArticleTests.NewSupplierId());
            article.ArticleNumber = ArticleTests.UniqueNumber("L-");
            article.ArticleTexts.Get(ArticleTextType.ArticleName, Language.DefaultLanguage).Value = "Lamp";
            // UniqueNumber appends ten hex digits of a GUID, so the code is a 12-character string
            // starting with 40 and is unique enough to be found alone.
            string ean = ArticleTests.UniqueNumber("40");
            article.ArticleColorSizes[0].EanCode = ean;
            article = article.Save();
            // The variant id exists only after the save, so it is read from the returned article.
            long lacsId = article.ArticleColorSizes[0].LinkArticleColorSizeId;

            var byEan = Assert.Single(ArticleColorSize.SearchByArticleNumberOrEAN(ean));
            Assert.Equal(lacsId, byEan.LacsId);
            Assert.Equal("Lamp", byEan.ArticleName);
            Assert.Equal(lacsId, Assert.Single(ArticleColorSize.SearchByArticleNumberOrEAN(article.MyArticleNumber)).LacsId);
            // A 13-character term that merely begins with the stored code finds nothing, so the
            // stored code is not matched as a prefix of the search term.
            Assert.Empty(ArticleColorSize.SearchByArticleNumberOrEAN(ean + "9"));

            // The info is read in the default language, in which the name was set, so ArticleText1
            // carries that name.
            var info = ArticleInfoItem.GetArticleInfoItem(article.ArticleId, Language.DefaultLanguage);
            Assert.Equal("Lamp", info.ArticleText1);
            Assert.Equal(article.MainSupplier.SupplierId, info.SupplierId);
            Assert.Equal(lacsId, Assert.Single(info.ArticleColorSizeInfos).LinkArticleColorSizeId);
        }

        [Fact]
        public void AlternativeSupplierIsListedAndBecomesTheMainSupplier()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("M-"), "Bag");
            long firstId = article.MainSupplier.SupplierId;
            long secondId = ArticleTests.NewSupplierId();
            article.AlternateSuppliers.Add(secondId).ArticleNumber = "ALT-1";
            article = article.Save();

            var suppliers = AlternateSupplierList.GetListByArticleId(article.ArticleId);
            Assert.Equal(2, suppliers.Count);
            Assert.Equal(firstId, suppliers.GetMainSupplier().SupplierId);

            article.SetNewMainSupplier(secondId);
            article = article.Save();
            Assert.Equal(secondId, article.MainSupplier.SupplierId);
            // The supplier article number follows the main supplier: after the switch it is the
            // ALT-1 given to the second supplier, and the first supplier stays listed, so there
            // are still two in all.
            Assert.Equal("ALT-1", article.ArticleNumber);
            Assert.Equal(2, article.AlternateSuppliers.Count);
        }
    }
}
