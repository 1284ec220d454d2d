/*
 * Returns the stock receipts linked both to some position of a given order and to a given
 * betterment data item, each one fully loaded as a StockReceipt. Execute builds the command. On
 * the client it sends the command through the CSLA data portal and takes the returned instance.
 * Elsewhere it runs DataPortal_Execute in place. DataPortal_Execute first collects distinct
 * receipt ids with one SQL query and then loads each receipt by id, so the order of the list
 * follows the order the ids were read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    /// <summary>
    /// The data portal may serialize this command to run it on another side, so the fields below
    /// must be serializable.
    /// </summary>
    [Serializable]
    internal class StockReceiptGetByOrderIdIndentManagerBettermentDataIdCommand : POCommandBase<StockReceiptGetByOrderIdIndentManagerBettermentDataIdCommand>
    {
        #region Properties

        private readonly long orderId;
        private readonly Guid indentManagerBettermentDataId;

        /// <summary>
        /// Filled only by DataPortal_Execute; it stays null until the command has run.
        /// </summary>
        private List<StockReceipt> result = null;

        #endregion

        #region Constructors

        private StockReceiptGetByOrderIdIndentManagerBettermentDataIdCommand(long orderId, Guid indentManagerBettermentDataId)
        {
            this.orderId = orderId;
            this.indentManagerBettermentDataId = indentManagerBettermentDataId;
        }

        #endregion

        /// <summary>
        /// The second argument is used as the betterment data item filter in the query.
        /// </summary>
        public static List<StockReceipt> Execute(long orderid, Guid indentManagerPositionDataId)
        {
            var command = new StockReceiptGetByOrderIdIndentManagerBettermentDataIdCommand(orderid, indentManagerPositionDataId);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The result is read from the instance the portal returns, so the local
                    // variable is replaced with that instance before result is read.
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    // Callers get the inner business exception instead of the portal's wrapper.
                    throw ex.BusinessException;
                }
            }
            else
                command.DataPortal_Execute();

            return command.result;
        }

        protected override void DataPortal_Execute()
        {
            // Starts as an empty list, so a query with no matches returns an empty list rather
            // than null.
            result = new List<StockReceipt>();

            using (var ctx = Database.GetConnectionManager())
            {
                var stockReceiptIds = new List<Int64>();

                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;

                    // The two IN conditions are checked independently, so different offset rows
                    // may satisfy them. For example, receipt 7 matches if one offset row links it
                    // to a position of order 1 and another offset row links it to betterment item
                    // X.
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
				                        SELECT [StockReceiptToOffset].[StockReceiptId] FROM [StockReceiptToOffset] WHERE [StockReceiptToOffset].[IndentManagerBettermentDataItemId] = @IndentManagerBettermentDataId
			                        )";


                    cmd.Parameters.Add("OrderId", SqlType.BigInt).Value = orderId;
                    cmd.Parameters.Add("IndentManagerBettermentDataId", SqlType.UniqueIdentifier).Value = indentManagerBettermentDataId;

                    // The reader is disposed before any receipt is loaded; all loads happen
                    // afterwards.
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var srId = dr.GetInt64(0);
                            // Skips repeated ids so each receipt is loaded only once.
                            if (!stockReceiptIds.Contains(srId))
                                stockReceiptIds.Add(srId);
                        }
                    }
                }

                // Each id causes a separate StockReceipt.GetByStockReceiptId call, so the cost
                // grows with the number of matches.
                foreach (var stockReceiptId in stockReceiptIds)
                    result.Add(StockReceipt.GetByStockReceiptId(stockReceiptId));
            }
        }
    }
}
