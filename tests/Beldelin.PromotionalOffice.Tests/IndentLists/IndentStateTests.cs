/*
 * Each check calls Refreshed, which recomputes the indent's stored states before rereading its
 * search item, and States, which packs the four state columns in a fixed order so one assertion
 * covers them all. Positions are written straight into IndentPosition, two alike at first and then
 * only one of them changed, so the indent's states are seen both when its positions agree and when
 * they differ.
 */
using System;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Tests.Security;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;
using static Beldelin.PromotionalOffice.Tests.IndentLists.IndentOpenCloseTests;

namespace Beldelin.PromotionalOffice.Tests.IndentLists
{
    // An indent's order, delivery, delivered and invoiced states follow its positions': with
    // nothing ordered, delivered or invoiced yet it is deletable, once partly delivered and invoiced
    // it no longer is; an indent without positions counts as deletable too.
    public class IndentStateTests
    {
        private static IndentSearchResultItem Refreshed(long indentId)
        {
            // The states are recalculated first, so the item read next reflects the position rows
            // the test has just written.
            IndentStateCalculator.UpdateIndentState(indentId);
            return IndentSearchResultItem.GetByIndentId(indentId);
        }

        private static int[] States(IndentSearchResultItem indent)
        {
            return new[] { indent.IndentOrderPositionStateId, indent.IndentDeliveryPositionStateId, indent.IndentDeliveredPositionStateId, indent.IndentCalculatedPositionStateId };
        }

        [Fact]
        public void IndentStatesFollowTheStatesOfItsPositions()
        {
            ClientStart.SignIn();
            long customerId = SavedCustomer();
            long empty = InsertIndent(customerId, NewIndentNumber(), 0, false, 0);
            Assert.True(Refreshed(empty).IsDeletable);

            long indentId = InsertIndent(customerId, NewIndentNumber(), 0, false, 0);
            for (int i = 0; i < 2; i++)
                SecurityData.Execute("INSERT INTO IndentPosition (IndentId, OrderPositionStateId, DeliveryPositionStateId, DeliveredPositionStateId, CalculatedPositionStateId) VALUES (@Id, 3, 6, 9, 12)", "Id", indentId);
            var indent = Refreshed(indentId);
            // Two positions with equal states give the indent those same states.
            Assert.Equal(new[] { 3, 6, 9, 12 }, States(indent));
            Assert.True(indent.IsDeletable);

            SecurityData.Execute("UPDATE IndentPosition SET OrderPositionStateId = 5, DeliveredPositionStateId = 11, CalculatedPositionStateId = 14 WHERE IndentId = @Id ORDER BY IndentPositionId LIMIT 1", "Id", indentId);
            indent = Refreshed(indentId);
            // With one position at 5, 6, 11, 14 and the other still at 3, 6, 9, 12, the indent is
            // expected at 4, 6, 10, 13; the delivery column, equal in both positions, keeps 6.
            Assert.Equal(new[] { 4, 6, 10, 13 }, States(indent));
            Assert.False(indent.IsDeletable);
        }
    }
}
