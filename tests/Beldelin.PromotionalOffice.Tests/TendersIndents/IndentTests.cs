/*
 * Tests the Indent object against the server. xUnit creates a new class instance for each test, so
 * the constructor signs in and sets the current culture to de-DE before every test. Articles and
 * finishings come from ArticleTests and TenderTests. NewIndentWithPosition is the shared builder
 * of an unsaved indent that passes validation, and the stock tests use it too. Bus consumers are
 * subscribed before the call whose event they record, and the assertions then read the ids or the
 * state they captured.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Start;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    // A new indent takes its defaults (creator, default storage location, currency) and the
    // customer's data, gets a position for an article variant and a payment mode, is saved
    // (IndentCreatedEvent), read back and saved again (IndentUpdatedEvent); a changed position saves
    // a new revision; indents are copied, printed, deleted, listed by id and combined. An indent without
    // positions is never valid, so its save is refused.
    public class IndentTests
    {
        /// <summary>
        /// Keeps created and updated ids in separate lists, so a save can be matched to the event
        /// type it raised; PriId is compared with IndentId.
        /// </summary>
        private class IndentEventConsumer : ConsumerOf<IndentCreatedEvent>, ConsumerOf<IndentUpdatedEvent>
        {
            public readonly List<long> Created = new List<long>();
            public readonly List<long> Updated = new List<long>();
            public void Consume(IndentCreatedEvent message) { Created.Add(message.PriId); }
            public void Consume(IndentUpdatedEvent message) { Updated.Add(message.PriId); }
        }

        // Notes whether the awaited indent was already deleted when its deleted event came.
        private class IndentDeletedConsumer : ConsumerOf<IndentDeletedEvent>
        {
            /// <summary>
            /// Set before subscribing, and events for any other indent are ignored.
            /// </summary>
            public long IndentId;
            /// <summary>
            /// Stays null until the matching event arrives, so the assertion on it also fails if no
            /// event came.
            /// </summary>
            public bool? DeletedOnArrival;
            /// <summary>
            /// Reads the indent from the server while handling the event, capturing whether it was
            /// already closed at that moment.
            /// </summary>
            public void Consume(IndentDeletedEvent message) { if (message.PriId == IndentId) DeletedOnArrival = Indent.GetByPrimaryId(IndentId).IsClosed; }
        }

        /// <summary>
        /// Runs before each test, so every test starts signed in with German culture.
        /// </summary>
        public IndentTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [Fact]
        public void NewIndentTakesCustomerButIsNotSavedWithoutPositions()
        {
            var customer = Customer.NewCustomer();
            customer.Name = "Indent customer " + Guid.NewGuid().ToString("N").Substring(0, 10);
            customer.MainPostAddress.City = "Hamburg";
            customer.ContactPersons[0].LastName = "Meier";
            customer = customer.Save();

            var indent = Indent.NewIndent();
            // A new indent is expected to carry creator 1 and a positive default storage location
            // before any customer is set.
            Assert.Equal(1L, indent.CreatorId);
            Assert.True(indent.StorageLocationId > 0);
            // Copies the customer's name and main address into the indent.
            indent.SetCustomer(customer.CustomerId);
            Assert.Equal(customer.Name, indent.CustomerName);
            Assert.Equal("Hamburg", indent.TenderIndentAddress.PostAddress.City);

            // Without positions the indent is invalid, and Csla's Save throws ValidationException
            // instead of saving.
            Assert.False(indent.IsValid);
            Assert.Throws<Csla.Rules.ValidationException>(() => indent.Save());
        }

        [Fact]
        public void IndentWithPositionIsSavedReadAndUpdated()
        {
            var consumer = new IndentEventConsumer();
            // Subscribed before the save so both the created and the later updated event are
            // recorded.
            ClientStart.Bus.AddInstanceSubscription(consumer);
            string articleNumber = ArticleTests.UniqueNumber("I");
            var article = ArticleTests.NewSavedArticle(articleNumber, "Pen");
            var customer = Customer.NewCustomer();
            customer.Name = ArticleTests.UniqueNumber("Indent customer ");
            customer.MainPostAddress.City = "Hamburg";
            customer.ContactPersons[0].LastName = "Meier";
            customer = customer.Save();

            var indent = Indent.NewIndent();
            indent.SetCustomer(customer.CustomerId);
            // Category 1 and a fresh number range id, as NewIndentWithPosition also sets.
            indent.IndentCategoriesId = 1;
            indent.NumberRangeId = Guid.NewGuid();
            // One position for the article's first variant, with amount 100 and an empty unit.
            indent.AddNewIndentPosition(article.ArticleColorSizes[0].LinkArticleColorSizeId, new Quantity(100m, ""));
            indent.JobReference = "fair";
            var paymentMode = PaymentModeEdit.CreateNew();
            paymentMode.Show = ArticleTests.UniqueNumber("P").Substring(0, 8);
            paymentMode.Description = "14 days net";
            paymentMode.PaymentTarget = 14;
            indent.AddPaymentMode(paymentMode.Save());
            // indent is replaced by Save's result, so IndentId is the id the created event
            // carries.
            indent = indent.Save();
            Assert.Contains(indent.IndentId, consumer.Created);

            var loaded = Indent.GetByPrimaryId(indent.IndentId);
            // The server gives the saved indent a positive indent number.
            Assert.True(loaded.IndentNumber > 0);
            Assert.Equal("fair", loaded.JobReference);
            Assert.Equal("14 days net", Assert.Single(loaded.IndentPaymentModes).Description);
            var position = Assert.Single(loaded.IndentPositions);
            Assert.Equal(articleNumber, position.ArticleNumber);
            Assert.Equal(100m, position.Quantity.Amount);

            // Saving the reloaded indent raises IndentUpdatedEvent for its id, and the notice is
            // read back.
            loaded.ContactNotice = "call back";
            loaded = loaded.Save();
            Assert.Contains(loaded.IndentId, consumer.Updated);
            Assert.Equal("call back", Indent.GetByPrimaryId(loaded.IndentId).ContactNotice);
        }

        // A new indent for a new customer with one position of a new article, the default category and a number range.
        internal static Indent NewIndentWithPosition(Library.Models.ArticleManagement.Article article = null)
        {
            // A given article is used as it is; otherwise a new Pen article is saved. The new
            // customer gets only a name and a contact's last name.
            article = article ?? ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("I"), "Pen");
            var customer = Customer.NewCustomer();
            customer.Name = ArticleTests.UniqueNumber("Indent customer ");
            customer.ContactPersons[0].LastName = "Meier";
            customer = customer.Save();
            var indent = Indent.NewIndent();
            indent.SetCustomer(customer.CustomerId);
            indent.IndentCategoriesId = 1;
            indent.NumberRangeId = Guid.NewGuid();
            indent.AddNewIndentPosition(article.ArticleColorSizes[0].LinkArticleColorSizeId, new Quantity(10m, ""));
            // Returned unsaved, so callers can change the position or add finishings before
            // saving.
            return indent;
        }

        [Fact]
        public void ChangedPositionIsSavedAsNewRevision()
        {
            var indent = NewIndentWithPosition().Save();
            var loaded = Indent.GetByPrimaryId(indent.IndentId);
            // Changing a position's quantity makes Save produce a new record: a new IndentId with
            // the same IndentNumber, which GetActiveIndentId of the old id returns, while the old
            // one reports HasSuccessor.
            loaded.IndentPositions[0].Quantity = new Quantity(20m, "");
            var revised = loaded.Save();
            Assert.NotEqual(indent.IndentId, revised.IndentId);
            Assert.Equal(loaded.IndentNumber, Indent.GetByPrimaryId(revised.IndentId).IndentNumber);
            Assert.Equal(revised.IndentId, Indent.GetActiveIndentId(indent.IndentId));
            Assert.True(Indent.GetByPrimaryId(indent.IndentId).HasSuccessor);
            Assert.Equal(20m, Indent.GetByPrimaryId(revised.IndentId).IndentPositions[0].Quantity.Amount);
        }

        // The copy reads the ordered and delivered quantities the state calculation stored for the
        // original's positions.
        [Fact]
        public void IndentIsCopiedWithItsPositions()
        {
            var indent = NewIndentWithPosition().Save();
            // The copy gets its own indent number and keeps the single position's quantity of 10.
            var copy = Indent.GetByPrimaryId(Indent.Copy(indent.IndentId).Save().IndentId);
            Assert.NotEqual(Indent.GetByPrimaryId(indent.IndentId).IndentNumber, copy.IndentNumber);
            Assert.Equal(10m, Assert.Single(copy.IndentPositions).Quantity.Amount);
        }

        // The finishing is linked to its details and the position keeps the handle of its
        // finishings; a changed position's new revision carries both over.
        [Fact]
        public void IndentWithFinishingIsSavedAndRevised()
        {
            var indent = NewIndentWithPosition();
            var details = BettermentDetails.NewBettermentDetails(indent.CustomerId);
            details.BettermentTypeName = "Engraving";
            details = details.Save();
            // Uses the first variant of a newly saved finishing article, the indent's agent
            // language, the address language, the saved details id and the storage location, so
            // the details are saved first.
            indent.IndentPositions[0].AddNewIndentBetterment(TenderTests.NewSavedFinishing().ArticleColorSizes[0].LinkArticleColorSizeId,
                indent.AgentLanguageId, indent.TenderIndentAddress.PostAddress.Language, 9000000L, details.BettermentDetailsId, indent.StorageLocationId, "", 0m, 0m);
            indent = indent.Save();

            var position = Assert.Single(Indent.GetByPrimaryId(indent.IndentId).IndentPositions);
            Assert.Equal(details.BettermentDetailsId, Assert.Single(position.IndentBetterments).BettermentDetailsId);
            // After the save the position holds a positive HandleLacs.
            Assert.True(position.HandleLacs > 0);
            // Decoration steps are no tender positions, so none is found among them.
            Assert.Null(typeof(IndentBettermentList).GetMethod("GetPosition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(position.IndentBetterments, new object[] { position.IndentPositionId }));

            // Reread and changed again to force a revision, whose single position must keep the
            // same HandleLacs and finishing details.
            var loaded = Indent.GetByPrimaryId(indent.IndentId);
            loaded.IndentPositions[0].Quantity = new Quantity(20m, "");
            var revised = Assert.Single(Indent.GetByPrimaryId(loaded.Save().IndentId).IndentPositions);
            Assert.Equal(position.HandleLacs, revised.HandleLacs);
            Assert.Equal(details.BettermentDetailsId, Assert.Single(revised.IndentBetterments).BettermentDetailsId);
        }

        [Fact]
        public void IndentIsPrintedAndDeleted()
        {
            long indentId = NewIndentWithPosition().Save().IndentId;
            // Marks the indent by id without loading it first.
            Indent.MarkAsPrinted(indentId);
            Assert.True(Indent.GetByPrimaryId(indentId).HasBeenPrinted);
            var consumer = new IndentDeletedConsumer { IndentId = indentId };
            ClientStart.Bus.AddInstanceSubscription(consumer);
            // Deleting keeps the record readable and sets IsClosed.
            Indent.DeleteIndent(indentId);
            Assert.True(Indent.GetByPrimaryId(indentId).IsClosed);
            // The deleted event names the indent and comes once it is deleted.
            Assert.True(consumer.DeletedOnArrival);
        }

        [Fact]
        public void IndentsOfOneCustomerAreCombined()
        {
            // The second indent uses the first one's customer and number range, so both belong to
            // one customer.
            var first = NewIndentWithPosition().Save();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("I"), "Cup");
            var second = Indent.NewIndent();
            second.SetCustomer(first.CustomerId);
            second.IndentCategoriesId = 1;
            second.NumberRangeId = first.NumberRangeId;
            second.AddNewIndentPosition(article.ArticleColorSizes[0].LinkArticleColorSizeId, new Quantity(5m, ""));
            second = second.Save();

            // Both ids come back in the order they were passed.
            Assert.Equal(new[] { first.IndentId, second.IndentId },
                System.Linq.Enumerable.Select(Indent.GetIndentListByPrimaryIds(new[] { first.IndentId, second.IndentId }), i => i.IndentId));
            // The combined indent takes the common customer. Category and number range are set
            // again before Save, and the stored result holds both positions.
            var combined = Indent.CombineIndents(new[] { first.IndentId, second.IndentId });
            Assert.Equal(first.CustomerId, combined.CustomerId);
            combined.IndentCategoriesId = 1;
            combined.NumberRangeId = first.NumberRangeId;
            combined = combined.Save();
            Assert.Equal(2, Indent.GetByPrimaryId(combined.IndentId).IndentPositions.Count);
        }
    }
}
