/*
 * Tests the lookup data around articles: colours, sizes, product groups, and the small lists such
 * as duties, sales taxes, units, ideas and print groups. Every row created gets a code from a
 * random GUID prefix, so runs do not collide and rows can be found again by that code. Each list
 * follows the same cycle: AddNew, Save, change the row in the list that Save returned, save again,
 * then read through a fresh GetList or a selection list. Translations are checked by reading the
 * same row in different languages. Product groups and ideas are also linked to a newly saved
 * article and read back from it.
 */
using System;
using System.Globalization;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.SelectionLists;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // Colours and sizes are created with their names per language and found by key and id, a
    // product group gets a translation and is listed in it and by article, and the small lookup
    // lists are read, their rows inserted and updated, and an idea linked to an article.
    public class LookupTableTests
    {
        public LookupTableTests()
        {
            // Runs before every test, because xUnit builds a new instance each time.
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [Fact]
        public void ColorAndSizeAreSavedWithTheirNames()
        {
            // The letter K plus the first eight hex digits of a new GUID gives a key that another
            // run is unlikely to use; the colour and the size both take it.
            string key = "K" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var color = ColorEdit.CreateNew();
            color.ColorKey = key;
            // Each AddText stores the name for one language; the reads below in en and de show
            // which name each lookup returns.
            color.AddText(Language.GetLanguage("de"), "Rot");
            color.AddText(Language.GetLanguage("en"), "Red");
            color = color.Save();

            // The colour's translations from GetById include the English name.
            Assert.Contains(ColorEdit.GetById(color.ColorId).Translations, t => t.Value == "Red");
            Assert.Equal(color.ColorId, ColorKeys.GetColor(key).ColorId);
            Assert.Equal("Red", Colors.GetList(Language.GetLanguage("en")).GetItemByKey(color.ColorId).Value);
            // ColorHelper.GetColorName takes no language and returns the German name here.
            Assert.Equal("Rot", ColorHelper.GetColorName(color.ColorId));
            Assert.Equal("Rot", ColorSelectionList.GetList(Language.GetLanguage("de")).GetItem(color.ColorId).Text);
            // The saved colour's own row is no duplicate of its key.
            var edited = ColorEdit.GetById(color.ColorId);
            // Setting another key and then the original one re-runs the key rule against the
            // stored row.
            edited.ColorKey = key + "2";
            edited.ColorKey = key;
            Assert.True(edited.IsValid);

            // The size takes the same key as the colour and still saves, so colour keys and size
            // keys do not clash.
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
            // Show gets a random P code, and the English text gets that code with E appended and
            // its own description.
            group.Show = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            group.Description = "Textiles";
            group.AddText(Language.GetLanguage("en"), group.Show + "E", "Textiles EN");
            group = group.Save();
            // The second save after changing the description checks that the stored group is
            // updated.
            group.Description = "Textiles and bags";
            group = group.Save();

            // The base description is read back by id and in the selection list, while the English
            // list shows the translated description instead.
            Assert.Equal("Textiles and bags", ProductGroupEdit.GetById(group.ArticleGroupId).Description);
            Assert.Equal("Textiles and bags", ArticleGroupSelectionList.GetList().Single(g => g.ArticleGroupId == group.ArticleGroupId).Description);
            Assert.Equal("Textiles EN", ArticleGroupList.GetList(Language.GetLanguage("en")).Single(g => g.ArticleGroupId == group.ArticleGroupId).Description);

            var article = Article.NewArticle();
            article.SetNewMainSupplier(ArticleTests.NewSupplierId());
            article.ArticleNumber = ArticleTests.UniqueNumber("Y-");
            // AddArticleGroup links the saved group, and GetListByOwner then finds exactly that
            // group for the article.
            article.AddArticleGroup(group);
            article = article.Save();
            Assert.Equal(group.ArticleGroupId, Assert.Single(ArticleGroupList.GetListByOwner(article.ArticleId)).ArticleGroupId);
        }

        [Fact]
        public void LookupListsAreRead()
        {
            // Rows with id 1 must exist for sales tax and weight unit; the other lists are only
            // read, so any content passes.
            Assert.Contains(SalesTaxList.GetList(), t => t.SaleTaxId == 1);
            Assert.Contains(WeightUnitList.GetList(), u => u.WeightUnitId == 1);
            Assert.NotNull(DutyList.GetList());
            Assert.NotNull(QuantityUnitList.GetList());
            Assert.NotNull(IdeaList.GetList());
            Assert.NotNull(PrintGroupList.GetList());
        }

        // Each lookup list inserts a new row and updates it against its row version; the selection
        // lists show the base rows.
        [Fact]
        public void LookupRowsAreInsertedAndUpdated()
        {
            // One random code marks the new row in each list, so the rows can be found again with
            // Single.
            string show = "L" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var duties = DutyList.GetList();
            var duty = duties.AddNew();
            duty.Show = show;
            duty.Description = "Duty";
            duty.DutyNumber = "6109";
            duty.CustomsTariffRate = 12m;
            // Save returns the list to change next, so the result is assigned back before the
            // update.
            duties = duties.Save();
            duties.Single(d => d.Show == show).Description = "Duty 2";
            duties = duties.Save();
            // The tariff rate set on insert survives the description change, and the selection
            // list shows the new description.
            Assert.Equal(12m, DutyList.GetList().Single(d => d.Show == show).CustomsTariffRate);
            Assert.Equal("Duty 2", DutySelectionList.GetList().Single(d => d.Show == show).Description);

            var taxes = SalesTaxList.GetList();
            taxes.AddNew().Show = show;
            taxes = taxes.Save();
            // Percent is set only by the update, since the insert set only the code.
            taxes.Single(t => t.Show == show).Percent = 7m;
            taxes.Save();
            Assert.Equal(7m, SalesTaxList.GetList().Single(t => t.Show == show).Percent);

            var quantityUnits = QuantityUnitList.GetList();
            quantityUnits.AddNew().Show = show;
            quantityUnits = quantityUnits.Save();
            // The update changes the code itself, so the unit is found afterwards by its new
            // value.
            quantityUnits.Single(u => u.Show == show).Show = show + "Q";
            quantityUnits.Save();
            Assert.Contains(QuantityUnitList.GetList(), u => u.Show == show + "Q");

            var weightUnits = WeightUnitList.GetList();
            var weightUnit = weightUnits.AddNew();
            weightUnit.Show = show;
            // Factor goes from 1000 to 0.001 and is read back as a double and compared exactly.
            weightUnit.Factor = 1000;
            weightUnits = weightUnits.Save();
            weightUnits.Single(u => u.Show == show).Factor = 0.001;
            weightUnits.Save();
            Assert.Equal(0.001, WeightUnitList.GetList().Single(u => u.Show == show).Factor);

            var ideas = IdeaList.GetList();
            var idea = ideas.AddNew();
            idea.Show = show;
            idea.Description = "Idea";
            ideas = ideas.Save();
            ideas.Single(i => i.Show == show).Description = "Idea 2";
            ideas.Save();
            Assert.Equal("Idea 2", IdeaSelectionList.GetList().Single(i => i.Show == show).Description);
            var article = Article.NewArticle();
            article.SetNewMainSupplier(ArticleTests.NewSupplierId());
            article.ArticleNumber = ArticleTests.UniqueNumber("L-");
            // The idea is read fresh and MakeNew is called on it before it is added to the unsaved
            // article; after saving, the article holds exactly that idea id.
            idea = IdeaList.GetList().Single(i => i.Show == show);
            idea.MakeNew();
            article.Ideas.Add(idea);
            article = article.Save();
            Assert.Equal(idea.IdeaId, Assert.Single(article.Ideas).IdeaId);

            // Print groups go through the same insert-then-update cycle, read back through a fresh
            // GetList.
            var printGroups = PrintGroupList.GetList();
            var printGroup = printGroups.AddNew();
            printGroup.Show = show;
            printGroup.Description = "Print group";
            printGroups = printGroups.Save();
            printGroups.Single(g => g.Show == show).Description = "Print group 2";
            printGroups.Save();
            Assert.Equal("Print group 2", PrintGroupList.GetList().Single(g => g.Show == show).Description);
        }
    }
}
