/*
 * Integration tests push tenders and their related edit objects through saving, reloading and bus
 * events, then assert on the stored values. Each test builds its own data with the static helpers
 * here and in ArticleTests, saves it, and reads it back through Tender.GetLatestTender.
 * NewTenderForNewCustomer is the base of most tests. SavedTender adds one position to it and
 * saves, and both are internal, so other test classes can use them. Bus consumers are subscribed
 * before the step they watch, and the custom event tests load, edit and save whole lists at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Start;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    // A new tender takes its defaults, the customer's data and the dispatch type's texts, gets a
    // position for an article variant, is saved (TenderCreatedEvent), read back as the latest
    // revision and saved again (TenderUpdatedEvent); a finishing and a payment mode are saved with
    // it; tenders are printed, closed, opened, deleted, copied, listed by id and combined. A tender
    // without positions is never valid.
    public class TenderTests
    {
        /// <summary>
        /// Records the PriId of each created and updated tender event it receives, so a test can
        /// check that its own tender id was announced.
        /// </summary>
        private class TenderEventConsumer : ConsumerOf<TenderCreatedEvent>, ConsumerOf<TenderUpdatedEvent>
        {
            /// <summary>
            /// Filled by the bus handler and read by the test; the test subscribes this instance
            /// before it saves the tender.
            /// </summary>
            public readonly List<long> Created = new List<long>();
            public readonly List<long> Updated = new List<long>();
            public void Consume(TenderCreatedEvent message) { Created.Add(message.PriId); }
            public void Consume(TenderUpdatedEvent message) { Updated.Add(message.PriId); }
        }

        // Notes whether the awaited tender was already deleted when its deleted event came.
        private class TenderDeletedConsumer : ConsumerOf<TenderDeletedEvent>
        {
            /// <summary>
            /// Only a deleted event whose PriId equals this id is evaluated; events for other
            /// tenders leave DeletedOnArrival untouched.
            /// </summary>
            public long TenderId;
            /// <summary>
            /// Stays null until the awaited event comes. After that it holds IsClosed of the
            /// tender's latest revision, which is how a deleted tender shows up in these tests.
            /// </summary>
            public bool? DeletedOnArrival;
            public void Consume(TenderDeletedEvent message) { if (message.PriId == TenderId) DeletedOnArrival = Tender.GetLatestTender(TenderId).IsClosed; }
        }

        // Signed in, in a German client's culture (new articles take their default language from it).
        public TenderTests()
        {
            // xUnit builds a new instance for each test, so sign-in and culture are set again
            // before every test.
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        // A new tender for a new customer, with a new dispatch type, the default category and a number range.
        internal static Tender NewTenderForNewCustomer()
        {
            // The dispatch type's Show text is what the tender later reports as DispatchTypeShow,
            // as checked in the first test.
            var dispatchType = DispatchTypeEdit.CreateNew();
            dispatchType.Show = "Post";
            dispatchType.Description = "Parcel post";
            dispatchType = dispatchType.Save();
            var customer = Customer.NewCustomer();
            // A unique name keeps repeated runs from colliding with customers saved earlier.
            customer.Name = ArticleTests.UniqueNumber("Tender customer ");
            customer.MainPostAddress.City = "Berlin";
            customer.ContactPersons[0].LastName = "Miller";
            customer = customer.Save();

            var tender = Tender.NewTender();
            // The tender takes its address from the customer's main post address here, so City
            // must be set before the customer is saved.
            tender.SetCustomer(customer.CustomerId);
            tender.TenderCategoriesId = 1;
            tender.DispatchTypeId = dispatchType.DispatchTypeId;
            // A fresh number range per tender; the combine test reuses the first tender's range
            // for the second tender and the combined one.
            tender.NumberRangeId = Guid.NewGuid();
            return tender;
        }

        [Fact]
        public void TenderWithPositionIsSavedReadAsLatestAndUpdated()
        {
            var consumer = new TenderEventConsumer();
            // Subscribing before Save lets the consumer receive the created event for this tender.
            ClientStart.Bus.AddInstanceSubscription(consumer);
            string articleNumber = ArticleTests.UniqueNumber("T");
            var article = ArticleTests.NewSavedArticle(articleNumber, "Pen");

            var tender = NewTenderForNewCustomer();
            // CreatorId is filled in by the new tender itself, not by this test. After loading,
            // the creator's first name reads "Administrator".
            Assert.Equal(1L, tender.CreatorId);
            Assert.Equal("Berlin", tender.TenderIndentAddress.PostAddress.City);
            Assert.Equal("Post", tender.DispatchTypeShow);
            // The position is keyed by the article's first colour/size link; a quantity of 100
            // with an empty unit comes back as Amount 100.
            tender.AddNewTenderPosition(article.ArticleColorSizes[0].LinkArticleColorSizeId, new Quantity(100m, ""));
            tender.JobReference = "fair";
            tender = tender.Save();
            // Save returns the stored object, so TenderId is the persisted id that the created
            // event carries.
            Assert.Contains(tender.TenderId, consumer.Created);

            var loaded = Tender.GetLatestTender(tender.TenderId);
            Assert.True(loaded.TenderNumber > 0);
            Assert.Equal("fair", loaded.JobReference);
            Assert.Equal("Administrator", loaded.CreatorFirstName);
            var position = Assert.Single(loaded.TenderPositions);
            Assert.Equal(articleNumber, position.ArticleNumber);
            Assert.Equal(100m, position.Quantity.Amount);

            loaded.ContactNotice = "call back";
            // Saving a loaded tender raises TenderUpdatedEvent rather than another created event.
            loaded = loaded.Save();
            Assert.Contains(loaded.TenderId, consumer.Updated);
            Assert.Equal("call back", Tender.GetLatestTender(tender.TenderId).ContactNotice);
        }

        // A new finishing article (a betterment) of a new supplier.
        internal static Article NewSavedFinishing()
        {
            var finishing = Article.NewArticle();
            finishing.SetNewMainSupplier(ArticleTests.NewSupplierId());
            finishing.ArticleNumber = ArticleTests.UniqueNumber("F");
            // Marking the article as a betterment is what lets it be added as a finishing to a
            // tender position.
            finishing.IsBetterment = true;
            // Sets the name in Language.DefaultLanguage, which for new articles follows the de-DE
            // culture set in the constructor.
            finishing.ArticleTexts.Get(ArticleTextType.ArticleName, Language.DefaultLanguage).Value = "Print";
            return finishing.Save();
        }

        [Fact]
        public void TenderWithFinishingAndPaymentModeIsSavedAndRead()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("T"), "Pen");
            var finishing = NewSavedFinishing();
            var tender = NewTenderForNewCustomer();
            var position = tender.AddNewTenderPosition(article.ArticleColorSizes[0].LinkArticleColorSizeId, new Quantity(10m, ""));
            // The betterment details are saved first, because their stored id is handed to the
            // position's betterment.
            var details = BettermentDetails.NewBettermentDetails(tender.CustomerId);
            details.BettermentTypeName = "Screen print";
            details = details.Save();
            // The finishing is linked by its colour/size id, with 9000000 as betterment position
            // id. That value is read back unchanged as BettermentPositionId.
            position.AddNewTenderBetterment(finishing.ArticleColorSizes[0].LinkArticleColorSizeId, tender.AgentLanguageId,
                tender.TenderIndentAddress.PostAddress.Language, 9000000L, details.BettermentDetailsId, tender.StorageLocationId);
            var paymentMode = PaymentModeEdit.CreateNew();
            // Keeps the first eight characters of the unique number, so that value must have at
            // least eight characters or Substring throws.
            paymentMode.Show = ArticleTests.UniqueNumber("P").Substring(0, 8);
            paymentMode.Description = "30 days net";
            paymentMode.PaymentTarget = 30;
            // The payment mode is saved before it is added, and the tender's saved mode is read
            // back by its Description.
            tender.AddPaymentMode(paymentMode.Save());
            tender = tender.Save();

            var loaded = Tender.GetLatestTender(tender.TenderId);
            Assert.Equal("30 days net", Assert.Single(loaded.TenderPaymentModes).Description);
            // The nested Single calls require exactly one position with exactly one betterment
            // after reload.
            var betterment = Assert.Single(Assert.Single(loaded.TenderPositions).TenderBetterments);
            Assert.Equal(finishing.ArticleColorSizes[0].LinkArticleColorSizeId, betterment.LinkArticleColorSizeId);
            Assert.Equal(9000000L, betterment.BettermentPositionId);
            Assert.Equal(details.BettermentDetailsId, betterment.BettermentDetailsId);
            // Decoration steps are no tender positions, so none is found among them.
            Assert.Null(typeof(TenderBettermentList).GetMethod("GetPosition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(loaded.TenderPositions[0].TenderBetterments, new object[] { loaded.TenderPositions[0].TenderPositionId }));
        }

        // A saved tender with one position of a new article.
        internal static Tender SavedTender()
        {
            // Each call creates its own article, customer and dispatch type, so tenders from
            // different tests share no data.
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("T"), "Pen");
            var tender = NewTenderForNewCustomer();
            tender.AddNewTenderPosition(article.ArticleColorSizes[0].LinkArticleColorSizeId, new Quantity(10m, ""));
            return tender.Save();
        }

        [Fact]
        public void TenderIsPrintedClosedOpenedAndDeleted()
        {
            long tenderId = SavedTender().TenderId;
            Tender.MarkAsPrinted(tenderId);
            // Printing moves the general status to 2, and reopening at 162 brings it back to 1.
            Assert.Equal(2L, Tender.GetLatestTender(tenderId).TenderGeneralStatusId);

            // Only the rejection notice among these arguments is checked after reload.
            Tender.CloseTender(tenderId, 3, true, null, "too expensive");
            var closed = Tender.GetLatestTender(tenderId);
            Assert.True(closed.IsClosed);
            Assert.Equal("too expensive", closed.RejectionReasonNotice);

            Tender.OpenTender(tenderId);
            var opened = Tender.GetLatestTender(tenderId);
            Assert.False(opened.IsClosed);
            Assert.Equal(1L, opened.TenderGeneralStatusId);

            // The consumer knows the tender id before the delete, so it can match the event that
            // the deletion raises.
            var consumer = new TenderDeletedConsumer { TenderId = opened.TenderId };
            ClientStart.Bus.AddInstanceSubscription(consumer);
            Tender.DeleteTender(opened.TenderId);
            // After deletion the latest revision still loads and reports itself as closed.
            Assert.True(Tender.GetLatestTender(tenderId).IsClosed);
            // The deleted event names the tender and comes once it is deleted.
            Assert.True(consumer.DeletedOnArrival);
        }

        [Fact]
        public void TenderIsCopied()
        {
            var original = SavedTender();
            // Copy returns an unsaved tender; it gets its own id and number only on Save.
            var copy = Tender.Copy(original.TenderId);
            Assert.True(copy.IsNew);
            copy = copy.Save();
            var loaded = Tender.GetLatestTender(copy.TenderId);
            // The copy's number must differ from the original's, while its single position carries
            // the same article number.
            Assert.NotEqual(Tender.GetLatestTender(original.TenderId).TenderNumber, loaded.TenderNumber);
            Assert.Equal(original.TenderPositions[0].ArticleNumber, Assert.Single(loaded.TenderPositions).ArticleNumber);
        }

        [Fact]
        public void TendersOfOneCustomerAreCombined()
        {
            var first = SavedTender();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("T"), "Cup");
            var second = Tender.NewTender();
            // The second tender shares the first one's customer, dispatch type and number range,
            // which the combine step then works on.
            second.SetCustomer(first.CustomerId);
            second.TenderCategoriesId = 1;
            second.DispatchTypeId = first.DispatchTypeId;
            second.NumberRangeId = first.NumberRangeId;
            second.AddNewTenderPosition(article.ArticleColorSizes[0].LinkArticleColorSizeId, new Quantity(5m, ""));
            second = second.Save();

            // Sequence equality checks both membership and order, so the list must come back in
            // the order of the ids passed in.
            Assert.Equal(new[] { first.TenderId, second.TenderId },
                System.Linq.Enumerable.Select(Tender.GetTenderListByTenderIds(new[] { first.TenderId, second.TenderId }), t => t.TenderId));
            // The combined tender is unsaved and carries the first tender's customer.
            var combined = Tender.CombineTenders(new[] { first.TenderId, second.TenderId });
            Assert.Equal(first.CustomerId, combined.CustomerId);
            // Category and number range come from the settings' defaults, which name none here.
            combined.TenderCategoriesId = 1;
            combined.NumberRangeId = first.NumberRangeId;
            combined = combined.Save();
            // One position from each source tender gives two positions in the combined tender.
            Assert.Equal(2, Tender.GetLatestTender(combined.TenderId).TenderPositions.Count);
        }

        // Removing a tender custom event that another user changed since it was loaded is refused.
        [Fact]
        public void TenderCustomEventChangedByAnotherUserSinceItWasLoadedIsNotRemoved()
        {
            string name = ArticleTests.UniqueNumber("Event ");
            var list = TenderCustomEventList.GetList();
            ((TenderCustomEvent)((System.ComponentModel.IBindingList)list).AddNew()).Name = name;
            list.Save();

            // Two independent copies of the same stored list stand for two users.
            var mine = TenderCustomEventList.GetList();
            var theirs = TenderCustomEventList.GetList();
            System.Linq.Enumerable.Single(theirs, e => e.Name == name).Name = name + "T";
            // This save changes the stored row that mine still holds in its earlier state.
            theirs.Save();
            mine.Remove(System.Linq.Enumerable.Single(mine, e => e.Name == name));
            // The data portal wraps the concurrency failure, so the inner BusinessException is
            // what gets checked.
            var error = Assert.Throws<Csla.DataPortalException>(() => mine.Save());
            Assert.IsType<System.Data.DBConcurrencyException>(error.BusinessException);
            // The refused removal leaves the other user's renamed event in place.
            Assert.Contains(TenderCustomEventList.GetList(), e => e.Name == name + "T");
        }

        // Three new events chained by reference are saved pointing at each other's stored ids.
        [Fact]
        public void ChainOfNewTenderCustomEventsIsSavedWithStoredIds()
        {
            string name = ArticleTests.UniqueNumber("Chain ");
            var list = TenderCustomEventList.GetList();
            TenderCustomEvent previous = null;
            foreach (var suffix in new[] { "A", "B", "C" })
            {
                var item = (TenderCustomEvent)((System.ComponentModel.IBindingList)list).AddNew();
                item.Name = name + suffix;
                // The first item gets null; each later item gets the PrimaryId of the unsaved item
                // before it.
                item.VisibleAfterEventId = previous?.PrimaryId;
                previous = item;
            }
            list.Save();

            var loaded = TenderCustomEventList.GetList();
            Func<string, TenderCustomEvent> byName = suffix => System.Linq.Enumerable.Single(loaded, e => e.Name == name + suffix);
            // After reload each link must equal the stored id of its predecessor, not the id it
            // had before saving.
            Assert.Equal(byName("A").PrimaryId, byName("B").VisibleAfterEventId);
            Assert.Equal(byName("B").PrimaryId, byName("C").VisibleAfterEventId);
        }

        // The indent custom event list saves a chain of new events the same way.
        [Fact]
        public void ChainOfNewIndentCustomEventsIsSavedWithStoredIds()
        {
            string name = ArticleTests.UniqueNumber("Chain ");
            var list = Beldelin.PromotionalOffice.Library.Models.IndentManagement.IndentCustomEventList.GetList();
            long? previous = null;
            foreach (var suffix in new[] { "A", "B", "C" })
            {
                var item = (Beldelin.PromotionalOffice.Library.Models.IndentManagement.IndentCustomEvent)((System.ComponentModel.IBindingList)list).AddNew();
                item.Name = name + suffix;
                item.VisibleAfterEventId = previous;
                // The id is read before the list is saved, so the save has to carry the link over
                // to the stored id for the assertion at 270 to hold.
                previous = item.PrimaryId;
            }
            list.Save();

            var loaded = Beldelin.PromotionalOffice.Library.Models.IndentManagement.IndentCustomEventList.GetList();
            Func<string, Beldelin.PromotionalOffice.Library.Models.IndentManagement.IndentCustomEvent> byName = suffix => System.Linq.Enumerable.Single(loaded, e => e.Name == name + suffix);
            Assert.Equal(byName("B").PrimaryId, byName("C").VisibleAfterEventId);
        }

        [Fact]
        public void TenderWithoutPositionsIsNotSaved()
        {
            var tender = NewTenderForNewCustomer();
            // No rule is broken on the tender itself, yet it still counts as invalid without
            // positions.
            Assert.Empty(tender.BrokenRulesCollection);
            Assert.False(tender.IsValid);
            // Saving an invalid tender throws a validation exception instead of storing it.
            Assert.Throws<Csla.Rules.ValidationException>(() => tender.Save());
        }
    }
}
