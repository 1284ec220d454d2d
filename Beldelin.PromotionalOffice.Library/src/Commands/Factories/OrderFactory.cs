/*
 * Turns indent positions into purchase orders collected in a shared OrderList, and forwards the
 * other order operations (connecting and disconnecting positions, stock-order dialog objects) to
 * command classes. AddOrderForIndentPosition is the internal entry point: it picks one of four
 * builders from the position's DirectDispatch and CustomerToAppoint flags and its betterment
 * count. Each builder first looks in the caller's OrderList for an order with the same target, so
 * positions from many calls gather into shared orders. It then adds an order position plus either
 * a reservation or a link that ties the position back to the indent. A chain of betterments is
 * built recursively by CreateBettermentOrder, with one order per betterment supplier nested as sub
 * orders, until the last order ships to storage or to the customer.
 */
#region usings

using System.Collections;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges;
using Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

#endregion

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    ///   Basis type member for manipulating an OrderList collection
    ///   and helper methods
    /// </summary>
    /// <remarks />
    public static class OrderFactory
    {

        #region [DisconnectPositions]

        /// <summary>
        /// Methode returns a list of all disconnectable positions from this order 
        /// </summary>
        /// <param name="orderId">the orderId of the order</param>
        /// <returns>list of disconnectable positions</returns>
        public static List<DisconnectablePosition> GetDisconnectablePositions(long orderId)
        {
            // Apart from CreateFromArticleToOrderList, each public method here only returns or
            // runs a command's static Execute, so any validation of ids or lists happens inside
            // those commands.
            return GetDisconnectablePositionsCommand.Execute(orderId);
        }

        /// <summary>
        /// Methode disconnectes all indentpositions from the pass (linked!) orderpositions
        /// </summary>
        /// <param name="positions">all indentpositions that should be diconnected and will be retuned with the new orderpositionId </param>
        public static void DisconnectPositions(List<DisconnectablePosition> positions)
        {
            DisconnectPositionsCommand.Execute(positions);
        }

        #endregion


        #region [ConnectPositions]

        /// <summary>
        /// Methode returns a list of all connectable positions from this indent 
        /// </summary>
        /// <param name="indentId">the indentId of the indent</param>
        /// <returns>list of connectable positions</returns>
        public static ConnectablePositionList GetConnectablePositions(long indentId)
        {
            return GetConnectablePositionsCommand.Execute(indentId);
        }


        /// <summary>
        /// Methode connectes the indentpositions to the passed (linked) orderpositions
        /// </summary>
        /// <param name="positions">connectablepositionslist and their positions which should bei connected</param>
        public static void ConnectPositions(ConnectablePositionList positions)
        {
            ConnectPositionsCommand.Execute(positions);
        }


        #endregion

        /// <summary>
        /// returns a new Order
        /// </summary>
        /// <param name="articleToOrderList">A filled Article to order list</param>
        /// <returns>A filled Order List</returns>
        public static OrderList CreateFromArticleToOrderList(ArticleToOrderList articleToOrderList)
        {
            // result is assigned only inside the try block; every failure leaves through the
            // rethrow, so the return is reached only after a successful execute.
            OrderList result;
            try
            {
                // The command runs through the CSLA data portal and may execute on another tier,
                // so Result is read from the returned instance, not from the one constructed in
                // this call.
                CreateOrderByArticelToOrderListCommand command =
                    Csla.DataPortal.Execute<CreateOrderByArticelToOrderListCommand>(
                        new CreateOrderByArticelToOrderListCommand(articleToOrderList));
                result = command.Result;
            }
            catch (DataPortalException ex)
            {
                // Unwraps the portal's wrapper so callers catch the business exception raised
                // inside the command instead of a DataPortalException.
                throw (ex.BusinessException);
            }
            return result;
        }

        /// <summary>
        /// Routing: not direct and customer to appoint goes to CreateOrderFromCustomerToStorage;
        /// not direct otherwise goes to CreateOrderToStorage; direct with no betterments goes to
        /// CreateOrderDirektToCustomer; direct with at least one betterment goes to
        /// CreateOrderToSupplier. No builder returns anything; each adds to result, so one
        /// OrderList can gather positions from many calls.
        /// </summary>
        internal static void AddOrderForIndentPosition(Indent indent, IndentPosition indentPosition, Quantity neededAmount, OrderList result)
        {
            // The customer-to-storage branch does not use supplierId, because it finds its order
            // by the indent's customer instead.
            long supplierId = indentPosition.SupplierId;
            if (!indentPosition.DirectDispatch)
            {
                if (indentPosition.CustomerToAppoint)
                {
                    CreateOrderFromCustomerToStorage(indentPosition, result, indent, neededAmount);
                }
                else
                {
                    CreateOrderToStorage(indentPosition, result, supplierId, indent, neededAmount);     
                }
                
            }
            else
            {
                // This Count check is what lets CreateOrderToSupplier read IndentBetterments[0]
                // without going out of range.
                if (indentPosition.IndentBetterments.Count == 0)
                {
                    CreateOrderDirektToCustomer(indentPosition, result, supplierId, indent, neededAmount);
                }
                else
                {
                    CreateOrderToSupplier(indentPosition, result, supplierId, indent, neededAmount);
                }
            }
        }

        #region [createorder]
        /// <summary>
        /// Builds a non-direct order from the article supplier into the indent's storage location.
        /// It reuses an order already in result and merges into an existing position when the
        /// article, color, size and price all match.
        /// </summary>
        private static void CreateOrderToStorage(IndentPosition indentPosition, OrderList result, long supplierId, Indent indent, Quantity neededAmount)
        {
            // Only non-direct orders are searched, so a direct-dispatch order for the same
            // supplier in result never receives storage positions.
            Order order = result.GetItemNonDirectFromTarget(supplierId, PrimaryReferenceType.Supplier);
            Supplier supplier;

            // in this case no need to check the order status! it is always valid !
            if (order == null) // Auftrag nicht gefunden
            {
                // Supplier and storage dispatch address are set only when the order is created; a
                // reused order keeps the address from the indent that created it.
                order = result.AddNew();

                supplier = Supplier.GetSupplier(supplierId);
                order.SetSupplier(supplier);

                // dispatch direct to the indent, indentposition is not assigned to a order
                order.SetDispatchAddressToStorageLocation(indent.StorageLocationId);
            }

            // Position in dem Auftrag Suchen
            OrderPosition orderPosition = order.OrderPositions.GetItem(indentPosition.LinkArticleColorSizeId);
            // possibleOrderPosition stays null unless the found position's single buying price
            // equals this indent position's price. For example, an existing line at 2.50 and a new
            // need at 2.40 give a second position for the same article color size.
            OrderPosition possibleOrderPosition = null;
            if (orderPosition != null)
            {    // we have the position already in the order with differnt prices! the we create a new position
                if (orderPosition.BuyingPriceSingle == indentPosition.BuyingPricePosition)
                    possibleOrderPosition = orderPosition;
            }

            // Position im PO nicht gefunden
            if (possibleOrderPosition == null)
            {
                orderPosition = OrderPosition.NewObject();
                
                // The sixth argument is 0 here, while betterment orders pass the position's
                // HandleLacs. The total price scales the base-quantity price by neededAmount over
                // BuyingPriceBaseQuantity: 12 per 100 pieces for 250 pieces gives 12 × 2.5 = 30.
                orderPosition.SetPositionData(
                        indentPosition.SupplierTextArticleName,
                        indentPosition.SupplierTextArticleDescription,
                        indentPosition.ArticleNumber,
                        indentPosition.ColorId,
                        indentPosition.SupplierColorName,
                        0,
                        indentPosition.LinkArticleColorSizeId,
                        neededAmount,
                        indentPosition.SizeId,
                        indentPosition.SupplierSizeName,
                        indentPosition.BuyingPricePosition * (neededAmount / indentPosition.BuyingPriceBaseQuantity),
                        indentPosition.EarlyDeliveryDate,
                        indentPosition.LatestDeliveryDate,
                        indentPosition.SupplierName,
                        indentPosition.SupplierTextPurchaseOrderText,
                        indentPosition.BuyingPriceBaseQuantity,
                        indentPosition.ArticleId,
                        order.IsDirectDispatch,
                        indentPosition.PurchaseOrderBaseQuantity,
                        indentPosition.MinimumPurchaseOrderQuantity);

                // Only a newly built position is added; in the merge branch the position is
                // already in the collection and only its OrderedAmount grows.
                order.OrderPositions.Add(orderPosition);              
            }
            else
                orderPosition.OrderedAmount = orderPosition.OrderedAmount + neededAmount;

            // A reservation is added in both branches. A merged position therefore holds one
            // reservation per indent position while OrderedAmount holds their sum: needs of 100
            // and 50 give OrderedAmount 150 and reservations of 100 and 50.
            OrderPositionReservation reservation = OrderPositionReservation.NewObject(indentPosition.Quantity.Unit);
            orderPosition.OrderPositionReservations.Add(reservation);

            // The manager's position data for this id is used without a null check, so the
            // indent's manager must already hold data for every position ordered here.
            reservation.IndentManagerPositionDataId = indent.Manager.GetPostionData(indentPosition.IndentPositionId).IndentManagerPositionDataId;
            reservation.IndentPositionId = indentPosition.IndentPositionId;
            // The maximum and the current ordered quantity both start at the amount ordered for
            // this indent position.
            reservation.OrderedQuantityMax = neededAmount;
            reservation.OrderedQuantity = neededAmount;
            reservation.IndentCustomerName = indent.CustomerName;
            reservation.IndentNumber = indent.IndentNumber;
            reservation.IndentNumberPrefix = indent.IndentNumberPrefix;
            reservation.IndentNumberSuffix = indent.IndentNumberSuffix;
            reservation.IndentId = indent.PrimaryId;
            reservation.IndentGeneralStatusId = indent.IndentGeneralStatusId;
            reservation.JobReference = indent.JobReference;
            reservation.DeliveryNotice = indent.DeliveryNotice;
            reservation.ContactNotice = indent.ContactNotice;
            reservation.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;
        }

        /// <summary>
        /// Builds an order whose target is the indent's customer, delivered into storage. A
        /// hold-out position reserves the whole neededAmount. Any other position orders only what
        /// its existing links do not yet cover, and is tied to the order position by a link item
        /// instead of a reservation.
        /// </summary>
        private static void CreateOrderFromCustomerToStorage(IndentPosition indentPosition, OrderList result, Indent indent, Quantity neededAmount)
        {
            // if it is not for holdout, the global shortage should be create only, if the indentposition has not enough orderpositions
            if (!indentPosition.ToHoldOutForCustomer)
            {
                // The links' QuantityLeft values are subtracted from the position's full Quantity.
                // With Quantity 100 and links leaving 30 and 20, 50 is ordered; if the links leave
                // 100 in total, the method returns without adding an order or a position.
                var linkpositions = LinkIndentPositionOrderPositionList.GetListByOwner(PrimaryReferenceType.IndentPosition, indentPosition.PrimaryId);
                Quantity quantityLeft = indentPosition.Quantity;
                foreach (var link in linkpositions)
                {
                    quantityLeft -= link.QuantityLeft;
                }
                // Only an amount of exactly zero stops here; any other remainder replaces the
                // caller's neededAmount for the rest of the method.
                if (quantityLeft.Amount == 0)
                    return;
                else
                    neededAmount = quantityLeft;
            }



            // now we creat it from customer to storage
            Order order = result.GetItemNonDirectFromTarget(indent.CustomerId, PrimaryReferenceType.Customer);

            // Orders are found by customer id among non-direct orders, so every position of the
            // same customer in result shares one order.
            if (order == null) // Auftrag nicht gefunden
            {
                order = result.AddNew();
                order.SetCustomerAsTarget(indent);
                // dispatch direct to the indent, indentposition is not assigned to a order
                order.SetDispatchAddressToStorageLocation(indent.StorageLocationId);
            }
            {
                // Unlike CreateOrderToStorage, a new position is always appended here with no
                // price matching, so two calls for the same article give two positions.
                OrderPosition orderPosition = order.OrderPositions.AddNew();

                orderPosition.SetPositionData(
                        indentPosition.SupplierTextArticleName,
                        indentPosition.SupplierTextArticleDescription,
                        indentPosition.ArticleNumber,
                        indentPosition.ColorId,
                        indentPosition.SupplierColorName,
                        0,
                        indentPosition.LinkArticleColorSizeId,
                        neededAmount,
                        indentPosition.SizeId,
                        indentPosition.SupplierSizeName,
                        indentPosition.BuyingPricePosition * (neededAmount / indentPosition.BuyingPriceBaseQuantity),
                        indentPosition.EarlyDeliveryDate,
                        indentPosition.LatestDeliveryDate,
                        indentPosition.SupplierName,
                        indentPosition.SupplierTextPurchaseOrderText,
                        indentPosition.BuyingPriceBaseQuantity,
                        indentPosition.ArticleId,
                        order.IsDirectDispatch,
                        indentPosition.PurchaseOrderBaseQuantity,
                        indentPosition.MinimumPurchaseOrderQuantity);
                {
                    // Hold-out positions get a reservation filled the same way as in the supplier
                    // builders.
                    if (indentPosition.ToHoldOutForCustomer)
                    {
                        OrderPositionReservation reservation = OrderPositionReservation.NewObject(indentPosition.Quantity.Unit);
                        orderPosition.OrderPositionReservations.Add(reservation);
                        reservation.IndentManagerPositionDataId = indent.Manager.GetPostionData(indentPosition.IndentPositionId).IndentManagerPositionDataId;
                        reservation.IndentPositionId = indentPosition.IndentPositionId;
                        reservation.OrderedQuantityMax = neededAmount;
                        reservation.OrderedQuantity = neededAmount;
                        reservation.IndentCustomerName = indent.CustomerName;
                        reservation.IndentNumber = indent.IndentNumber;
                        reservation.IndentNumberPrefix = indent.IndentNumberPrefix;
                        reservation.IndentNumberSuffix = indent.IndentNumberSuffix;
                        reservation.IndentId = indent.PrimaryId;
                        reservation.IndentGeneralStatusId = indent.IndentGeneralStatusId;
                        reservation.JobReference = indent.JobReference;
                        reservation.DeliveryNotice = indent.DeliveryNotice;
                        reservation.ContactNotice = indent.ContactNotice;
                        reservation.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;
                    }
                    else
                    {
                        // Without hold-out, a link item records the indent and indent position and
                        // sets all of its quantities to the remaining neededAmount.
                        LinkIndentPositionOrderPositionItem link = orderPosition.MyLinkIndentPositionOrderPositionList.AddNew();
                        link.IndentPositionId = indentPosition.PrimaryId;
                        link.IndentId = indent.PrimaryId;
                        link.SetAllQuantities(neededAmount);
                    }                    
                }
            }
        }

        /// <summary>
        /// Builds a direct shipment from the article supplier to the customer's dispatch address,
        /// for positions that have no betterments.
        /// </summary>
        private static void CreateOrderDirektToCustomer(IndentPosition indentPosition, OrderList result, long supplierId, Indent indent, Quantity neededAmount)
        {
            // The key includes the indent's dispatch address id, so one supplier shipping to two
            // different customer addresses gets two separate orders.
            Order order = result.GetItemDirectToTargetId(PrimaryReferenceType.Supplier, supplierId, indent.TenderIndentAddress.DispatchAddress.AddressId);

            Supplier supplier;
            if (order == null) // Auftrag nicht gefunden
            {
                // Dispatch target, address, storage location, delivery term, dispatch type and
                // wish date are copied only when the order is created, so they come from the first
                // indent that needed this order.
                order = result.AddNew();


                supplier = Supplier.GetSupplier(supplierId);
                order.SetSupplier(supplier);

                // dispatch direct to the customer
                order.DispatchPrimaryReferenceType = PrimaryReferenceType.Customer;
                order.DispatchTargetId = indent.CustomerId;
                order.Address.DispatchAddress.SetContent(indent.TenderIndentAddress.DispatchAddress);
                order.IsDirectDispatch = true;


                order.StorageLocationId = indent.StorageLocationId;
                order.DeliveryTermId = indent.DeliveryTermId;
                order.DispatchTypeId = indent.DispatchTypeId;
                order.WishDeliveryDate = indent.WishDeliveryDate;
            }


            // A fresh position is appended for every call; direct orders never merge positions.
            OrderPosition orderPosition = order.OrderPositions.AddNew();

            orderPosition.SetPositionData(
                    indentPosition.SupplierTextArticleName,
                    indentPosition.SupplierTextArticleDescription,
                    indentPosition.ArticleNumber,
                    indentPosition.ColorId,
                    indentPosition.SupplierColorName,
                    0,
                    indentPosition.LinkArticleColorSizeId,
                    neededAmount,
                    indentPosition.SizeId,
                    indentPosition.SupplierSizeName,
                    indentPosition.BuyingPricePosition * (neededAmount / indentPosition.BuyingPriceBaseQuantity),
                    indentPosition.EarlyDeliveryDate,
                    indentPosition.LatestDeliveryDate,
                    indentPosition.SupplierName,
                    indentPosition.SupplierTextPurchaseOrderText,
                    indentPosition.BuyingPriceBaseQuantity,
                    indentPosition.ArticleId,
                    order.IsDirectDispatch,
                    indentPosition.PurchaseOrderBaseQuantity,
                    indentPosition.MinimumPurchaseOrderQuantity);

            // The reservation points at the manager's position data, not at betterment data,
            // because this order has no betterment step.
            OrderPositionReservation orderPositionReservation = OrderPositionReservation.NewObject(indentPosition.Quantity.Unit);
            orderPosition.OrderPositionReservations.Add(orderPositionReservation);
            orderPositionReservation.IndentManagerPositionDataId = indent.Manager.GetPostionData(indentPosition.IndentPositionId).IndentManagerPositionDataId;
            orderPositionReservation.IndentPositionId = indentPosition.IndentPositionId;
            orderPositionReservation.OrderedQuantityMax = neededAmount;
            orderPositionReservation.OrderedQuantity = neededAmount;
            orderPositionReservation.IndentCustomerName = indent.CustomerName;
            orderPositionReservation.IndentNumber = indent.IndentNumber;
            orderPositionReservation.IndentNumberPrefix = indent.IndentNumberPrefix;
            orderPositionReservation.IndentNumberSuffix = indent.IndentNumberSuffix;
            orderPositionReservation.IndentId = indent.PrimaryId;
            orderPositionReservation.IndentGeneralStatusId = indent.IndentGeneralStatusId;
            orderPositionReservation.JobReference = indent.JobReference;
            orderPositionReservation.DeliveryNotice = indent.DeliveryNotice;
            orderPositionReservation.ContactNotice = indent.ContactNotice;
            orderPositionReservation.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;

            // the packing lists of all positions of this order are collected together here
            PackingList packingListSupplier = PackingList.CreateForBettermentOrder(indent, indentPosition, 0);
            // The first position's packing list becomes the order's LastPackingList; later
            // positions have their packing list positions appended to it, so one list covers the
            // whole order.
            if (order.LastPackingList == null)
                order.LastPackingList = packingListSupplier;
            else
            {
                foreach (PackingListPosition packingListPosition in packingListSupplier.PackingListPositions)
                    order.LastPackingList.PackingListPositions.Add(packingListPosition);
            }
        }

        /// <summary>
        /// Builds a direct order from the article supplier to the first betterment supplier, then
        /// hangs the rest of the betterment chain under it as a sub order.
        /// </summary>
        private static void CreateOrderToSupplier(IndentPosition indentPosition, OrderList result, long supplierId, Indent indent, Quantity neededAmount)
        {
            // Both suppliers are loaded before the lookup because the key needs the betterment
            // supplier's main dispatch root address.
            Supplier supplier = Supplier.GetSupplier(supplierId);
            Supplier supplierBetterment = Supplier.GetSupplier(indentPosition.IndentBetterments[0].SupplierId);
            // Positions whose first betterment supplier has the same root dispatch address share
            // one order with this supplier.
            Order order = result.GetItemDirectToTargetId(PrimaryReferenceType.Supplier, supplierId, supplierBetterment.MainDispatchAddress.RootAddressId);

            if (order == null) // Auftrag nicht gefunden
            {
                order = result.AddNew();

                order.SetSupplier(supplier);

                // The order is marked direct, but unlike CreateOrderDirektToCustomer it copies no
                // delivery term, dispatch type or wish date from the indent.
                order.IsDirectDispatch = true;

                order.StorageLocationId = indent.StorageLocationId;

                supplierBetterment = Supplier.GetSupplier(indentPosition.IndentBetterments[0].SupplierId);
                // The dispatch address content is taken from the first betterment supplier's main
                // dispatch address, and the dispatch target is set to that supplier.
                order.Address.DispatchAddress.SetContent(supplierBetterment.GetMainAddress(AddressType.DispatchAddress));

                // dispatch direct to the supplier of the first betterment
                order.DispatchPrimaryReferenceType = PrimaryReferenceType.Supplier;
                order.DispatchTargetId = supplierBetterment.SupplierId;
            }


            OrderPosition orderPosition = order.OrderPositions.AddNew();

            orderPosition.SetPositionData(
                    indentPosition.SupplierTextArticleName,
                    indentPosition.SupplierTextArticleDescription,
                    indentPosition.ArticleNumber,
                    indentPosition.ColorId,
                    indentPosition.SupplierColorName,
                    0,
                    indentPosition.LinkArticleColorSizeId,
                    neededAmount,
                    indentPosition.SizeId,
                    indentPosition.SupplierSizeName,
                    indentPosition.BuyingPricePosition * (neededAmount / indentPosition.BuyingPriceBaseQuantity),
                    indentPosition.EarlyDeliveryDate,
                    indentPosition.LatestDeliveryDate,
                    indentPosition.SupplierName,
                    indentPosition.SupplierTextPurchaseOrderText,
                    indentPosition.BuyingPriceBaseQuantity,
                    indentPosition.ArticleId,
                    order.IsDirectDispatch,
                    indentPosition.PurchaseOrderBaseQuantity,
                    indentPosition.MinimumPurchaseOrderQuantity);

            // Like the other supplier builders, this reservation uses the manager's position data
            // id; only betterment orders use betterment data ids.
            OrderPositionReservation orderPositionReservation = OrderPositionReservation.NewObject(indentPosition.Quantity.Unit);
            orderPosition.OrderPositionReservations.Add(orderPositionReservation);

            orderPositionReservation.IndentManagerPositionDataId = indent.Manager.GetPostionData(indentPosition.IndentPositionId).IndentManagerPositionDataId;
            orderPositionReservation.IndentPositionId = indentPosition.IndentPositionId;
            orderPositionReservation.OrderedQuantityMax = neededAmount;
            orderPositionReservation.OrderedQuantity = neededAmount;
            orderPositionReservation.IndentCustomerName = indent.CustomerName;
            orderPositionReservation.IndentNumber = indent.IndentNumber;
            orderPositionReservation.IndentNumberPrefix = indent.IndentNumberPrefix;
            orderPositionReservation.IndentNumberSuffix = indent.IndentNumberSuffix;
            orderPositionReservation.IndentId = indent.PrimaryId;
            orderPositionReservation.IndentGeneralStatusId = indent.IndentGeneralStatusId;

            orderPositionReservation.JobReference = indent.JobReference;
            orderPositionReservation.DeliveryNotice = indent.DeliveryNotice;
            orderPositionReservation.ContactNotice = indent.ContactNotice;
            orderPositionReservation.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;

            // if there's a betterment, we need a sub order from the supplier to our storage!
            Order suborder = CreateBettermentOrder(indentPosition, indent, neededAmount, 0);

            // Because the caller guarantees at least one betterment, index 0 yields an order here.
            // Its source is set to the article supplier and it is added to this order's SubOrders,
            // so each position in a shared order brings its own sub order.
            if (suborder != null)
            {
                suborder.IsSubOrder = true;
                suborder.SourcePrimaryReferenceType = PrimaryReferenceType.Supplier;
                suborder.SourceTargetId = supplierId;

                order.SubOrders.Add(suborder);
            }
        }

        /// <summary>
        /// Creates an order from an indent position and its betterments.
        /// The result is an order for one supplier to a customer or to the storage,
        /// - from the second betterment to the storage
        /// - from the third betterment to the second betterment
        /// and so on ... ;-)
        /// packages into packing list are added
        /// </summary>
        /// <param name="indentPosition">indent postion that contains the order data</param>
        /// <param name="indent">indent containing the manager data</param>
        /// <param name="neededAmount">the the order amount </param>
        /// <param name="nextBettermentToOrder">targetid (index!) of betterements that are used (new)</param>
        /// <returns>the whole order object structure (next order</returns>
        private static Order CreateBettermentOrder(IndentPosition indentPosition, Indent indent, Quantity neededAmount, int nextBettermentToOrder)
        {
            // Recursion stops once the index passes the last betterment; callers treat null as "no
            // further step".
            if (indentPosition.IndentBetterments.Count <= nextBettermentToOrder)
                return null;
            // The order is created on its own and not in the OrderList, so it can only be reached
            // through the caller's SubOrders or through the return value.
            Order order = Order.NewOrder();
            order.IsBettermentOrder = true;
            order.StorageLocationId = indent.StorageLocationId;

            Supplier supplier = Supplier.GetSupplier(indentPosition.IndentBetterments[nextBettermentToOrder].SupplierId);
            order.SetSupplier(supplier);

            // The betterment's own DirectDispatch flag decides further down whether the chain goes
            // on to the next supplier or ends in storage.
            order.IsDirectDispatch = indentPosition.IndentBetterments[nextBettermentToOrder].DirectDispatch;

            OrderPosition orderPosition = order.OrderPositions.AddNew();

            // HandleLacs is passed here, unlike the other builders, and is replaced further down
            // by the value the check-and-set command returns.
            orderPosition.SetPositionData(
                    indentPosition.SupplierTextArticleName,
                    indentPosition.SupplierTextArticleDescription,
                    indentPosition.ArticleNumber,
                    indentPosition.ColorId,
                    indentPosition.SupplierColorName,
                    indentPosition.HandleLacs,
                    indentPosition.LinkArticleColorSizeId,
                    neededAmount,
                    indentPosition.SizeId,
                    indentPosition.SupplierSizeName,
                    indentPosition.BuyingPricePosition * (neededAmount / indentPosition.BuyingPriceBaseQuantity),
                    indentPosition.EarlyDeliveryDate,
                    indentPosition.LatestDeliveryDate,
                    indentPosition.SupplierName,
                    indentPosition.SupplierTextPurchaseOrderText,
                    indentPosition.BuyingPriceBaseQuantity,
                    indentPosition.ArticleId,
                    order.IsDirectDispatch,
                    indentPosition.PurchaseOrderBaseQuantity,
                    indentPosition.MinimumPurchaseOrderQuantity);

            // Supplier mit angeben
            orderPosition.WhoIsTheSupplier = indentPosition.SupplierName;


            // The reservation uses the manager's betterment data at the same index, so
            // ManagerBetterments must line up with IndentBetterments for this position.
            OrderPositionReservation orderPositionReservation = OrderPositionReservation.NewObject(indentPosition.Quantity.Unit);
            orderPosition.OrderPositionReservations.Add(orderPositionReservation);

            orderPositionReservation.IndentManagerBettermentDataId = indent.Manager.GetPostionData(indentPosition.IndentPositionId).ManagerBetterments[nextBettermentToOrder].IndentManagerBettermentDataId;
            orderPositionReservation.IndentPositionId = indentPosition.PrimaryId;
            orderPositionReservation.OrderedQuantityMax = neededAmount;
            orderPositionReservation.OrderedQuantity = neededAmount;
            orderPositionReservation.IndentCustomerName = indent.CustomerName;
            orderPositionReservation.IndentNumber = indent.IndentNumber;
            orderPositionReservation.IndentNumberPrefix = indent.IndentNumberPrefix;
            orderPositionReservation.IndentNumberSuffix = indent.IndentNumberSuffix;
            orderPositionReservation.IndentId = indent.PrimaryId;
            orderPositionReservation.IndentGeneralStatusId = indent.IndentGeneralStatusId;
            orderPositionReservation.JobReference = indent.JobReference;
            orderPositionReservation.DeliveryNotice = indent.DeliveryNotice;
            orderPositionReservation.ContactNotice = indent.ContactNotice;
            orderPositionReservation.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;


            // These four lists are filled in the same order, one entry per betterment from index 0
            // to the current one, and are sent to the check-and-set command as joined strings.
            ArrayList bettermentArticleColorSizes = new ArrayList();
            ArrayList bettermentPositionIds = new ArrayList();
            ArrayList bettermentDetailsIds = new ArrayList();
            ArrayList bettermentIds = new ArrayList();

            // The loop is cumulative: the order for betterment k lists betterments 0..k. At index
            // 2 it adds three OrderBetterments; the first two are marked existing (done by earlier
            // suppliers) and only the third is new work.
            for (int i = 0; i <= nextBettermentToOrder; i++)
            {
                IndentBetterment indentBetterment = indentPosition.IndentBetterments[i];
                
                // add the betterment position to the orderposition
                OrderBetterment orderBetterment = orderPosition.OrderBetterments.AddNew();

                orderBetterment.ArticleName = indentBetterment.SupplierTextArticleName;
                orderBetterment.ArticleDescription = indentBetterment.SupplierTextArticleDescription;
                orderBetterment.ArticleOrderText = indentBetterment.SupplierTextPurchaseOrderText;
                orderBetterment.ArticleNumber = indentBetterment.ArticleNumber;
                orderBetterment.BuyingPriceBaseQuantity = indentBetterment.BuyingPriceBaseQuantity;
                orderBetterment.OrderedAmount = neededAmount;
                // DeliveredAmount starts at zero in the same unit as neededAmount.
                orderBetterment.DeliveredAmount = neededAmount.CreateZero();
                orderBetterment.RatioToPosition = indentBetterment.RatioToPosition;
                orderBetterment.BuyingPriceTotal = indentBetterment.BuyingPricePositionTotal;

                orderBetterment.ColorId = indentBetterment.ColorId;
                orderBetterment.ColorName = indentBetterment.ColorName();
                orderBetterment.IsExisting = false;
                orderBetterment.LinkArticleColorSizeId = indentBetterment.LinkArticleColorSizeId;
                orderBetterment.MyArticleNumber = indentBetterment.MyArticleNumber;
                orderBetterment.SizeId = indentBetterment.SizeId;
                orderBetterment.SizeName = indentBetterment.SizeName();
                orderBetterment.BettermentDetailsId = indentBetterment.BettermentDetailsId;
                orderBetterment.BettermentPositionId = indentBetterment.BettermentPositionId;

                // Beistellungsgegenstand und Betrag bei Beistellung mit zeigen
                orderBetterment.SetupCostDescription = indentBetterment.SetupCostDescription;
                orderBetterment.SetupCostEK = indentBetterment.SetupCostEK;
                orderBetterment.SetupCostVK = indentBetterment.SetupCostVK;

                // Jetzt auch den Supplier bei der Beistellung angeben
                orderBetterment.WhoIsTheSupplier = indentBetterment.SupplierName;

                // check HandleLacs:/ only false if the betterment is not ordering in this case
                if (i < nextBettermentToOrder)
                    orderBetterment.IsExisting = true;

                // fill the params for indentcheckandsetcommand
                bettermentArticleColorSizes.Add(indentBetterment.LinkArticleColorSizeId);
                bettermentPositionIds.Add(indentBetterment.BettermentPositionId);
                bettermentDetailsIds.Add(indentBetterment.BettermentDetailsId);
                bettermentIds.Add(indentBetterment.IndentBettermentId);
            }
            // create the new lacs (needed for showing the overview of materials and worksteps in the order position)
            if (bettermentArticleColorSizes.Count >= 1)
            {
                // Runs IndentCheckAndSetCommand through the data portal with the position id and
                // the joined id lists; its NewHandleLacs replaces the HandleLacs given to
                // SetPositionData.
                IndentCheckAndSetCommand command = DataPortal.Execute(new IndentCheckAndSetCommand(indentPosition.IndentPositionId, PrimaryReferenceType.OrderPosition,
                    StringHelper.CreateFromArray(bettermentArticleColorSizes), StringHelper.CreateFromArray(bettermentPositionIds), StringHelper.CreateFromArray(bettermentDetailsIds), StringHelper.CreateFromArray(bettermentIds), true));
                orderPosition.HandleLacs = command.NewHandleLacs;
            }

            // Each step gets a packing list for its betterment index; for non-stock articles it is
            // flagged to be booked automatically.
            order.MyPackingList = PackingList.CreateForBettermentOrder(indent, indentPosition, nextBettermentToOrder);
            if (!indentPosition.IsStockArticle)
                order.MyPackingList.WillBeBookedAutomatical = true;
            // The packing list line for this indent position is set to neededAmount and fixed. The
            // list built just before must contain a line for this position, because its result is
            // used without a null check.
            PackingListPosition positionPackingList = order.MyPackingList.PackingListPositions.GetItemByIndentPositionId(indentPosition.PrimaryId);
            positionPackingList.SetQuantity(neededAmount);
            positionPackingList.SetQuantityFixed();

            // Three outcomes: a non-direct betterment ships to storage and ends the chain even if
            // more betterments follow; a direct one with a successor ships to the next betterment
            // supplier and recurses; a direct last one ships to the customer.
            if (!order.IsDirectDispatch)
            {
                order.SetDispatchAddressToStorageLocation(indent.StorageLocationId);
            }
            else if (indentPosition.IndentBetterments.Count > nextBettermentToOrder + 1)
            {
                // if there is another supplier we need to put it here everytime
                Supplier supplieractual = Supplier.GetSupplier(indentPosition.IndentBetterments[nextBettermentToOrder + 1].SupplierId);
                // Example: betterments A, B and C, all direct. Step 0 (A) ships to B and recurses,
                // step 1 (B) ships to C and recurses, and step 2 (C) ships to the customer, giving
                // A ⊃ B ⊃ C as nested sub orders.
                order.Address.DispatchAddress.SetContent(supplieractual.GetMainAddress(AddressType.DispatchAddress));


                order.DispatchPrimaryReferenceType = PrimaryReferenceType.Supplier;
                order.DispatchTargetId = supplieractual.SupplierId;

                Order suborder = CreateBettermentOrder(indentPosition, indent, neededAmount, nextBettermentToOrder + 1);
                if (suborder != null)
                {
                    // If the next step's order has the same TargetId as this one, the next order
                    // replaces this one. It takes over this packing list, and the betterment at
                    // the current index, which its loop had marked as existing, is set back to new
                    // work for the same supplier.
                    if (suborder.TargetId == order.TargetId) // no need for a suborder
                    {
                        suborder.MyPackingList = order.MyPackingList;
                        order = suborder;
                        order.OrderPositions[0].OrderBetterments[nextBettermentToOrder].IsExisting = false;
                    }
                    else
                    {
                        // Otherwise the next order becomes a sub order whose source is this
                        // order's reference type and target.
                        suborder.IsSubOrder = true;
                        suborder.SourcePrimaryReferenceType = order.PrimaryReferenceType;
                        suborder.SourceTargetId = order.TargetId;
                        order.SubOrders.Add(suborder);
                    }
                }
            }
            else
            {
                // the last betterment (supplier) is here! so the order goes to the customer

                order.DispatchPrimaryReferenceType = PrimaryReferenceType.Customer;
                // At the last betterment the order goes to the customer's dispatch address with
                // the indent's delivery term, dispatch type and wish date. LastPackingList is
                // built with index + 1, one past the last betterment.
                order.DispatchTargetId = indent.CustomerId;
                order.Address.DispatchAddress.SetContent(indent.TenderIndentAddress.DispatchAddress);
                order.LastPackingList = PackingList.CreateForBettermentOrder(indent, indentPosition, nextBettermentToOrder + 1);

                order.DeliveryTermId = indent.DeliveryTermId;
                order.DispatchTypeId = indent.DispatchTypeId;
                order.WishDeliveryDate = indent.WishDeliveryDate;
            }
            // The result is either this order or, in the same-target case, the next step's order
            // that replaced it.
            return order;
        }
        #endregion


        #region [stockorders]

        /// <summary>
        /// creates an object with all needed information to create an stock order of a supplier
        /// </summary>
        /// <param name="supplierId">Id of the supplier that the stock order is craeted for</param>
        /// <returns>objectBase with all information for stock order creation</returns>
        public static StockOrderCreationDialogObject CreateStockOrderDialogObject(long supplierId)
        {
            // Returns one dialog object for a single supplier, built entirely by the command.
            return CreateStockOrderCreationDialogObjectCommand.Execute(supplierId);
        }

        /// <summary>
        /// Creates an objectBase with all needed information for the stock order creation (could be filled over the stock list on stock report)
        /// </summary>
        /// <param name="articleToOrderList">list of articles and the quantities</param>
        /// <param name="mergeOrders">Should orders be merged for every supplier?</param>
        /// <returns>list of stockordercreationdialogobjects</returns>
        public static List<StockOrderCreationDialogObject> CreateStockOrderDialogObject(ArticleToOrderList articleToOrderList, bool mergeOrders)
        {
            // Can return several dialog objects for one article list; mergeOrders is passed
            // through unchanged and decides inside the command whether orders are combined for
            // each supplier.
            return CreateStockOrderCreationDialogObjectByArticleToOrderListCommand.Execute(articleToOrderList, mergeOrders);
        }

        /// <summary>
        /// creates an object with all needed information to create an stock order by an extisting orderid
        /// </summary>
        /// <param name="orderId">Id of an order to create the dialog object</param>
        /// <returns>objectBase with all information for stock order creation</returns>
        public static StockOrderCreationDialogObject CreateStockOrderDialogObjectByOrderId(long orderId)
        {
            // Seeds the dialog object from an existing order instead of from a supplier id.
            return CreateStockOrderCreationDialogObjectByOrderIdCommand.Execute(orderId);
        }

        public static StockOrderCreationDialogArticleItem CreateStockOrderDialogArticle(long articleId)
        {
            // Returns a single article item, not a whole dialog object, built by the command from
            // the article id.
            return CreateStockOrderCreationDialogArticleCommand.Execute(articleId);
        }



        /// <summary>
        /// creates a stock order by the stock order dialog
        /// </summary>
        /// <param name="stockOrderCreationDialogObject">supplier and articles formfilled</param>
        /// <returns>Stock order object</returns>
        public static Order CreateOrder(StockOrderCreationDialogObject stockOrderCreationDialogObject)
        {
            // Turns a filled dialog object into an Order through the command; the factory adds no
            // checks of its own.
            return CreateOrderFromStockOrderCreationDialogObjectCommand.Execute(stockOrderCreationDialogObject);
        }


        #endregion

    }
}
