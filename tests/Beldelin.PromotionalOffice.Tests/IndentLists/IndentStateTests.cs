using System;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Tests.Security;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;
using static Beldelin.PromotionalOffice.Tests.IndentLists.IndentOpenCloseTests;

namespace Beldelin.PromotionalOffice.Tests.IndentLists
{
    // D5: a position's order, delivery, delivered and invoiced states follow its manager data and
    // invoices, and the indent's states follow its positions: an indent with nothing ordered yet is
    // deletable, one partly delivered and invoiced no longer is.
    public class IndentStateTests
    {
        [Fact]
        public void PositionAndIndentStatesFollowOrderedDeliveredAndInvoicedQuantities()
        {
            ClientStart.SignIn();
            long indentId = InsertIndent(SavedCustomer(), NewIndentNumber(), 0, false, 0);
            long positionId = Convert.ToInt64(SecurityData.Execute("INSERT INTO IndentPosition (IndentId, QuantityAmount, QuantityUnit) VALUES (@Id, 10, ''); SELECT SCOPE_IDENTITY()", "Id", indentId));
            SecurityData.Execute("INSERT INTO IndentManagerPositionData (IndentManagerPositionDataId, IndentPositionId, IndentQuantityAmount, IndentQuantityUnit, IndentQuantityCorrectionAmount, IndentQuantityCorrectionUnit, " +
                "ArticleQuantityMissingAmount, ArticleQuantityMissingUnit, ArticleQuantityOrderedAmount, ArticleQuantityOrderedUnit, ArticleQuantityReservatedAmount, ArticleQuantityReservatedUnit, " +
                "CustomerQuantityPackableAmount, CustomerQuantityPackableUnit, CustomerQuantityDeliverableAmount, CustomerQuantityDeliverableUnit, CustomerQuantityDeliveredAmount, CustomerQuantityDeliveredUnit) " +
                "VALUES (UUID(), @Id, 10, '', 0, '', 10, '', 0, '', 0, '', 0, '', 0, '', 0, '')", "Id", positionId);

            IndentStateCalculator.UpdatePositionState(IndentManagerPositionDataItem.GetByIndentPositionId(positionId));
            IndentStateCalculator.UpdateIndentState(indentId);
            var indent = IndentSearchResultItem.GetByIndentId(indentId);
            Assert.Equal(new[] { 3, 6, 9, 12 }, new[] { indent.IndentOrderPositionStateId, indent.IndentDeliveryPositionStateId, indent.IndentDeliveredPositionStateId, indent.IndentCalculatedPositionStateId });
            Assert.True(indent.IsDeletable);

            SecurityData.Execute("UPDATE IndentManagerPositionData SET ArticleQuantityMissingAmount = 0, ArticleQuantityOrderedAmount = 10, CustomerQuantityDeliveredAmount = 4 WHERE IndentPositionId = @Id", "Id", positionId);
            long invoiceId = Convert.ToInt64(SecurityData.Execute("INSERT INTO Invoice (IsStorno) VALUES (0); SELECT SCOPE_IDENTITY()"));
            SecurityData.Execute("INSERT INTO InvoicePosition (InvoiceId, IndentPositionId, QuantityAmount, QuantityUnit) VALUES (@Invoice, @Id, 4, '')", "Invoice", invoiceId, "Id", positionId);
            IndentStateCalculator.UpdatePositionState(IndentManagerPositionDataItem.GetByIndentPositionId(positionId));
            IndentStateCalculator.UpdateIndentState(indentId);
            indent = IndentSearchResultItem.GetByIndentId(indentId);
            Assert.Equal(new[] { 5, 6, 10, 13 }, new[] { indent.IndentOrderPositionStateId, indent.IndentDeliveryPositionStateId, indent.IndentDeliveredPositionStateId, indent.IndentCalculatedPositionStateId });
            Assert.False(indent.IsDeletable);
            Assert.Equal(4m, Convert.ToDecimal(SecurityData.Execute("SELECT DeliveredQuantityAmount FROM IndentPosition WHERE IndentPositionId = @Id", "Id", positionId)));
        }
    }
}
