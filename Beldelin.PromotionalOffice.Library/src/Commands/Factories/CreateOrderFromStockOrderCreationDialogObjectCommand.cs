/*
 * Turns a filled-in stock order dialog object into a new, unsaved stock Order. DataPortal_Execute
 * copies the dialog's supplier, addresses, currency, storage location, payment modes, dates and
 * texts onto the order. It then adds one order position for each color/size entry that has a
 * non-zero quantity to order. Execute runs that work through the CSLA data portal when called on
 * the client, or directly otherwise. It then checks the order's rules and returns it. The caller
 * gets an Order that is not yet persisted and must save it separately.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// The dialog object is the input and _result is the output. Both travel with the command
    /// through the data portal, so Execute must read the order from the returned command instance,
    /// not from the one it created.
    /// </summary>
    [Serializable]
    class CreateOrderFromStockOrderCreationDialogObjectCommand : POCommandBase<CreateOrderFromStockOrderCreationDialogObjectCommand>
    {
        private readonly StockOrderCreationDialogObject _stockOrderCreationDialogObject;
        private Order _result;

        private CreateOrderFromStockOrderCreationDialogObjectCommand(StockOrderCreationDialogObject stockOrderCreationDialogObject)
        {
            _stockOrderCreationDialogObject = stockOrderCreationDialogObject;
        }

        /// <summary>
        /// Starts from a fresh order and marks it as a stock order whose primary reference is the
        /// supplier given by the dialog's SupplierId.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            _result = Order.NewOrder();

            _result.IsStockOrder = true;
            _result.PrimaryReferenceType = Common.PrimaryReferenceType.Supplier;
            _result.TargetId = _stockOrderCreationDialogObject.SupplierId;

            _result.Address.PostAddress.SetContent(_stockOrderCreationDialogObject.Address.PostAddress);
            _result.Address.DispatchAddress.SetContent(_stockOrderCreationDialogObject.Address.DispatchAddress);

            _result.CurrencyId = _stockOrderCreationDialogObject.CurrencyId;
            _result.CurrencyShow = _stockOrderCreationDialogObject.CurrencyShow;
            _result.CurrencyFactor = _stockOrderCreationDialogObject.CurrencyFactor;

            // The dispatch target and the order's own StorageLocationId both point at the dialog's
            // storage location, so goods are routed into stock. IsDirectDispatch is set to false
            // further down for the same reason.
            _result.DispatchPrimaryReferenceType = Common.PrimaryReferenceType.StorageLocation;
            _result.DispatchTargetId = _stockOrderCreationDialogObject.StorageLocationId;
            _result.StorageLocationId = _stockOrderCreationDialogObject.StorageLocationId;
            
            // Each payment mode object from the dialog is added to the order's list as it stands;
            // no new payment mode objects are created here.
            foreach (OrderPaymentMode orderPaymentMode in _stockOrderCreationDialogObject.OrderPaymentModes)
            {
                _result.OrderPaymentModes.Add(orderPaymentMode);
            }

            _result.DispatchTypeId = _stockOrderCreationDialogObject.DispatchTypeId;
            _result.DeliveryTermId = _stockOrderCreationDialogObject.DeliveryTermId;
            _result.HeaderText = _stockOrderCreationDialogObject.HeaderText;
            _result.FooterText = _stockOrderCreationDialogObject.FooterText;
            _result.InternOrderNotice = _stockOrderCreationDialogObject.InternOrderNotice;
            _result.SupplierDate = _stockOrderCreationDialogObject.SupplierDate;
            _result.WishDeliveryDate = _stockOrderCreationDialogObject.WishDeliveryDate;
            _result.IsDirectDispatch = false;
            _result.ClosingDate = _stockOrderCreationDialogObject.ClosingDate;
            _result.IncomingDate = _stockOrderCreationDialogObject.IncomingDate;
            _result.SendingOutDate = _stockOrderCreationDialogObject.SendingOutDate;
            _result.OwnOrderNumber = _stockOrderCreationDialogObject.OwnOrderNumber;
            _result.ProformaNumber = _stockOrderCreationDialogObject.ProformaNumber;
            _result.SupplierInvoiceNumber = _stockOrderCreationDialogObject.SupplierInvoiceNumber;
            _result.AdditionalCostText = _stockOrderCreationDialogObject.AdditionalCostText;
            _result.AdditionalCostCurrency = _stockOrderCreationDialogObject.AdditionalCostCurrency;
            _result.AdditionalCostValue = _stockOrderCreationDialogObject.AdditionalCostValue;

            // Positions are built per color/size entry, not per article. An entry with a null
            // QuantityToOrder or an amount of 0 is skipped. An article whose entries are all left
            // at zero therefore adds no position, and a dialog with no quantities yields an order
            // with an empty position list.
            foreach (var articleItem in _stockOrderCreationDialogObject.Articles)
            {
                foreach (StockOrderCreationDialogColorSizeItem colorSizeItem in articleItem.ColorSizes)
                {
                    if (colorSizeItem.QuantityToOrder != null && colorSizeItem.QuantityToOrder.Amount != 0)
                    {
                        OrderPosition orderPosition = OrderPosition.NewObject();
                        // The article number argument combines the article's order number with the
                        // color/size AdditionalEk. DateTime.Today is passed as a position date,
                        // and the supplier name comes from the dialog header rather than from the
                        // article. The literal 0 and false are fixed values for every position
                        // built here.
                        orderPosition.SetPositionData(
                            articleItem.SupplierArticleName, articleItem.SupplierArticleDescription,
                            articleItem.ArticleOrderNumber + colorSizeItem.AdditionalEk,
                            colorSizeItem.ColorId, colorSizeItem.SupplierColorName,
                            0, colorSizeItem.LinkArticleColorSizeId, colorSizeItem.QuantityToOrder,
                            colorSizeItem.SizeId, colorSizeItem.SupplierSizeName, colorSizeItem.BuyingPricePositionTotal,
                            DateTime.Today, colorSizeItem.LatestDeliveryDate, _stockOrderCreationDialogObject.SupplierName,
                            articleItem.SupplierText, articleItem.BuyingPriceBaseQuantity,
                            articleItem.ArticleId, false, articleItem.PurchaseOrderBaseQuantity, articleItem.MinimumPurchaseOrderQuantity);

                        _result.OrderPositions.Add(orderPosition);
                    }
                }
            }

        }

        /// <summary>
        /// On the client the command is serialized to the data portal, and the executed copy
        /// replaces the local variable. Elsewhere DataPortal_Execute runs in-process. Either way
        /// CheckRules runs afterwards on the calling side, so the returned order's validation state
        /// reflects the copied data.
        /// </summary>
        public static Order Execute(StockOrderCreationDialogObject stockOrderCreationDialogObject)
        {
            CreateOrderFromStockOrderCreationDialogObjectCommand command = new CreateOrderFromStockOrderCreationDialogObjectCommand(stockOrderCreationDialogObject);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                command = DataPortal.Execute(command);
            }
            else
            {
                command.DataPortal_Execute();
            }

            command._result.CheckRules();

            return command._result;
        }
    }
}
