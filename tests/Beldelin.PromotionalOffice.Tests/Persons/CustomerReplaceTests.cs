/*
 * Creates two customer discounts and saves a customer with the first one. CustomerReplace then
 * previews the customers that match both the source discount and the source agent, and replaces
 * both only for the previewed customer that is passed in. The result is checked by loading the
 * customer again.
 */
using System.ComponentModel;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // CustomerReplace previews the customers having a discount and an agent and replaces both by
    // others for the customers chosen.
    public class CustomerReplaceTests
    {
        [Fact]
        public void DiscountAndAgentOfThePreviewedCustomersAreReplaced()
        {
            ClientStart.SignIn();
            var discounts = DiscountList.GetList(PrimaryReferenceType.Customer);
            // Two unique show codes are cut from unique names. Substring(2, 8) skips the
            // one-letter prefix and its space and keeps eight of the random hex digits.
            var shows = new[] { CustomerTests.UniqueName("D").Substring(2, 8), CustomerTests.UniqueName("D").Substring(2, 8) };
            foreach (var show in shows)
            {
                var discount = (Discount)((IBindingList)discounts).AddNew();
                discount.Show = show;
                discount.Description = "replace";
                discount.Value = 3;
            }
            discounts = discounts.Save();
            // Save returns a new list, so each discount is found in it by its show code.
            var oldDiscount = discounts.Single(d => d.Show == shows[0]);
            var newDiscount = discounts.Single(d => d.Show == shows[1]);

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Replaced");
            customer.Discounts.Add(oldDiscount);
            customer = customer.Save();

            var replace = CustomerReplace.CreateNewCustomerReplace();
            replace.SourceDiscountId = oldDiscount.DiscountId;
            replace.TargetDiscountId = newDiscount.DiscountId;
            // The source agent is whatever agent the saved customer was given, so the preview
            // matches the customer on both criteria.
            replace.SourceUserId = customer.AgentId;
            replace.TargetUserId = 1;
            replace.UpdatePreviewList();
            var previewed = replace.PreviewList.Single(i => i.CustomerId == customer.CustomerId);
            // Only the items passed to DoReplace are changed, not the whole preview list.
            replace.DoReplace(new System.Collections.Generic.List<Beldelin.PromotionalOffice.Library.SearchModels.Customer.CustomerSearchResultItem> { previewed });

            var loaded = Customer.GetCustomer(customer.CustomerId);
            // Afterwards the customer holds exactly one discount, the new one, and agent 1.
            Assert.Equal(newDiscount.DiscountId, Assert.Single(loaded.Discounts).DiscountId);
            Assert.Equal(1, loaded.AgentId);
        }
    }
}
