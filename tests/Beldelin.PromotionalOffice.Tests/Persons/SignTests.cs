/*
 * Tests the show/description lists for customer signs and branches. AddSign puts new items into a
 * list, and saving the list gives them ids. A new customer is tied to the older id, and a replace
 * command run for that customer must swap it for the newer id. A third test saves one item in each
 * source, empties the formatter cache, and checks that the column formatter set up for each source
 * turns an id into that source's own short code.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Beldelin.PromotionalOffice.Library.Commands.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;
using System;
using System.Linq;
using Beldelin.Library.VisualElements.DataGrid;
using Beldelin.Library.VisualElements.DataGrid.GridUtils;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // Customer signs (also in the customers' batch replace) are kept as a list, assigned to a customer and
    // replaced by another sign for chosen customers; so are branches.
    public class SignTests
    {
        /// <summary>
        /// Adds an item to the unsaved list through IBindingList.AddNew with a unique
        /// eight-character short code and returns its PrimaryId as it is before saving; the callers
        /// here ignore the return value and read the ids from the saved list.
        /// </summary>
        internal static long AddSign(ShowDescriptionList list, string description)
        {
            var item = (ShowDescriptionItem)((IBindingList)list).AddNew();
            item.Show = CustomerTests.UniqueName("S").Substring(2, 8);
            item.Description = description;
            return item.PrimaryId;
        }

        [Fact]
        public void CustomerSignsAreSavedAssignedAndReplaced()
        {
            ClientStart.SignIn();
            var list = ShowDescriptionList.GetList(ShowDescriptionSourceEnum.CustomerSign);
            AddSign(list, "old sign");
            AddSign(list, "new sign");
            list = list.Save();
            // Relies on the saved list ending with the two new items in the order they were added:
            // the second-to-last is the old sign and the last is the new one, and the new id must
            // be the larger.
            long oldId = list[list.Count - 2].PrimaryId, newId = list[list.Count - 1].PrimaryId;
            Assert.True(oldId > 0 && newId > oldId);

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Signed");
            customer.CustomerAssignedCustomerSigns.AddId(oldId);
            customer = customer.Save();
            Assert.True(Customer.GetCustomer(customer.CustomerId).CustomerAssignedCustomerSigns.Contains(oldId));

            // The command gets the customer ids to change, then the id to remove and the id to put
            // in its place, which the assertions below check in that order.
            ReplaceCustomerSignsForCustomerCommand.Execute(new List<long> { customer.CustomerId }, oldId, newId);
            var signs = Customer.GetCustomer(customer.CustomerId).CustomerAssignedCustomerSigns;
            Assert.False(signs.Contains(oldId));
            Assert.True(signs.Contains(newId));
        }

        [Fact]
        public void CustomerBranchIsReplaced()
        {
            ClientStart.SignIn();
            var list = ShowDescriptionList.GetList(ShowDescriptionSourceEnum.Branch);
            AddSign(list, "old branch");
            AddSign(list, "new branch");
            list = list.Save();
            long oldId = list[list.Count - 2].PrimaryId, newId = list[list.Count - 1].PrimaryId;

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Branched");
            customer.CustomerAssignedBranchs.AddId(oldId);
            customer = customer.Save();

            // Same pattern as for signs, with the branch list and the branch replace command.
            ReplaceBrachesForCustomerCommand.Execute(new List<long> { customer.CustomerId }, oldId, newId);
            var branches = Customer.GetCustomer(customer.CustomerId).CustomerAssignedBranchs;
            Assert.False(branches.Contains(oldId));
            Assert.True(branches.Contains(newId));
        }

        [Fact]
        public void DescriptionColumnsOfDifferentSourcesShowTheirOwnShortCodes()
        {
            ClientStart.SignIn();
            var signs = ShowDescriptionList.GetList(ShowDescriptionSourceEnum.CustomerSign);
            var sign = (ShowDescriptionItem)((IBindingList)signs).AddNew();
            sign.Show = CustomerTests.UniqueName("S").Substring(2, 8);
            sign.Description = "column sign";
            signs = signs.Save();
            var branches = ShowDescriptionList.GetList(ShowDescriptionSourceEnum.Branch);
            var branch = (ShowDescriptionItem)((IBindingList)branches).AddNew();
            branch.Show = CustomerTests.UniqueName("B").Substring(2, 8);
            branch.Description = "column branch";
            branches = branches.Save();
            // The ids are taken from the saved lists, each found by its unique short code.
            long signId = signs.Cast<ShowDescriptionItem>().Single(s => s.Show == sign.Show).PrimaryId;
            long branchId = branches.Cast<ShowDescriptionItem>().Single(b => b.Show == branch.Show).PrimaryId;

            // Clears cached lookups so that the formatters read lists that already hold the items
            // just saved.
            ShowDescriptionLookupListFormatProvider.ClearCache();
            var signColumn = new PromoGridColumn();
            var branchColumn = new PromoGridColumn();
            ShowDescriptionLookupListFormatProvider.HandleColumn(signColumn, ShowDescriptionSourceEnum.CustomerSign);
            ShowDescriptionLookupListFormatProvider.HandleColumn(branchColumn, ShowDescriptionSourceEnum.Branch);
            var signFormat = (ICustomFormatter)signColumn.DisplayFormat.Format;
            var branchFormat = (ICustomFormatter)branchColumn.DisplayFormat.Format;

            // Each formatter must turn its own item's id into that item's short code, so the two
            // columns keep separate lookups per source.
            Assert.Equal(sign.Show, signFormat.Format(null, signId, null));
            Assert.Equal(branch.Show, branchFormat.Format(null, branchId, null));
        }
    }
}
