/*
 * Subscribes a bus consumer that collects the ids of PackingListCreatedEvent messages, saves a
 * one-piece packing list for a new indent, finds it by id and by its number, and cancels it. A
 * second test turns on the shared CanAddExpensesToPackingList setting, moves part of an indent
 * expense onto a packing list and restores the setting in a finally block. SaveWithOnePiece is the
 * save step both tests use.
 */
using System.Collections.Generic;
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Start;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // A packing list for an indent is saved (PackingListCreatedEvent), read back by its number
    // and cancelled.
    public class PackingListSaveTests
    {
        /// <summary>
        /// Each received event adds its PriId to Created, so a test can check that its own save was
        /// announced.
        /// </summary>
        private class PackingListCreatedConsumer : ConsumerOf<PackingListCreatedEvent>
        {
            public readonly List<long> Created = new List<long>();
            public void Consume(PackingListCreatedEvent message) { Created.Add(message.PriId); }
        }

        // One piece of the first position is packed, taken from the position's storage area.
        private static PackingList SaveWithOnePiece(PackingList proposal)
        {
            // The new quantity keeps the unit of the indent delivery quantity. The same one-piece
            // value goes on the position and on its first storage area.
            var position = proposal.PackingListPositions[0];
            var one = position.IndentDeliveryQuantity.CreateNewWithAmount(1);
            position.SetQuantity(one);
            position.StorageAreaList[0].AssignedValue = one;
            return proposal.Save();
        }

        [Fact]
        public void PackingListIsSavedReadBackAndCancelled()
        {
            var indent = PackingListTests.NewSavedIndent();
            var consumer = new PackingListCreatedConsumer();
            // The consumer is subscribed before the save, so the event published by that save
            // reaches it.
            ClientStart.Bus.AddInstanceSubscription(consumer);

            var packingList = SaveWithOnePiece(PackingListFactory.CreateFromIndent(indent.IndentId));
            Assert.Contains(packingList.PrimaryId, consumer.Created);

            // The number is read from the stored list and then used for the lookup by number.
            var number = PackingList.GetByPrimaryId(packingList.PrimaryId).PackingListNumber;
            var loaded = PackingList.GetByPackingListNumber(number);
            Assert.Equal(packingList.PrimaryId, loaded.PrimaryId);
            Assert.Equal(indent.IndentId, loaded.IndentId);
            Assert.Single(loaded.PackingListPositions);

            PackingList.CancelPackingList(loaded.PrimaryId);
            // The cancel is checked through the lookup by number, which still finds the cancelled
            // list.
            Assert.True(PackingList.GetByPackingListNumber(number).IsCanceled);
        }

        // With CanAddExpensesToPackingList on, the indent's expense (3 pieces) is proposed; 2 of
        // them are taken onto the packing list, saved and read back with the 1 left on the indent
        // position as the room to grow.
        [Fact]
        public void PackingListExpenseIsSavedAndReadBack()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            // An expense-type article with a supplier, a unique number and the name "Freight" in
            // the default language; the read-back expense is later checked for that name.
            var expenseArticle = Article.NewArticle(PrimaryReferenceType.Expense);
            expenseArticle.SetNewMainSupplier(ArticleTests.NewSupplierId());
            expenseArticle.ArticleNumber = ArticleTests.UniqueNumber("E-");
            expenseArticle.ArticleTexts.Get(ArticleTextType.ArticleName, Language.DefaultLanguage).Value = "Freight";
            expenseArticle = expenseArticle.Save();
            var indent = IndentTests.NewIndentWithPosition();
            // The expense position of 3 pieces is the one proposed on the packing list, and 3 is
            // its maximum quantity.
            indent.AddNewIndentPosition(expenseArticle.ArticleColorSizes[0].LinkArticleColorSizeId, new Quantity(3m, ""));
            indent = indent.Save();

            // The client's shared settings, which the packing list reads, reloaded first: other
            // saves may have replaced the row versions it holds.
            var settings = POSettings.GetSettingObject();
            settings.ClearCache();
            // The old value is kept as a string so the finally block can write it back and other
            // tests see the setting unchanged, even if an assertion fails.
            string before = settings.GetItem("IndentSettings", "CanAddExpensesToPackingList").SettingsValueString;
            settings.GetItem("IndentSettings", "CanAddExpensesToPackingList").SettingsValue = true;
            settings.Save();
            try
            {
                var proposal = PackingListFactory.CreateFromIndent(indent.IndentId);
                var expense = Assert.Single(proposal.PossiblePackingListExpenseList);
                // 2 of the 3 pieces are taken and the expense is marked.
                // InsertExpensesFromPossibleExpensesList then moves the marked expenses onto the
                // packing list before it is saved.
                expense.Quantity = expense.Quantity.CreateNewWithAmount(2);
                expense.AddNow = true;
                proposal.InsertExpensesFromPossibleExpensesList();
                var packingList = SaveWithOnePiece(proposal);

                var loaded = Assert.Single(PackingList.GetByPrimaryId(packingList.PrimaryId).PackingListExpenseList);
                Assert.Equal(expense.IndentPositionId, loaded.IndentPositionId);
                Assert.Equal("Freight", loaded.ArticleName);
                Assert.Equal(2m, loaded.Quantity.Amount);
                // Read back, the expense holds the 2 pieces taken and a maximum quantity of 3.
                Assert.Equal(3m, loaded.MaximumQuantity.Amount);
            }
            finally
            {
                settings.GetItem("IndentSettings", "CanAddExpensesToPackingList").SettingsValueString = before;
                settings.Save();
            }
        }
    }
}
