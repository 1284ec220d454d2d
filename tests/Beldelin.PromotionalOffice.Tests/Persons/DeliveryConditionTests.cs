/*
 * Tests automatic delivery conditions and number ranges through the signed-in client. A condition
 * is added to the shared list, checked for validity, saved and found again by its unique
 * description. It is then seen in the lookup and assigned to a pair of countries and to a
 * customer. Number ranges are added and saved as a list, and a new range gets one counter per
 * counter type. Deleting a range that another range's counter refers to makes that counter refer
 * to the default range's counter instead.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.AdminstrationManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // Automatic delivery conditions are kept as a list, offered as a lookup, assigned to
    // countries and to a customer; number ranges are kept with their counters.
    public class DeliveryConditionTests
    {
        [Fact]
        public void DeliveryConditionIsSavedLookedUpAndAssigned()
        {
            ClientStart.SignIn();
            string description = CustomerTests.UniqueName("Free from 100");
            var conditions = AutomaticDeliveryConditionList.GetList();
            var condition = (AutomaticDeliveryConditionItem)((IBindingList)conditions).AddNew();
            condition.Description = description;
            // A description alone does not make the item valid. Once the goods value and the
            // special price are set, it validates.
            Assert.False(condition.IsValid);
            condition.ValueOfGoodsFrom = 100m;
            condition.SpecialPriceForExpense = 0m;
            Assert.True(condition.IsValid);
            conditions = conditions.Save();
            // The Guid id is read from a fresh list by the unique description and then used for
            // the lookup and both assignments.
            Guid id = AutomaticDeliveryConditionList.GetList().Single(c => c.Description == description).AutomaticDeliveryConditionId;
            Assert.Equal(100m, AutomaticDeliveryConditionList.GetList().Single(c => c.AutomaticDeliveryConditionId == id).ValueOfGoodsFrom);
            Assert.Contains(AutomaticDeliveryConditionLookupList.GetList(), l => l.Key == id && l.Description == description);

            var countries = CountryAssignedAutomaticDeliveryConditionList.GetList();
            var country = (CountryAssignedAutomaticDeliveryConditionItem)((IBindingList)countries).AddNew();
            // The post-address and delivery-address countries are plain ids, and the check below
            // matches on the condition and the delivery country.
            country.CountryIdPostAddress = 1;
            country.CountryIdDeliveryAddress = 2;
            country.AutomaticDeliveryConditionId = id;
            countries.Save();
            Assert.Contains(CountryAssignedAutomaticDeliveryConditionList.GetList(), c => c.AutomaticDeliveryConditionId == id && c.CountryIdDeliveryAddress == 2);

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Delivered");
            // AddKey assigns the condition by its id alone, and the customer loaded again after
            // saving contains it.
            customer.CustomerAssignedAutomaticDeliveryConditions.AddKey(id);
            customer = customer.Save();
            Assert.True(Customer.GetCustomer(customer.CustomerId).CustomerAssignedAutomaticDeliveryConditions.Contains(id));
        }

        [Fact]
        public void NumberRangeIsSavedWithItsCounters()
        {
            ClientStart.SignIn();
            string name = CustomerTests.UniqueName("Range");
            var ranges = NumberRangeList.GetList();
            // The default range is expected in every fetched list, and the test relies on it again
            // when a range is deleted.
            Assert.Contains(ranges, r => r.NumberRangeId == NumberRangeList.DefaultNumberRangeId);
            var range = (NumberRangeItem)((IBindingList)ranges).AddNew();
            range.Name = name;
            range.Description = "second branch";
            ranges = ranges.Save();

            var saved = NumberRangeList.GetList().Single(r => r.Name == name);
            // The saved range is given a non-empty Guid id.
            Assert.NotEqual(Guid.Empty, saved.NumberRangeId);
            Assert.Equal("second branch", saved.Description);
            // The range gets one counter per value of NumberRangeCounterTypeEnum: an enum with
            // five values would give five counters.
            Assert.Equal(Enum.GetValues(typeof(NumberRangeCounterTypeEnum)).Length, saved.NumberRangeCounters.Count);
        }

        [Fact]
        public void DeletedNumberRangeHandsItsBorrowersToTheDefaultRange()
        {
            ClientStart.SignIn();
            var ranges = NumberRangeList.GetList();
            var lender = (NumberRangeItem)((IBindingList)ranges).AddNew();
            lender.Name = CustomerTests.UniqueName("Lender");
            var borrower = (NumberRangeItem)((IBindingList)ranges).AddNew();
            borrower.Name = CustomerTests.UniqueName("Borrower");
            // The borrower's invoice counter refers to the lender's invoice counter before either
            // is saved, so both ranges and the reference are stored in one save.
            borrower.GetCounter(NumberRangeCounterTypeEnum.Invoice).UseOtherRangeId = lender.GetCounter(NumberRangeCounterTypeEnum.Invoice).NumberRangeCounterId;
            ranges.Save();
            // A freshly read list is clean: saving it rewrites no counter with the values it read.
            ranges = NumberRangeList.GetList();
            // The lender is removed from the freshly read list, and saving that list deletes it.
            ranges.Remove(ranges.GetItemById(lender.NumberRangeId));
            ranges.Save();

            ranges = NumberRangeList.GetList();
            Assert.DoesNotContain(ranges, r => r.NumberRangeId == lender.NumberRangeId);
            // After the deletion, the borrower's invoice counter refers to the default range's
            // invoice counter.
            Assert.Equal(ranges.GetItemById(NumberRangeList.DefaultNumberRangeId).GetCounter(NumberRangeCounterTypeEnum.Invoice).NumberRangeCounterId,
                ranges.GetItemById(borrower.NumberRangeId).GetCounter(NumberRangeCounterTypeEnum.Invoice).UseOtherRangeId);
        }
    }
}
