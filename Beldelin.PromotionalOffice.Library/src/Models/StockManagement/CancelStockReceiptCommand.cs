/*
 * Cancels one stock receipt and reverses what it booked on orders. Execute sends the command
 * through the data portal on the client and runs it directly otherwise. DataPortal_Execute holds a
 * connection manager open while DataPortalExecute loads the receipt and lets CheckStockReceipt
 * reject it before anything changes. It then saves the cancellation, subtracts each offset row's
 * quantities from its order position, reservation and betterments, and saves the order. Indents
 * touched by reservations get their state recalculated at the end unless the caller suppresses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Beldelin.PromotionalOffice.Logging;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement 
{
	[Serializable]
	internal class CancelStockReceiptCommand : CommandBase<CancelStockReceiptCommand>
	{
		private readonly Int64 _stockReceiptId;
	    /// <summary>
	    /// When true, the indent ids are still collected but no indent state is recalculated.
	    /// </summary>
	    private readonly bool _suppressIndentStateRefresh;

	    /// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		private CancelStockReceiptCommand(Int64 stockReceiptId, bool suppressIndentStateRefresh)
		{
			_stockReceiptId = stockReceiptId;
		    _suppressIndentStateRefresh = suppressIndentStateRefresh;
		}

		/// <summary>
		/// Method to insert, update or delete data
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Execute()
		{
		    // The manager is held for the whole run, so the loads and saves inside
		    // DataPortalExecute happen while it stays open.
		    using (Database.GetConnectionManager())
		    {
		        DataPortalExecute();
		    }

		}

	    private void DataPortalExecute()
	    {
		    var stockReceipt = StockReceipt.GetByStockReceiptId(_stockReceiptId);
		    // Every check runs before MarkToCancel, so a rejected receipt leaves both the receipt
		    // and its orders unchanged.
		    CheckStockReceipt(stockReceipt);

		    stockReceipt.MarkToCancel();
		    try
		    {
		        stockReceipt.Save();
		    }
		    catch (DataPortalException ex)
		    {
		        // A failing save surfaces as the business exception inside the
		        // DataPortalException, before any order is touched.
		        throw ex.BusinessException;
		    }

		    var indentIds = new List<Int64>();

		    foreach (var rData in stockReceipt.OffsetDatas)
		    {
		        // Rows without an order position only take part in the checks; nothing is reversed
		        // for them.
		        if (rData.OrderPositionId != null)
		        {
		            // The lookup names the OrderPosition table, its OrderId column and its
		            // OrderPositionId key. The first returned row supplies the id of the order to
		            // load.
		            var param = new GetValueFromTableCommand.GetValueFromTableCommandParameter
		                ("OrderPosition", "OrderId", "OrderPositionId", rData.OrderPositionId.Value);
		            var data = GetValueFromTableCommand.Execute(param);
		            var order = Order.GetByPrimaryId(Convert.ToInt64(data[0]["OrderId"]));
		            // loading could be expensive. But this is mostly just on small amount of data.
		            // Root objects are already cached when loading them with factories.

		            var orderPosition = order.OrderPositions.GetItem(rData.OrderPositionId.Value);
		            // Reverses the booking: with Quantity 5 and QuantityCorrection 2, a delivered
		            // amount of 12 becomes 7 and an ordered amount of 20 becomes 18.
		            orderPosition.DeliveredAmount = orderPosition.DeliveredAmount - rData.Quantity;
		            orderPosition.OrderedAmount = orderPosition.OrderedAmount - rData.QuantityCorrection;

		            // A position reservation is looked for first, and a betterment reservation
		            // only when there is none. Whichever is found gets the same four reductions.
		            if (rData.IndentManagerPositionDataId != null)
		            {
		                var reservation = orderPosition.OrderPositionReservations.GetItemByIndentManagerPositionDataId(
		                    rData.IndentManagerPositionDataId.Value);
		                reservation.ReceivedQuantity = reservation.ReceivedQuantity - rData.Quantity;
		                reservation.OrderedQuantityOnLoad = reservation.OrderedQuantityOnLoad - rData.QuantityCorrection;
		                reservation.OrderedQuantityMax = reservation.OrderedQuantityMax - rData.QuantityCorrection;
		                reservation.OrderedQuantity = reservation.OrderedQuantity - rData.QuantityCorrection;

		                // Each indent is recorded once, even when several rows share it.
		                if (indentIds.Contains(reservation.IndentId) == false)
		                    indentIds.Add(reservation.IndentId);
		            }
		            else if (rData.IndentManagerBettermentDataId != null)
		            {
		                var reservation =
		                    orderPosition.OrderPositionReservations.GetItemByIndentManagerBettermentDataId(
		                        rData.IndentManagerBettermentDataId.Value);
		                reservation.ReceivedQuantity = reservation.ReceivedQuantity - rData.Quantity;
		                reservation.OrderedQuantityOnLoad = reservation.OrderedQuantityOnLoad - rData.QuantityCorrection;
		                reservation.OrderedQuantityMax = reservation.OrderedQuantityMax - rData.QuantityCorrection;
		                reservation.OrderedQuantity = reservation.OrderedQuantity - rData.QuantityCorrection;

		                if (indentIds.Contains(reservation.IndentId) == false)
		                    indentIds.Add(reservation.IndentId);
		            }

		            foreach (var betterment in orderPosition.OrderBetterments)
		            {
		                // Each betterment is reduced in proportion to the position: with Quantity
		                // 5 and RatioToPosition 2, its delivered amount drops by 10.
		                betterment.DeliveredAmount = betterment.DeliveredAmount - rData.Quantity * betterment.RatioToPosition;
		            }
		            orderPosition.CheckRules();

		            // The order is marked incomplete again, and it is saved once for each row that
		            // points to it.
		            order.IsComplete= false;
		            order.UpdateWishDeliveryDate();
                    order.Save();
		        }
			}

            if (_suppressIndentStateRefresh) return;

		    foreach (var indentId in indentIds)
		    {
		        IndentStateCalculator.UpdateIndentState(indentId);
		    }
		}

		private void CheckStockReceipt(StockReceipt stockReceipt)
		{
		    if (stockReceipt.IsCanceled)
		    {
		        // Only this case is logged before the exception is thrown.
		        Logger.InfoFormat("Cannot cancel stockreceipt with id: {0}. Reason: Already cancelled.", _stockReceiptId);
                throw new NotCancelableException("AlreadyCanceled");
		    }

		    foreach (var rData in stockReceipt.OffsetDatas)
			{
				// The storage areas holding the receipt's article are loaded again for each row,
				// and the row's area must still be among them.
				var storageAreaList = StorageAreaList.GetListWithArticle(stockReceipt.StorageLocationId, stockReceipt.LinkArticleColorSizeId, stockReceipt.HandleLacs);
				var currentStorageArea = storageAreaList.GetItem(rData.StorageAreaId);
				if (currentStorageArea == null)
				{
					throw new NotCancelableException("StorageAreaMoved");
				}
				if (currentStorageArea.QuantityTotal < rData.Quantity)
				{
					throw new NotCancelableException("ArticleNotInStock");
				}
				// Example: with QuantityTotal 10, AmountInUse 7 and Quantity 5, the stock check
				// passes, but only 3 are free, so ArticleInUse is thrown.
				if (currentStorageArea.QuantityTotal - currentStorageArea.AmountInUse < rData.Quantity)
				{
					throw new NotCancelableException("ArticleInUse");
				}

				if (rData.IndentManagerPositionDataId != null)
				{
					// Rows booked against a position must still have at least their quantity
					// reserved there.
					var idp = IndentManagerPositionDataItem.GetById(rData.IndentManagerPositionDataId.Value);
					if (idp.ArticleQuantityReservated < rData.Quantity)
						throw new NotCancelableException("ArticleNotReservatedInStock");
				}
			}
		}

		/// <summary>
        /// Method to insert, update or delete data
		/// </summary>
		public static void Execute(Int64 stockReceiptId, bool suppressIndentStateRefresh)
		{
            var cmd = new CancelStockReceiptCommand(stockReceiptId, suppressIndentStateRefresh);
            // On the client, the command goes through the data portal and the business exception
            // is unwrapped. Elsewhere, DataPortal_Execute is called directly on this instance
            // without another portal call.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }
		}

        /// <summary>
        /// Static logger shared by all instances and used by CheckStockReceipt.
        /// </summary>
        private static readonly IPOLog Logger = POLogManager.GetLogger(typeof(CancelStockReceiptCommand));

	}
}
