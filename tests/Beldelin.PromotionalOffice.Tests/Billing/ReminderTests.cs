using System;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // Dunning: reminders of an invoice.
    public class ReminderTests
    {
        // Marking an invoice as reminded twice adds two reminders of today, which the invoice
        // search counts; a reminder moved back a day and one deleted are saved with the list.
        [Fact]
        public void RemindedInvoiceListsItsRemindersAndTheSearchCountsThem()
        {
            ClientStart.SignIn();
            var invoice = InvoiceTests.NewSavedInvoice(50m);
            var marker = new List<ExportedMarkerItem> { new ExportedMarkerItem { PrimaryReferenceTypeId = PrimaryReferenceType.Invoice, PrimaryId = invoice.PrimaryId } };
            ReminderList.CountAllInvoicesUp(marker);
            ReminderList.CountAllInvoicesUp(marker);

            var reminders = ReminderList.GetListByOwner(PrimaryReferenceType.Invoice, invoice.PrimaryId);
            Assert.Equal(2, reminders.Count);
            Assert.All(reminders, reminder => Assert.Equal(DateTime.Today, reminder.ReminderDate));
            var found = InvoiceSearchResultList.Search(InvoiceSearchArgument.CreateCustomerRestricted(invoice.CustomerId, invoice.CustomerName))
                .Single(item => item.PrimaryId == invoice.PrimaryId && item.PrimaryReferenceType == PrimaryReferenceType.Invoice);
            Assert.Equal(2, found.ReminderCount);
            Assert.Equal(DateTime.Today, found.MaxReminderTimeDateTime);

            reminders[0].ReminderDate = DateTime.Today.AddDays(-1);
            reminders.RemoveAt(1);
            reminders.Save();
            var left = Assert.Single(ReminderList.GetListByOwner(PrimaryReferenceType.Invoice, invoice.PrimaryId));
            Assert.Equal(DateTime.Today.AddDays(-1), left.ReminderDate);

            // A reminder added by hand is written once, however often its list is saved.
            reminders = ReminderList.GetListByOwner(PrimaryReferenceType.Invoice, invoice.PrimaryId);
            ((System.ComponentModel.IBindingList)reminders).AddNew();
            reminders = reminders.Save();
            reminders.Save();
            Assert.Equal(2, ReminderList.GetListByOwner(PrimaryReferenceType.Invoice, invoice.PrimaryId).Count);
        }
    }
}
