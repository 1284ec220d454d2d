/*
 * Copies an existing order into a new stock order creation dialog object so it can be placed
 * again. The source order is loaded by id, and orders with betterments are refused. The code then
 * copies header data, both addresses, fresh copies of the payment modes, dispatch and delivery
 * terms, and each position's quantity, latest delivery date and buying price. The factory method
 * runs this through the data portal on the client and checks rules on the returned object.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
	[Serializable]
	internal class CreateStockOrderCreationDialogObjectByOrderIdCommand : POCommandBase<CreateStockOrderCreationDialogObjectByOrderIdCommand>
	{

		#region business methods

		private readonly long _orderId;

		private StockOrderCreationDialogObject _result;

		private CreateStockOrderCreationDialogObjectByOrderIdCommand(long orderId)
		{
			_orderId = orderId;
		}

		protected override void DataPortal_Execute()
		{
			Order order = Order.GetByPrimaryId(_orderId);
			// The exception message is a key string. Nothing is built when the order has
			// betterments.
			if (order.HasBetterments)
				throw new InvalidOperationException("BettermentOrderCanNotBeCopied");

			_result = StockOrderCreationDialogObject.Create();
			_result.SupplierId = order.TargetId;
			_result.SupplierName = order.Address.PostAddress.CompanyName;
			_result.CreditorNumber = order.SupplierCreditorNumber;
            _result.IsProductionSupplier = order.SupplierIsProductionSupplier;
			_result.StorageLocationId = order.StorageLocationId;
			_result.ClosingDate = order.ClosingDate;
			_result.IncomingDate = order.IncomingDate;
			_result.SendingOutDate = order.SendingOutDate;
			_result.OwnOrderNumber = order.OwnOrderNumber;
			_result.ProformaNumber = order.ProformaNumber;
			_result.SupplierInvoiceNumber = order.SupplierInvoiceNumber;
			_result.AdditionalCostText = order.AdditionalCostText;
			_result.AdditionalCostCurrency = order.AdditionalCostCurrency;
			_result.AdditionalCostValue = order.AdditionalCostValue;
			_result.HeaderText = order.HeaderText;
			_result.FooterText = order.FooterText;
			_result.InternOrderNotice = order.InternOrderNotice;
			_result.SupplierDate = (DateTime)order.SupplierDate;
			_result.CurrencyId = order.CurrencyId;
			_result.CurrencyFactor = order.CurrencyFactor;
			_result.CurrencyShow = order.CurrencyShow;
			// `SetContent` fills the new object's own addresses rather than assigning the order's
			// address objects.
			_result.Address.PostAddress.SetContent(order.Address.PostAddress);
			_result.Address.DispatchAddress.SetContent(order.Address.DispatchAddress);
			foreach (OrderPaymentMode paymentMode in order.OrderPaymentModes)
			{
				// Each payment mode is added as a new object created from the original, not the
				// original instance.
				_result.OrderPaymentModes.Add(OrderPaymentMode.CreateNewObject<OrderPaymentMode>(paymentMode));
			}
			_result.DispatchTypeId = order.DispatchTypeId;
			_result.DeliveryTermId = order.DeliveryTermId;

			foreach (OrderPosition orderPosition in order.OrderPositions)
			{
				var articleAddedTo = _result.AddArticle(orderPosition.ArticleId);
				// Positions for which `AddArticle` returns null are skipped silently.
				if (articleAddedTo != null)
				{
					var colorSizeAddedTo = articleAddedTo.ColorSizes.GetItem(orderPosition.LinkArticleColorSizeId);
					// Quantities add up, so two positions of 10 and 4 for one color/size give 14.
					// Delivery date and price are overwritten, so the last such position wins.
					colorSizeAddedTo.QuantityToOrder += orderPosition.OrderedAmount;
					colorSizeAddedTo.LatestDeliveryDate = orderPosition.LatestDeliveryDate;
					colorSizeAddedTo.BuyingPricePerUnit = orderPosition.BuyingPricePosition;
				}
			}
			// Only the date part is kept, so a wish delivery time of day is dropped.
			_result.WishDeliveryDate = order.WishDeliveryDate.Date;
		}
		#endregion


		#region factory method
		public static StockOrderCreationDialogObject Execute(long orderId)
		{
			var cmd = new CreateStockOrderCreationDialogObjectByOrderIdCommand(orderId);
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					cmd = DataPortal.Execute(cmd);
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

			cmd._result.CheckRules();

			return cmd._result;
		}
		#endregion
	}
}
