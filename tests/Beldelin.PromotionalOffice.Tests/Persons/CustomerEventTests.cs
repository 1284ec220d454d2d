/*
 * Tests the customer event round trip through the signed-in client. Event definitions are added to
 * the shared event list and saved, then linked as planned entries to a newly saved customer,
 * rescheduled and moved to history. A second test checks that the customer search reports the
 * earliest due planned event. A third saves a calendar group, links and unlinks a user, and
 * deletes the group. Each test builds its names with CustomerTests.UniqueName so that it can find
 * its own rows among those left by earlier runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement.CustomerUserEvents;
using Beldelin.PromotionalOffice.Library.SearchModels.Customer;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // Customer events are defined, planned for a customer, moved to another date and, when
    // done, moved to the customer's history; calendar groups are kept, users linked to them and deleted.
    public class CustomerEventTests
    {
        [Fact]
        public void PlannedCustomerEventIsMovedToAnotherDateAndThenToTheHistory()
        {
            ClientStart.SignIn();
            string name = CustomerTests.UniqueName("Call");
            var events = CustomerUserEventList.GetList();
            // AddNew on the binding list creates the child inside the list, so the list is the
            // unit that is saved and saving it inserts the new event.
            var userEvent = (CustomerUserEvent)((IBindingList)events).AddNew();
            userEvent.Name = name;
            userEvent.Description = "call the customer";
            // Save returns a new list instance, so the event's id is read from a fresh fetch and
            // found by the unique name.
            events = events.Save();
            long eventId = CustomerUserEventList.GetList().Single(e => e.Name == name).PrimaryId;

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Planned");
            // The customer has to be saved first so that it has the CustomerId that the planned
            // list is fetched by.
            customer = customer.Save();
            var planned = LinkCustomerCustomerUserEventList.GetListByCustomerId(customer.CustomerId);
            var item = (LinkCustomerCustomerUserEvent)((IBindingList)planned).AddNew();
            item.CustomerUserEventId = eventId;
            item.Notiz = "about the offer";
            planned = planned.Save();

            // Reading the list again confirms that the planned entry and its note were stored. It
            // also gives the link id that MoveEventsToDate takes.
            item = Assert.Single(LinkCustomerCustomerUserEventList.GetListByCustomerId(customer.CustomerId));
            Assert.Equal("about the offer", item.Notiz);
            var target = DateTime.Today.AddDays(7);
            // MoveEventsToDate takes link ids, not event definition ids, and sets the due date of
            // each entry. A fresh read then shows the stored date.
            Customer.MoveEventsToDate(new List<long> { item.LinkCustomerCustomerUserEventId }, target);
            planned = LinkCustomerCustomerUserEventList.GetListByCustomerId(customer.CustomerId);
            Assert.Equal(target, planned[0].SollEndDateDate);

            // Setting the flag and saving the list takes the entry off the planned list and adds
            // exactly one history row, which keeps the note.
            planned[0].MoveToHistory = true;
            planned.Save();
            Assert.Empty(LinkCustomerCustomerUserEventList.GetListByCustomerId(customer.CustomerId));
            var history = Assert.Single(CustomerUserEventHistoryList.GetListByCustomerId(customer.CustomerId));
            Assert.Equal("about the offer", history.Notiz);
        }

        // The customer search shows the customer's next planned event, the one due first.
        [Fact]
        public void CustomerSearchShowsThePlannedEventDueFirst()
        {
            ClientStart.SignIn();
            string later = CustomerTests.UniqueName("Visit"), sooner = CustomerTests.UniqueName("Call");
            var events = CustomerUserEventList.GetList();
            ((CustomerUserEvent)((IBindingList)events).AddNew()).Name = later;
            ((CustomerUserEvent)((IBindingList)events).AddNew()).Name = sooner;
            // Both definitions are saved in one call, and the list is fetched again so that their
            // ids can be looked up by name.
            events.Save();
            events = CustomerUserEventList.GetList();

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Planned");
            customer = customer.Save();
            var planned = LinkCustomerCustomerUserEventList.GetListByCustomerId(customer.CustomerId);
            var visit = (LinkCustomerCustomerUserEvent)((IBindingList)planned).AddNew();
            visit.CustomerUserEventId = events.Single(e => e.Name == later).PrimaryId;
            // The visit is due in seven days and the call in three, so the call is the first due
            // entry even though it was added second.
            visit.SollEndDateDate = DateTime.Today.AddDays(7);
            var call = (LinkCustomerCustomerUserEvent)((IBindingList)planned).AddNew();
            call.CustomerUserEventId = events.Single(e => e.Name == sooner).PrimaryId;
            call.SollEndDateDate = DateTime.Today.AddDays(3);
            // Only the call has an agent set, so the agent asserted below shows which entry the
            // search picked.
            call.AgentId = 2;
            planned.Save();

            // The unique customer name makes the search return exactly this one customer.
            var found = Assert.Single(CustomerSearchResultList.Search(CustomerSearchArgument.CreateNonRestrictedDefaultAll(customer.Name)));
            Assert.Equal(sooner, found.CustomerUserEventNameBackup);
            Assert.Equal(DateTime.Today.AddDays(3), found.CustomerUserEventSollEndDate);
            Assert.Equal(2, found.CustomerUserEventAgentId);
        }

        [Fact]
        public void CalendarGroupIsSavedAndUsersAreLinkedAndUnlinked()
        {
            ClientStart.SignIn();
            string name = CustomerTests.UniqueName("Group");
            var group = CalendarGroup.Create();
            group.Name = name;
            group = group.Save();
            // Finding the group in the list by name proves that the save was stored, and its id
            // must match the one on the object that Save returned.
            long groupId = CalendarGroupList.GetList().Single(g => g.Name == name).CalendarGroupId;
            Assert.Equal(groupId, group.CalendarGroupId);
            Assert.Equal(name, CalendarGroup.Fetch(groupId).Name);

            // User 1 is linked and unlinked by static calls that take effect immediately. After
            // UnLink, no link to the group remains for any user.
            UserToCalendarGroup.Link(1, groupId);
            Assert.Contains(UserToCalendarGroupList.GetList(), l => l.CalendarGroupId == groupId && l.UserId == 1);
            UserToCalendarGroup.UnLink(1, groupId);
            Assert.DoesNotContain(UserToCalendarGroupList.GetList(), l => l.CalendarGroupId == groupId);

            // The group is deleted by id alone, with no loaded object, and is then absent from the
            // list.
            CalendarGroup.DeleteById(groupId);
            Assert.DoesNotContain(CalendarGroupList.GetList(), g => g.CalendarGroupId == groupId);
        }
    }
}
