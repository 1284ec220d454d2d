/*
 * Tests composite articles and the combination dialog: each test builds and saves articles through
 * the library, reads them back and checks prices and contents. xUnit builds a new instance for
 * every test, so the constructor signs in and sets the culture before each one. The priced-part
 * test must save the part first, because the composite's sub-article is created from the saved
 * variant's link id. The nested-option test needs no database: it builds options in memory through
 * NewOption and checks the price that results from the chained quantities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // A composite article takes a sub-article priced at its quantity, is saved and read back,
    // and prices itself from its sub-articles, which cannot be deleted while it uses them; an article's combination dialog shows its variants.
    public class CompositeArticleTests
    {
        /// <summary>
        /// Runs before every test, since xUnit creates a fresh instance per test; the fixed de-DE
        /// culture keeps culture-dependent formatting and parsing the same on every machine.
        /// </summary>
        public CompositeArticleTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [Fact]
        public void CompositeArticleIsPricedFromItsSubArticles()
        {
            // The part gets two selling tiers, 1 unit at 0.40 and 3 units at 0.30; the sub-article
            // below picks the 3-unit tier.
            var part = Article.NewArticle();
            part.SetNewMainSupplier(ArticleTests.NewSupplierId());
            part.ArticleNumber = ArticleTests.UniqueNumber("T-");
            part.ArticleTexts.Get(ArticleTextType.ArticleName, Language.DefaultLanguage).Value = "Pen refill";
            foreach (var tier in new[] { new { Units = 1L, Price = 0.40m }, new { Units = 3L, Price = 0.30m } })
            {
                // AddNew on IBindingList creates the Relay and adds it to the list; the cast back
                // gives access to its fields.
                var relay = (Relay)((IBindingList)part.ArticleColorSizes[0].SellingRelays).AddNew();
                relay.AmountOfUnits = tier.Units;
                relay.Price = tier.Price;
            }
            // Save returns the stored article, and the variant's link id read next exists only
            // after this; part is reassigned so later reads see the saved state.
            part = part.Save();
            long partLacsId = part.ArticleColorSizes[0].LinkArticleColorSizeId;

            var composite = Article.NewArticle(PrimaryReferenceType.ComposedArticle);
            composite.SetNewMainSupplier(ArticleTests.NewSupplierId());
            composite.ArticleNumber = ArticleTests.UniqueNumber("U-");
            // Quantity 3 reaches the 3-unit tier, so the sub-article costs 0.30 rather than 0.40,
            // and its text is the part's default-language name.
            var sub = composite.SubArticles.GetNewSubArticle(partLacsId, Language.DefaultLanguage, new Quantity(3));
            Assert.Equal(0.30m, sub.SellingPrice);
            Assert.Equal("Pen refill", sub.ArticleText);
            composite = composite.Save();

            Assert.True(composite.IsComposite);
            // Assert.Single checks that exactly one sub-article survives the round trip and
            // returns it.
            var loaded = Assert.Single(composite.SubArticles);
            Assert.Equal(part.ArticleId, loaded.SubArticleId);
            Assert.Equal(3m, loaded.Quantity.Amount);
            Assert.Equal(0.30m, loaded.SellingPrice);
            // The calculated tier is quantity times unit price: 3 × 0.30 = 0.90.
            Assert.Equal(0.90m, Assert.Single(composite.SubArticles.GetCalculatedRelay(true)).Price);

            // A sub-article is in use: deleting it is skipped (error 60003), it stays.
            var argument = ArticleSearchArgument.CreateNonRestricted();
            // The part's own number finds exactly this article in the search, and that result is
            // what DeleteArticles receives.
            argument.SearchString = part.MyArticleNumber;
            Article.DeleteArticles(new[] { Assert.Single(ArticleSearchResultList.Search(argument)) });
            // GetArticle still returns the part by its id, which shows the delete did not remove
            // it.
            Assert.Equal(part.ArticleId, Article.GetArticle(part.ArticleId).ArticleId);
        }

        [Fact]
        public void CombinationDialogShowsTheArticlesVariants()
        {
            // The helper from ArticleTests yields a saved article named Notebook whose first
            // variant the dialog must list.
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("V-"), "Notebook");

            var dialog = ArticleCombinationDialogFactory.GetDialogItem(article.ArticleId);
            Assert.Equal("Notebook", dialog.Name);
            // The dialog has two entries and the article's first variant is at index 1, so the
            // test depends on that order.
            Assert.Equal(2, dialog.ColorSizes.Count);
            Assert.Equal(article.ArticleColorSizes[0].LinkArticleColorSizeId, dialog.ColorSizes[1].LinkArticleColorSizeId);
            // A fresh article has no combinations and is not a configured product.
            Assert.Empty(ArticleCombinationObject.GetObject(article.ArticleId).ArticleCombinations);
            Assert.False(Article.IsConfiguratedProduct(article.ArticleId));
        }

        // An option chosen with one selling tier of the given price, taking numerator per denominator pieces.
        private static ChildElement NewOption(long numerator, long denominator, decimal price)
        {
            // One selling tier with only its price set; together with a base quantity of 1 that
            // price is the price per piece.
            var relays = RelayList.Create(true);
            ((Relay)((IBindingList)relays).AddNew()).Price = price;
            var colorSize = new PossibleColorSize(null, new List<long>(), DateTime.Today) { SellingPriceBaseQuantity = new Quantity(1), ArticleSellingRelays = relays };
            return new ChildElement
            {
                CombinationType = CombinationTypeEnum.SelectOne,
                SelectedSelection = new PossableSelectionItem { QuantityNumerator = new Quantity(numerator), QuantityDenominator = new Quantity(denominator), SelectedColorSize = colorSize }
            };
        }

        // 100 pieces take 2 per 5 of an option (40 at 1.00) and 3 per 4 of that of its nested option (30 at 1.00).
        [Fact]
        public void NestedOptionIsPricedAtTheChainedQuantity()
        {
            var option = NewOption(2, 5, 1.00m);
            // Adding it to the chosen variant's children makes its ratio chain onto the outer
            // option's quantity rather than onto the order's 100.
            option.SelectedSelection.SelectedColorSize.Childs.Add(NewOption(3, 4, 1.00m));
            // A single tier row of 100 pieces in the unit of a plain Quantity(1); its price is
            // read after CalculatePrice has run.
            var tiers = new QuantityPriceItemList(new Quantity(1).Unit);
            ((QuantityPriceItem)((IBindingList)tiers).AddNew()).Quantity = new Quantity(100);

            option.CalculatePrice(tiers, new Quantity(1), new Quantity(1));
            // The outer option's 40.00 plus the nested option's 30.00 gives 70.00.
            Assert.Equal(70.00m, tiers[0].Price);
        }
    }
}
