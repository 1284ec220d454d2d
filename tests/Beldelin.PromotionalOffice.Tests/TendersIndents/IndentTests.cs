using System;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    // D3: a new indent takes its defaults (creator, default storage location, currency) and the
    // customer's data; an indent without positions is never valid, so its save is refused.
    public class IndentTests
    {
        [Fact]
        public void NewIndentTakesCustomerButIsNotSavedWithoutPositions()
        {
            ClientStart.SignIn();
            var customer = Customer.NewCustomer();
            customer.Name = "Indent customer " + Guid.NewGuid().ToString("N").Substring(0, 10);
            customer.MainPostAddress.City = "Hamburg";
            customer.ContactPersons[0].LastName = "Meier";
            customer = customer.Save();

            var indent = Indent.NewIndent();
            Assert.Equal(1L, indent.CreatorId);
            Assert.True(indent.StorageLocationId > 0);
            indent.SetCustomer(customer.CustomerId);
            Assert.Equal(customer.Name, indent.CustomerName);
            Assert.Equal("Hamburg", indent.TenderIndentAddress.PostAddress.City);

            Assert.False(indent.IsValid);
            Assert.Throws<Csla.Rules.ValidationException>(() => indent.Save());
        }
    }
}
