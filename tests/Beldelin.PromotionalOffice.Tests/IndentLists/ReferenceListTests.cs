/*
 * Each test signs in and works through the library's editable lists: items are created by casting
 * the list to IBindingList and calling AddNew, and Save returns the saved list, which is kept and
 * searched again for the stored item and its id. Links the lists do not expose are written
 * straight into the tables, and lists are reloaded after each such write so derived flags are read
 * fresh.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.IndentLists
{
    // The status and position-state lists start with their "no status" entry and find unknown
    // ids as null or as an empty state; an indent category is saved and, once an indent uses it,
    // not removed; finishing positions are added, deactivated and removed; a new indent takes the
    // customer's signs and branches and only the discounts valid today.
    public class ReferenceListTests
    {
        [Fact]
        public void StatusAndPositionStateListsReadTheStoredStates()
        {
            ClientStart.SignIn();
            var indentStates = IndentStatusList.GetList();
            // Index 0 holds status id 0, ahead of the stored states.
            Assert.Equal(0L, indentStates[0].IndentStatusId);
            Assert.Equal("Closed", indentStates.GetItem(2).TranslatedName);
            // An unknown id gives null from GetItem rather than an exception.
            Assert.Null(indentStates.GetItem(99));
            var tenderStates = TenderStatusList.GetList();
            Assert.Equal(0L, tenderStates[0].TenderStatusId);
            Assert.Equal("Closed", tenderStates.GetItem(2).TranslatedName);

            // Asking for id 0 yields the entry with id 1, while the unknown id 99 below yields an
            // empty state with id 0 instead of null.
            Assert.Equal(1, PositionStateList.GetById(0).PositionStateId);
            var complete = PositionStateList.GetById(8);
            // State 8 is expected to carry the colour red 0, green 128, blue 0.
            Assert.Equal(new[] { 0, 128, 0 }, new[] { complete.Red, complete.Green, complete.Blue });
            Assert.Equal(0, PositionStateList.GetById(99).PositionStateId);
        }

        [Fact]
        public void IndentCategoryInUseIsNotRemoved()
        {
            ClientStart.SignIn();
            string show = "C" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var list = IndentCategoriesList.GetList();
            // The list is cast to IBindingList to reach AddNew, whose object result is cast back
            // to the item type.
            var category = (IndentCategories)((IBindingList)list).AddNew();
            category.Show = show;
            category.Value = "Sample";
            list.Save();
            // The category is read back from a fresh list, matched by its unique Show, to get its
            // stored id and IsInUse.
            category = IndentCategoriesList.GetList().Single(c => c.Show == show);
            Assert.False(category.IsInUse);

            long indentId = IndentOpenCloseTests.InsertIndent(IndentOpenCloseTests.SavedCustomer(), IndentOpenCloseTests.NewIndentNumber(), 0, false, 0);
            Security.SecurityData.Execute("UPDATE Indent SET IndentCategoriesId = @Category WHERE IndentId = @Id", "Category", category.PrimaryId, "Id", indentId);
            // The list is reloaded so IsInUse reflects the indent just pointed at the category by
            // SQL.
            list = IndentCategoriesList.GetList();
            var used = list.Single(c => c.Show == show);
            Assert.True(used.IsInUse);
            // Removal is refused with an InvalidOperationException whose message is the key
            // "CategorieInUse".
            Assert.Equal("CategorieInUse", Assert.Throws<InvalidOperationException>(() => list.Remove(used)).Message);
        }

        [Fact]
        public void BettermentPositionIsAddedDeactivatedAndRemoved()
        {
            ClientStart.SignIn();
            // Positions are named and shown in the client's language (here German).
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
            try
            {
            string name = "Sleeve " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var list = BettermentPositionList.GetList(true);
            var position = (BettermentPosition)((IBindingList)list).AddNew();
            // The name is set only for German, the culture set above, and the saved position is
            // then found by it through ShortShowString.
            position.MyLanguageList.GetItem(Language.German).Value = name;
            // Save returns a new list object, so each step goes on with the returned list.
            list = list.Save();
            long id = list.Single(p => p.ShortShowString == name).BettermentPositionId;
            Assert.True(id > 0);

            list = BettermentPositionList.GetList(true);
            list.GetItem(id).IsActive = false;
            list = list.Save();
            Assert.True(BettermentPositionList.GetList(true).Contains(id));
            // GetList(true) still holds the deactivated position, while GetList(true, true) leaves
            // it out.
            Assert.False(BettermentPositionList.GetList(true, true).Contains(id));

            list = BettermentPositionList.GetList(true);
            list.Remove(list.GetItem(id));
            list.Save();
            Assert.False(BettermentPositionList.GetList(true).Contains(id));
            }
            finally
            {
                // The culture is restored even when an assertion fails, since CurrentCulture stays
                // set on the thread later tests may run on.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void NewIndentTakesCustomerSignsBranchesAndValidDiscounts()
        {
            ClientStart.SignIn();
            string key = Guid.NewGuid().ToString("N").Substring(0, 8);
            var signs = ShowDescriptionList.GetList(ShowDescriptionSourceEnum.CustomerSign);
            var sign = (ShowDescriptionItem)((IBindingList)signs).AddNew();
            sign.Show = key;
            sign.Description = "sign " + key;
            signs = signs.Save();
            var branches = ShowDescriptionList.GetList(ShowDescriptionSourceEnum.Branch);
            var branch = (ShowDescriptionItem)((IBindingList)branches).AddNew();
            branch.Show = key;
            branch.Description = "branch " + key;
            branches = branches.Save();
            var discounts = DiscountList.GetList(PrimaryReferenceType.Customer);
            var valid = (Discount)((IBindingList)discounts).AddNew();
            valid.Show = key;
            valid.Description = "valid " + key;
            valid.Value = 3;
            var expired = (Discount)((IBindingList)discounts).AddNew();
            // The second discount gets its own Show, the key's first seven characters plus x.
            expired.Show = key.Substring(0, 7) + "x";
            expired.Description = "expired " + key;
            expired.Value = 4;
            // Valid till ten days ago makes this discount expired today.
            expired.ValidTill = new PODate(DateTime.Today.AddDays(-10));
            discounts = discounts.Save();

            var customer = Customer.NewCustomer();
            customer.Name = "List customer " + key;
            customer.ContactPersons[0].LastName = "Meier";
            customer.CustomerAssignedCustomerSigns.AddId(signs.Cast<ShowDescriptionItem>().Single(s => s.Show == key).PrimaryId);
            customer.CustomerAssignedBranchs.AddId(branches.Cast<ShowDescriptionItem>().Single(s => s.Show == key).PrimaryId);
            // Discounts are looked up in the saved list by description, because the saved list
            // holds the stored objects with their ids.
            customer.Discounts.Add(discounts.Single(d => d.Description == valid.Description));
            customer.Discounts.Add(discounts.Single(d => d.Description == expired.Description));
            customer = customer.Save();

            var indent = Indent.NewIndent();
            // SetCustomer is expected to copy the customer's one sign and one branch, and of the
            // two discounts only the one without a past ValidTill.
            indent.SetCustomer(customer.CustomerId);
            Assert.Equal("sign " + key, Assert.Single(indent.IndentSigns).Description);
            Assert.Equal("branch " + key, Assert.Single(indent.IndentBranches).Description);
            Assert.Equal("valid " + key, Assert.Single(indent.IndentDiscounts).Description);
        }
    }
}
