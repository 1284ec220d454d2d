/*
 * Finds the stock receipts linked both to an order and to one IndentManagerPositionDataId and
 * returns them as fully loaded StockReceipt objects. Execute builds the command. On the client it
 * sends the command through the CSLA data portal; anywhere else it runs the data access directly
 * in the same process. The query returns receipt ids, and repeated ids are dropped, keeping the
 * order in which they were first seen. Each remaining id is then loaded on its own with
 * StockReceipt.GetByStockReceiptId while the connection manager is still open.
 */
namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Csla;
    using Csla.Data;
    using Devart.Data.SqlServer;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.Models.StockManagement;
    using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
    using Beldelin.PromotionalOffice.DataLayer;
    using System.Data;

    [Serializable]
    internal class StockReceiptGetByOrderIdIndentManagerPositionDataIdCommand : POCommandBase<StockReceiptGetByOrderIdIndentManagerPositionDataIdCommand>
    {
        private readonly long orderId;
        private readonly Guid indentManagerPositionDataId;
        /// <summary>
        /// Replaced by a new list at the start of each execution, so a search with no matches
        /// returns an empty list, not null.
        /// </summary>
        private List<StockReceipt> result;

        /// <summary>
        /// Private, so instances come only from the static Execute.
        /// </summary>
        private StockReceiptGetByOrderIdIndentManagerPositionDataIdCommand(long orderId, Guid indentManagerPositionDataId)
        {
            this.orderId = orderId;
            this.indentManagerPositionDataId = indentManagerPositionDataId;
        }

        public static List<StockReceipt> Execute(long orderid, Guid indentManagerPositionDataId)
        {
            var command = new StockReceiptGetByOrderIdIndentManagerPositionDataIdCommand(orderid, indentManagerPositionDataId);

            // Outside the client the data access runs in place, with no data portal call.
            if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // Reassigning command makes result come from the object the data portal
                    // actually executed.
                    command = DataPortal.Execute<StockReceiptGetByOrderIdIndentManagerPositionDataIdCommand>(command);
                }
                catch (DataPortalException ex)
                {
                    // Unwraps the portal's exception so callers receive the exception raised by
                    // the data access code.
                    throw ex.BusinessException;
                }
            }
            else
            {
                command.DataPortal_Execute();
            }

            return command.result;
        }

        protected override void DataPortal_Execute()
        {
            this.result = new List<StockReceipt>();
            using (var ctm = Database.GetConnectionManager())
            {
                var idlist = new List<long>();
                using (var cmd = ctm.CreateCommand())
                {
               cmd.CommandType = CommandType.Text;
                // A receipt qualifies when it has an offset row for one of the order's positions
                // and an offset row with the given IndentManagerPositionDataId; these can be two
                // different offset rows.
                cmd.CommandText = @"
                        SELECT 
	                        [StockReceipt].[StockReceiptId] 
                        FROM 
	                        [StockReceipt]
                        WHERE 
		                        [StockReceipt].[StockReceiptId] IN 
			                        (
				                        SELECT 
					                        [StockReceiptId] 
				                        FROM 
					                        [StockReceiptToOffset] 
				                        WHERE 
					                        [OrderPositionId] IN 
						                        (
						                        SELECT [OrderPositionId] FROM [OrderPosition] WHERE [OrderId] = @OrderId
						                        )
			                        )
	                        AND
		                        [StockReceipt].[StockReceiptId] IN 
			                        (
				                        SELECT [StockReceiptToOffset].[StockReceiptId] FROM [StockReceiptToOffset] WHERE [StockReceiptToOffset].[IndentManagerPositionDataId] = @IndentManagerPositionDataId
			                        )";

                    // Parameters are typed explicitly as bigint and uniqueidentifier through the
                    // Devart SQL Server types.
                    cmd.Parameters.Add("OrderId", SqlType.BigInt).Value = this.orderId;
                    cmd.Parameters.Add("IndentManagerPositionDataId", SqlType.UniqueIdentifier).Value = this.indentManagerPositionDataId;
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var stockreceiptId = dr.GetInt64(0);
                            // Keeps each id once, in the order it was first seen.
                            if (!idlist.Contains(stockreceiptId))
                            {
                                idlist.Add(stockreceiptId);
                            }
                        }
                    }
                }

                // The reader is closed before these loads start, and each GetByStockReceiptId call
                // runs its own query while the outer connection manager is still open.
                foreach (var stockreceiptId in idlist)
                {
                    this.result.Add(StockReceipt.GetByStockReceiptId(stockreceiptId));
                }
            }
        }
    }
}
