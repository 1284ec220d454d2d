/*
 * Both tests attach a customer built by SavedCustomer and one position of a new article, save, and
 * read the document back to compare signs, branches, discount values and phone number. The indent
 * test saves twice, the second time after changing the position quantity, and checks both indent
 * ids. The tender test saves once and reads the latest tender.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Persons;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    // A tender or indent keeps the customer's signs, branches and the discounts valid on its
    // date when it is saved (an indent's new revision too), and shows the customer's phone number.
    public class CustomerDataTests
    {
        /// <summary>
        /// Runs before each test, so each one is signed in and formats with the de-DE culture.
        /// </summary>
        public CustomerDataTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        /// <summary>
        /// Adds a discount to the customer discount list through IBindingList.AddNew, saves the
        /// whole list and returns the saved entry found by its Show, which is the instance linked
        /// to the customer.
        /// </summary>
        private static Discount SavedDiscount(byte value, DateTime? validTill)
        {
            var discounts = DiscountList.GetList(PrimaryReferenceType.Customer);
            var discount = (Discount)((IBindingList)discounts).AddNew();
            // Eight characters from position 2 of a unique name form the Show that the lookup
            // after saving matches on.
            string show = CustomerTests.UniqueName("D").Substring(2, 8);
            discount.Show = show;
            discount.Description = value + " %";
            discount.Value = value;
            discount.ValidTill = validTill;
            return discounts.Save().Single(d => d.Show == show);
        }

        // A customer with two signs, two branches, discounts of 5 % and 2 % and an expired one of 9 %, and a phone number.
        private static long SavedCustomer()
        {
            var signs = ShowDescriptionList.GetList(ShowDescriptionSourceEnum.CustomerSign);
            SignTests.AddSign(signs, "first sign");
            SignTests.AddSign(signs, "second sign");
            // Each list is saved before linking and reassigned, so the entries read below carry
            // their stored PrimaryId.
            signs = signs.Save();
            var branches = ShowDescriptionList.GetList(ShowDescriptionSourceEnum.Branch);
            SignTests.AddSign(branches, "first branch");
            SignTests.AddSign(branches, "second branch");
            branches = branches.Save();

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Signed customer");
            customer.PhoneNumber = "+49 40 555123";
            customer.ContactPersons[0].LastName = "Meier";
            // With i of 1 and 2, Count - i picks the last two entries of each saved list, which
            // the expected descriptions show are the two just added.
            for (int i = 1; i <= 2; i++)
            {
                customer.CustomerAssignedCustomerSigns.AddId(signs[signs.Count - i].PrimaryId);
                customer.CustomerAssignedBranchs.AddId(branches[branches.Count - i].PrimaryId);
            }
            customer.Discounts.Add(SavedDiscount(5, null));
            customer.Discounts.Add(SavedDiscount(2, null));
            // Ten days past its ValidTill, this 9 % discount is expected in neither document,
            // leaving only 2 and 5.
            customer.Discounts.Add(SavedDiscount(9, DateTime.Today.AddDays(-10)));
            return customer.Save().CustomerId;
        }

        [Fact]
        public void IndentKeepsCustomersSignsBranchesValidDiscountsOnItsRevisions()
        {
            var indent = Indent.NewIndent();
            indent.SetCustomer(SavedCustomer());
            indent.IndentCategoriesId = 1;
            indent.NumberRangeId = Guid.NewGuid();
            indent.AddNewIndentPosition(ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("I"), "Pen").ArticleColorSizes[0].LinkArticleColorSizeId,
                new Quantity(10m, ""));
            long firstId = indent.Save().IndentId;
            var loaded = Indent.GetByPrimaryId(firstId);
            loaded.IndentPositions[0].Quantity = new Quantity(20m, "");
            long revisedId = loaded.Save().IndentId;
            // Saving the changed indent gives a new id, the revision, and both ids are checked in
            // the loop below.
            Assert.NotEqual(firstId, revisedId);

            foreach (var read in new[] { Indent.GetByPrimaryId(firstId), Indent.GetByPrimaryId(revisedId) })
            {
                Assert.Equal(new[] { "first sign", "second sign" }, read.IndentSigns.Select(s => s.Description).OrderBy(d => d));
                Assert.Equal(new[] { "first branch", "second branch" }, read.IndentBranches.Select(b => b.Description).OrderBy(d => d));
                // Values are sorted before comparing, so the order the discounts come back in does
                // not matter.
                Assert.Equal(new byte[] { 2, 5 }, read.IndentDiscounts.Select(d => d.Value).OrderBy(v => v));
                Assert.Equal("+49 40 555123", read.PhoneValue);
            }
        }

        [Fact]
        public void TenderKeepsCustomersSignsBranchesAndValidDiscounts()
        {
            var tender = Tender.NewTender();
            tender.SetCustomer(SavedCustomer());
            tender.TenderCategoriesId = 1;
            tender.NumberRangeId = Guid.NewGuid();
            tender.AddNewTenderPosition(ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("T"), "Pen").ArticleColorSizes[0].LinkArticleColorSizeId,
                new Quantity(10m, ""));

            // The id that Save returns is read back through GetLatestTender.
            var loaded = Tender.GetLatestTender(tender.Save().TenderId);
            Assert.Equal(new[] { "first sign", "second sign" }, loaded.TenderSigns.Select(s => s.Description).OrderBy(d => d));
            Assert.Equal(new[] { "first branch", "second branch" }, loaded.TenderBranches.Select(b => b.Description).OrderBy(d => d));
            Assert.Equal(new byte[] { 2, 5 }, loaded.TenderDiscounts.Select(d => d.Value).OrderBy(v => v));
            Assert.Equal("+49 40 555123", loaded.PhoneValue);
        }
    }
}
