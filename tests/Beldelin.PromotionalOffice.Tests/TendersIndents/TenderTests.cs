using System;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    // D1: a new tender takes its defaults (creator, default storage location, currency), the
    // customer's data and the dispatch type's texts; a tender without positions is never valid, so
    // its save is refused.
    public class TenderTests
    {
        [Fact]
        public void NewTenderTakesCustomerAndDispatchTypeButIsNotSavedWithoutPositions()
        {
            ClientStart.SignIn();
            var dispatchType = DispatchTypeEdit.CreateNew();
            dispatchType.Show = "Post";
            dispatchType.Description = "Parcel post";
            dispatchType = dispatchType.Save();
            var customer = Customer.NewCustomer();
            customer.Name = "Tender customer " + Guid.NewGuid().ToString("N").Substring(0, 10);
            customer.MainPostAddress.City = "Berlin";
            customer.ContactPersons[0].LastName = "Miller";
            customer = customer.Save();

            var tender = Tender.NewTender();
            Assert.Equal(1L, tender.CreatorId);
            Assert.True(tender.StorageLocationId > 0);
            Assert.Equal(1L, tender.CustomerCurrencyId);
            tender.SetCustomer(customer.CustomerId);
            tender.TenderCategoriesId = 1;
            tender.DispatchTypeId = dispatchType.DispatchTypeId;
            tender.NumberRangeId = Guid.NewGuid();
            Assert.Equal(customer.Name, tender.CustomerName);
            Assert.Equal("Berlin", tender.TenderIndentAddress.PostAddress.City);
            Assert.Equal("Post", tender.DispatchTypeShow);

            Assert.Empty(tender.BrokenRulesCollection);
            Assert.False(tender.IsValid);
            Assert.Throws<Csla.Rules.ValidationException>(() => tender.Save());
        }
    }
}
