/*
 * Each test signs in, writes its rows straight into the tables with SecurityData.Execute, and then
 * asks the library for the overview or report under test. Names carry a fresh GUID fragment so
 * rows from other runs are not matched. Inserts that need the new id end in SELECT
 * SCOPE_IDENTITY(), whose value Execute hands back. Indents come from the shared helpers of
 * IndentOpenCloseTests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PrintModels;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Tests.Security;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;
using static Beldelin.PromotionalOffice.Tests.IndentLists.IndentOpenCloseTests;

namespace Beldelin.PromotionalOffice.Tests.IndentLists
{
    // The position-state overview pages the open indents found by a position column and gives
    // each position and finishing the root position it belongs to, with the root's production
    // quantity; the status overview of a category shows each open indent once with its events in the
    // event columns and who acts next; the customer info report sums the discounted position
    // prices of the chosen indents per customer and article group.
    public class OverviewTests
    {
        [Fact]
        public void StatusOverviewShowsOpenIndentsOfTheCategoryWithTheirEvents()
        {
            ClientStart.SignIn();
            string key = Guid.NewGuid().ToString("N").Substring(0, 8);
            int category = Convert.ToInt32(SecurityData.Execute("INSERT INTO IndentCategories ([Show], [Value]) VALUES (@Show, 'Overview'); SELECT SCOPE_IDENTITY()", "Show", key));
            string eventName = "Proof " + key;
            // The event is tied to the category through CategorieIdString, which holds the
            // category id as text.
            SecurityData.Execute("INSERT INTO IndentCustomEvent (SortNumber, Name, AssignType, CategorieIdString) VALUES (5, @Name, 'TargetAgent', @Category)", "Name", eventName, "Category", category.ToString());
            long customerId = SavedCustomer();
            long open = InsertIndent(customerId, NewIndentNumber(), 0, false, 0);
            long closed = InsertIndent(customerId, NewIndentNumber(), 0, true, 0);
            var due = new DateTime(2030, 5, 6);
            foreach (long indentId in new[] { open, closed })
            {
                // Both indents get the category and agent 1; with the event assigned to
                // 'TargetAgent', agent 1 is the user expected to act next.
                SecurityData.Execute("UPDATE Indent SET IndentCategoriesId = @Category, AgentId = 1 WHERE IndentId = @Id", "Category", category, "Id", indentId);
                SecurityData.Execute("INSERT INTO IndentAssignedCustomEvent (IndentId, Name, ShouldBeCompletedDate, IsCurrent, Notice, AssignType) VALUES (@Id, @Name, @Due, 1, 'call back', 'TargetAgent')",
                    "Id", indentId, "Name", eventName, "Due", due);
            }

            var table = Csla.DataPortal.Execute(new CreateIndentOverviewWithStatusCommand(category)).Result;
            // Only one row comes back although both indents carry the event: the indent inserted
            // with true as the fourth argument is left out.
            Assert.Single(table.Rows);
            // Rows.Find with an indent id relies on the table's primary key being the indent id.
            var row = table.Rows.Find(open);
            // The event column is named after the event with its space removed: key "ab12cd34"
            // gives event "Proof ab12cd34" and column "Proofab12cd34".
            var proof = Assert.IsType<StateOverViewDetailItem>(row["Proof" + key]);
            Assert.Equal(due, proof.MyDate);
            Assert.Equal("call back", proof.Notice);
            Assert.Equal(1L, row["CurrentActionAssignedUserId"]);
        }

        [Fact]
        public void CustomerInfoReportSumsDiscountedPricesPerCustomerAndGroup()
        {
            ClientStart.SignIn();
            string group = "G" + Guid.NewGuid().ToString("N").Substring(0, 8);
            long groupId = Convert.ToInt64(SecurityData.Execute("INSERT INTO ArticleGroup ([Show]) VALUES (@Show); SELECT SCOPE_IDENTITY()", "Show", group));
            // Math.Abs of a remainder below 100000000 keeps the id between 900000000 and
            // 999999999; no Article row is written, only its group link.
            long articleId = 900000000L + Math.Abs(Guid.NewGuid().GetHashCode() % 100000000);
            SecurityData.Execute("INSERT INTO Article_ProductGroup (ArticleId, ProductGroupId) VALUES (@Article, @Group)", "Article", articleId, "Group", groupId);
            long customerId = SavedCustomer();
            var indents = new List<IndentSearchResultItem>();
            foreach (var price in new[] { 2m, 1m })
            {
                long indentId = InsertIndent(customerId, NewIndentNumber(), 0, false, 0);
                SecurityData.Execute("UPDATE Indent SET DebitorNumber = 4711, CustomerName = 'Info customer', DiscountValue = 0.1 WHERE IndentId = @Id", "Id", indentId);
                SecurityData.Execute("INSERT INTO IndentPosition (IndentId, ArticleId, SellingPricePosition, QuantityAmount, SellingPriceBaseQuantityAmount) VALUES (@Id, @Article, @Price, 100, 1)",
                    "Id", indentId, "Article", articleId, "Price", price);
                indents.Add(IndentSearchResultItem.GetByIndentId(indentId));
            }

            // Both indents belong to one customer, so one customer entry is expected.
            var customer = Assert.Single(CreateCustomerInfoReportCommand.GetReport(indents).CustomerInfos);
            Assert.Equal("4711", customer.DebiteurNumber);
            var groupInfo = Assert.Single(customer.ProductionGroupInfoList);
            Assert.Equal(group, groupInfo.Name);
            // The group's number is its id as text.
            Assert.Equal(groupId.ToString(), groupInfo.Number);
            // Each position counts price times quantity over base quantity: 2 × 100 / 1 + 1 × 100
            // / 1 = 300, and the 0.1 discount leaves 300 × 0.9 = 270.
            Assert.Equal(270m, groupInfo.Preis);
        }

        [Fact]
        public void PositionStateOverviewGivesPositionsAndFinishingsTheirRootProductionArticle()
        {
            ClientStart.SignIn();
            string key = "P" + Guid.NewGuid().ToString("N").Substring(0, 12);
            long indentId = InsertIndent(SavedCustomer(), NewIndentNumber(), 0, false, 0);
            SecurityData.Execute("INSERT INTO TenderIndentAddress (OwnerId, OwnerType, DispatchAddressCountryId) VALUES (@Id, 15, 2)", "Id", indentId);
            long root = Convert.ToInt64(SecurityData.Execute("INSERT INTO IndentPosition (IndentId, ArticleNumber, CustomerTextArticleName, IsProductionArticle, QuantityAmount) VALUES (@Id, @Number, 'Bag', 1, 50); SELECT SCOPE_IDENTITY()",
                "Id", indentId, "Number", key));
            long part = Convert.ToInt64(SecurityData.Execute("INSERT INTO IndentPosition (IndentId, ArticleNumber, BelongsToPosition, QuantityAmount) VALUES (@Id, 'Handle', @Root, 50); SELECT SCOPE_IDENTITY()",
                "Id", indentId, "Root", root));
            SecurityData.Execute("INSERT INTO IndentBetterment (IndentPositionId, CustomerTextArticleName) VALUES (@Part, 'Print')", "Part", part);

            // Only the root's article number matches the search value.
            var list = IndentPositionStateOverviewCollection.GetList(new IndentPositionStateOverviewCollection.IndentPositionStateOverviewCriteria
            {
                SearchForCustomColumName = "PositionIndentArticleNumber",
                SearchForCustomColumValue = key
            });
            // A MaximumRowCount of 1 with three items shows the paging counts the one indent
            // found, while the list holds the root, the part and the part's finishing.
            Assert.Equal(1, list.MaximumRowCount);
            Assert.Equal(3, list.Count);
            // The production article is itself the root, so it has no root id.
            Assert.Null(list.Single(i => i.RowType == PrimaryReferenceType.ProductionArticle).RootId);
            foreach (var item in list.Where(i => i.RowType != PrimaryReferenceType.ProductionArticle))
            {
                Assert.Equal(root, item.RootId);
                // The finishing hangs on the part, not on the root, yet it too resolves through
                // the part to the root's quantity 50 and name 'Bag'.
                Assert.Equal(50m, item.ProductionArticleQuantity.Amount);
                Assert.Equal("Bag", item.RootArticleName);
            }
        }
    }
}
