/*
 * Adds a category with a random Show value to the tender category list and saves it, then reloads
 * it to check Value and that it is not in use. It then changes Value and saves, and finally
 * removes the category and saves.
 */
using System;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    // Tender categories are added, changed and removed through their list and read back with
    // their usage.
    public class CategoryTests
    {
        [Fact]
        public void TenderCategoryIsAddedChangedAndRemoved()
        {
            ClientStart.SignIn();
            // Eleven characters from a new GUID keep the Show apart from existing categories, so
            // each Single finds only this one.
            string show = "C" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var list = TenderCategoriesList.GetList();
            var category = (TenderCategories)list.AddNew();
            category.Show = show;
            category.Value = "Fair";
            category.ColorValue = "Red";
            list = list.Save();

            category = TenderCategoriesList.GetList().Single(c => c.Show == show);
            Assert.Equal("Fair", category.Value);
            Assert.False(category.IsInUse);

            list = TenderCategoriesList.GetList();
            list.Single(c => c.Show == show).Value = "Trade fair";
            list = list.Save();
            Assert.Equal("Trade fair", TenderCategoriesList.GetList().Single(c => c.Show == show).Value);

            // Removal works on the list returned by the previous Save.
            list.Remove(list.Single(c => c.Show == show));
            list.Save();
            Assert.DoesNotContain(TenderCategoriesList.GetList(), c => c.Show == show);
        }
    }
}
