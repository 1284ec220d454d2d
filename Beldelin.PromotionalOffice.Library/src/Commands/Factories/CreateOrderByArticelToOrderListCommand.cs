/*
 * Turns a list of articles to order into a new order list, which this command does not save.
 * DataPortal_Execute walks every article flagged for ordering. Its indent-linked quantities go to
 * OrderFactory together with the shared result list. Its stock quantities are merged here: the
 * supplier's order is found or created, and within it the position for the color-size id is found
 * or created. After all articles are processed, quantities and wish delivery dates are updated
 * once for the whole list, and the caller reads Result.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Command to create new OrderList based on given ArticleToOrderList.
    /// </summary>
    [Serializable]
    class CreateOrderByArticelToOrderListCommand : POCommandBase<CreateOrderByArticelToOrderListCommand>
    {
        #region Private Member Variables

        /// <summary>
        /// Input list; only entries flagged ShouldBeOrderd are read from it.
        /// </summary>
        private readonly ArticleToOrderList _articleToOrderList;
        /// <summary>
        /// Rebuilt on every DataPortal_Execute run and handed to OrderFactory, so indent-linked
        /// orders and stock orders end up in the same list.
        /// </summary>
        private OrderList _result;

        #endregion //Private Member Variables

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateOrderByArticelToOrderListCommand"/> class.
        /// </summary>
        /// <param name="articleToOrderList">The ArticleToOrderList.</param>
        public CreateOrderByArticelToOrderListCommand(ArticleToOrderList articleToOrderList)
        {
            _articleToOrderList = articleToOrderList;
        } 
        #endregion //Constructor

        #region Public Property
        /// <summary>
        /// Null until DataPortal_Execute has run on this instance.
        /// </summary>
        public OrderList Result
        {
            get { return _result; }
        } 
        #endregion //Public Property

        #region override DataPortal_Execute()
        protected override void DataPortal_Execute()
        {
            _result = OrderList.NewList();

            foreach (ArticleToOrder articleToOrder in _articleToOrderList) //go thru each Position
            {
                // An unflagged article contributes neither indent nor stock quantities.
                if (!articleToOrder.ShouldBeOrderd) continue;
                foreach (ArticleToOrderForIndent indentPosition in articleToOrder.MyArticleToOrderForIndentList) //go thru each IndnetPosition
                {
                    var quantityToOrder = indentPosition.ShouldOrdered;
                    // The indent is loaded again for every indent position, even when several
                    // positions belong to the same indent.
                    Indent indent = Indent.GetByPrimaryId(indentPosition.IndentId);
                    IndentPosition position = indent.IndentPositions.GetIndentPosition(indentPosition.IndentPositionId);

                    OrderFactory.AddOrderForIndentPosition(indent, position, quantityToOrder, _result);
                }
                foreach (ArticleToOrderForStockItem positionStock in articleToOrder.MyArticleToOrderForStockList)
                {
                    var quantityToOrderStock = positionStock.QuantityToOrder;

                    //Does the Supplier already have an Order?
                    Order curOrder = _result.GetItemNonDirectFromTarget(positionStock.SupplierId, PrimaryReferenceType.Supplier);
                    // A non-null match for the supplier id is reused, so stock items of one
                    // supplier are collected in one order.
                    if (curOrder == null) //No, Create a new Order and add the SUpplier
                    {
                        curOrder = _result.AddNew();
                        var supplier = Supplier.GetSupplier(positionStock.SupplierId);
                        curOrder.SetSupplier(supplier);

                        // The dispatch address comes from the storage location of the stock item
                        // that created the order; later items for the same supplier with another
                        // storage location join this order without changing the address.
                        curOrder.SetDispatchAddressToStorageLocation(positionStock.StorageLocationId);
                    }

                    //Does the supplier already have an Position for this?
                    OrderPosition curPosition = curOrder.OrderPositions.GetItem(positionStock.LinkArticleColorSizeId);
                    // Positions are matched by color-size id, so two stock items for the same
                    // color-size and supplier end up in one position.
                    if (curPosition == null)
                    {
                        var supplier = Supplier.GetSupplier(positionStock.SupplierId);
                        // The article texts passed below are fetched in this supplier's language.
                        var language = supplier.LanguageId;
                        curPosition = curOrder.OrderPositions.AddNew();
                        var article = Article.GetByLinkArticleColorSizeId(positionStock.LinkArticleColorSizeId);
                        var lacs = article.ArticleColorSizes.GetItem(positionStock.LinkArticleColorSizeId);

                        // Quantity expressed in buying-price base units, e.g. 250 ordered with a
                        // base quantity of 100 gives 2.5.
                        decimal multiplikator = quantityToOrderStock/article.BuyingPriceBaseQuantity;


                        // The price argument is the relay price looked up for the multiplier,
                        // times that multiplier, e.g. a relay price of 40 for 2.5 units gives 100;
                        // both date arguments are today.
                        curPosition.SetPositionData(
                            article.ArticleTexts.Get(ArticleTextType.ArticleName, language).Value,
                            article.ArticleTexts.Get(ArticleTextType.ArticleDescription, language).Value,
                            article.ArticleNumber,
                            lacs.ColorId,
                            lacs.ColorName(),
                            0,
                            lacs.LinkArticleColorSizeId,
                            quantityToOrderStock,
                            lacs.SizeId,
                            lacs.SizeName(),
                            lacs.BuyingRelays.GetPrice(multiplikator, false)*multiplikator,
                            DateTime.Today,
                            DateTime.Today,
                            article.SupplierName,
                            article.ArticleTexts.Get(ArticleTextType.SupplierText, language).Value,
                            article.BuyingPriceBaseQuantity,
                            article.ArticleId,
                            curOrder.IsDirectDispatch,
                            article.PurchaseOrderBaseQuantity,
                            article.MinimumPurchaseOrderQuantity);
                    }
                    else
                    {
                        // A merged amount only raises the quantity; the price set when the
                        // position was created is not recomputed here.
                        curPosition.AddAmountForStockOrder(quantityToOrderStock);
                    }
                }
            }
            // Runs once, after every indent and stock position is in the list, so it sees the
            // merged amounts rather than single additions.
            _result.UpdateQuantitiesToMatchMinimumAndBasePurchaseOrderQuantities();
            _result.UpdateWishDeliveryDate();
        } 
        #endregion
    }
}
