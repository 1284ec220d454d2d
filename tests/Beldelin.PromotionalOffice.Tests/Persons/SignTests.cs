using System.Collections.Generic;
using System.ComponentModel;
using Beldelin.PromotionalOffice.Library.Commands.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // B5 (and B1's batch replace): customer signs are kept as a list, assigned to a customer and
    // replaced by another sign for chosen customers; so are branches.
    public class SignTests
    {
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
            long oldId = list[list.Count - 2].PrimaryId, newId = list[list.Count - 1].PrimaryId;
            Assert.True(oldId > 0 && newId > oldId);

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Signed");
            customer.CustomerAssignedCustomerSigns.AddId(oldId);
            customer = customer.Save();
            Assert.True(Customer.GetCustomer(customer.CustomerId).CustomerAssignedCustomerSigns.Contains(oldId));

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

            ReplaceBrachesForCustomerCommand.Execute(new List<long> { customer.CustomerId }, oldId, newId);
            var branches = Customer.GetCustomer(customer.CustomerId).CustomerAssignedBranchs;
            Assert.False(branches.Contains(oldId));
            Assert.True(branches.Contains(newId));
        }
    }
}
