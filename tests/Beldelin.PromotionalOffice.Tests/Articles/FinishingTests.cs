/*
 * Tests finishing data attached to articles and customers, each through the library's lists and
 * edit objects. A finishing is itself an article of the Betterment type, saved first so that its
 * ids can be linked to a normal article as an allowed finishing, an automatic insert or a position
 * restriction. Child rows such as position restrictions and detail colours are stored by the Save
 * of their parent list or object and are checked by reading them back fresh. The auto-add list is
 * read without any filter and is shared, so its test removes its row in a finally block. The
 * finishing-details test checks the per-customer type rule through IsValid alone, without saving
 * the second details.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // An article's allowed finishing and a variant inserted automatically with it are saved and
    // read back, with its position restrictions; variants added to every tender are kept; a
    // customer's finishing details are saved with their colours and keep their own type, and a
    // second one of the same type for that customer is refused.
    public class FinishingTests
    {
        /// <summary>
        /// Sign-in and the German culture are set for every test, since xUnit makes a fresh
        /// instance for each one.
        /// </summary>
        public FinishingTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [Fact]
        public void FinishingRestrictionAndAutomaticInsertAreSaved()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("W-"), "Towel");
            // The finishing is an article of the Betterment type, saved so that its id and its
            // variant's link id exist for the links below.
            var betterment = Article.NewArticle(PrimaryReferenceType.Betterment);
            betterment.SetNewMainSupplier(ArticleTests.NewSupplierId());
            betterment.ArticleNumber = ArticleTests.UniqueNumber("X-");
            betterment = betterment.Save();
            long lacsId = article.ArticleColorSizes[0].LinkArticleColorSizeId;

            // A new article starts with no allowed finishing, so the single row found after saving
            // is the one added here.
            var restrictions = LinkForBettermentRestrictionList.GetListByArticleId(article.ArticleId);
            Assert.Empty(restrictions);
            ((LinkForBettermentRestrictionItem)((IBindingList)restrictions).AddNew()).BettermentId = betterment.ArticleId;
            restrictions.Save();
            var restriction = Assert.Single(LinkForBettermentRestrictionList.GetListByArticleIdBettermentId(article.ArticleId, betterment.ArticleId));
            Assert.Equal(article.ArticleId, restriction.ArticleId);
            // Passing the article's own id as the finishing id finds nothing, which shows the
            // lookup filters on both ids.
            Assert.Empty(LinkForBettermentRestrictionList.GetListByArticleIdBettermentId(article.ArticleId, article.ArticleId));

            // The insert belongs to the article's first variant, points at the finishing's first
            // variant and takes 2 of it.
            var inserts = LinkLacsForAutomaticalInsertList.GetListByLinkArticleColorSizeId(lacsId);
            var insert = (LinkLacsForAutomaticalInsertItem)((IBindingList)inserts).AddNew();
            insert.ToLacsId = betterment.ArticleColorSizes[0].LinkArticleColorSizeId;
            insert.ToArticleId = betterment.ArticleId;
            insert.Quantity = new Quantity(2);
            inserts.Save();
            // Only the target ids and quantity were set, yet the reloaded row reports the source
            // variant as FromLacsId and the target's type as Betterment.
            var loaded = Assert.Single(LinkLacsForAutomaticalInsertList.GetListByLinkArticleColorSizeId(lacsId));
            Assert.Equal(lacsId, loaded.FromLacsId);
            Assert.Equal(betterment.ArticleId, loaded.ToArticleId);
            Assert.Equal(2m, loaded.Quantity.Amount);
            Assert.Equal(PrimaryReferenceType.Betterment, loaded.ToType);
        }

        // A finishing allowed for an article is restricted to a variant and position; the
        // restriction is saved with it, changed and removed.
        [Fact]
        public void PositionRestrictionsAreSavedWithTheFinishing()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("V-"), "Shirt");
            var betterment = Article.NewArticle(PrimaryReferenceType.Betterment);
            betterment.SetNewMainSupplier(ArticleTests.NewSupplierId());
            betterment.ArticleNumber = ArticleTests.UniqueNumber("X-");
            betterment = betterment.Save();
            long lacsId = article.ArticleColorSizes[0].LinkArticleColorSizeId;

            var restrictions = LinkForBettermentRestrictionList.GetListByArticleId(article.ArticleId);
            var restriction = (LinkForBettermentRestrictionItem)((IBindingList)restrictions).AddNew();
            restriction.BettermentId = betterment.ArticleId;
            // The position restriction is a child of the unsaved finishing restriction, and the
            // one Save on the outer list stores both, as the reload below finds it.
            var position = (LinkForPositionRestrictionItem)((IBindingList)restriction.PositionRestrictionList).AddNew();
            position.LacsId = lacsId;
            position.PositionId = 3;
            restrictions.Save();

            // Each step reloads the list before changing it, so it works on what was stored rather
            // than on the list already saved.
            restrictions = LinkForBettermentRestrictionList.GetListByArticleId(article.ArticleId);
            // GetItem finds the child by variant and position; its position is then changed from 3
            // to 4.
            Assert.Single(restrictions).PositionRestrictionList.GetItem(lacsId, 3).PositionId = 4;
            restrictions.Save();
            // The overload that takes a list of article ids returns the same restriction with the
            // changed position.
            var byList = Assert.Single(LinkForBettermentRestrictionList.GetListByArticleId(new List<long> { article.ArticleId }));
            Assert.Equal(betterment.ArticleId, byList.BettermentId);
            Assert.NotNull(byList.PositionRestrictionList.GetItem(lacsId, 4));

            restrictions = LinkForBettermentRestrictionList.GetListByArticleId(article.ArticleId);
            // Removing the child and saving the parent leaves the finishing restriction in place,
            // as the Single below checks, with no position restrictions.
            restrictions[0].PositionRestrictionList.Remove(restrictions[0].PositionRestrictionList.GetItem(lacsId, 4));
            restrictions.Save();
            Assert.Empty(Assert.Single(LinkForBettermentRestrictionList.GetListByArticleId(article.ArticleId)).PositionRestrictionList);
        }

        // A variant added to every tender and indent is saved with its quantity and print
        // defaults, changed and removed again (removed in any case: tenders of other tests read it).
        [Fact]
        public void AutomaticallyAddedVariantIsSavedChangedAndRemoved()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("U-"), "Flyer");
            long lacsId = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            // GetList takes no article, so the new row is found again by its variant's link id.
            var items = ArticleAutoAddItemCollection.GetList();
            var item = items.AddNew();
            item.LinkArticleColorSizeId = lacsId;
            item.Quantity = new Quantity(3);
            items.Save();
            // Only reads and changes are inside the try; the row already exists once the first
            // Save has returned.
            try
            {
                items = ArticleAutoAddItemCollection.GetList();
                var loaded = items.Single(i => i.LinkArticleColorSizeId == lacsId);
                Assert.Equal(3m, loaded.Quantity.Amount);
                // A new row comes back with PrintPositionPredefine true and UseProductSupplier
                // false, although neither was set.
                Assert.True(loaded.PrintPositionPredefine);
                Assert.False(loaded.UseProductSupplier);
                loaded.UseProductSupplier = true;
                items.Save();
                // A fresh GetList shows the change was stored, not only kept in memory.
                Assert.True(ArticleAutoAddItemCollection.GetList().Single(i => i.LinkArticleColorSizeId == lacsId).UseProductSupplier);
            }
            finally
            {
                // Cleanup reads the list again instead of reusing items, whose state is unclear if
                // an assertion failed midway.
                items = ArticleAutoAddItemCollection.GetList();
                items.Remove(items.Single(i => i.LinkArticleColorSizeId == lacsId));
                items.Save();
            }
            Assert.DoesNotContain(ArticleAutoAddItemCollection.GetList(), i => i.LinkArticleColorSizeId == lacsId);
        }

        [Fact]
        public void FinishingDetailsAreSavedAndTheirTypeIsUniquePerCustomer()
        {
            // A random id between 1,000,000 and int.MaxValue makes a clash with details left by
            // another run unlikely.
            long customerId = new Random().Next(1000000, int.MaxValue);
            var details = BettermentDetails.NewBettermentDetails(customerId);
            details.BettermentTypeName = "Screen print";
            details.BettermentPositionText = "front";
            details.Format = "10 x 5 cm";
            // The colour is added as a child of the details, and the same Save stores it, as the
            // reload shows.
            var color = details.BettermentDetailsColors.AddNew();
            color.ColorId = 1;
            color.Notice = "Pantone 286";
            details = details.Save();

            var loaded = BettermentDetails.GetByPrimaryId(details.BettermentDetailsId);
            Assert.Equal("Screen print", loaded.BettermentTypeName);
            Assert.Equal("10 x 5 cm", loaded.Format);
            Assert.Equal("Pantone 286", Assert.Single(loaded.BettermentDetailsColors).Notice);
            // Setting the type away and back re-runs the uniqueness rule, and the loaded row must
            // not count as a duplicate of itself.
            loaded.BettermentTypeName = "Pad print";
            loaded.BettermentTypeName = "Screen print";
            Assert.True(loaded.IsValid);

            // A second details object for the same customer and type is invalid before any save;
            // another type makes it valid, so the rule is per customer and type.
            var second = BettermentDetails.NewBettermentDetails(customerId);
            second.BettermentTypeName = "Screen print";
            Assert.False(second.IsValid);
            second.BettermentTypeName = "Embroidery";
            Assert.True(second.IsValid);
        }
    }
}
