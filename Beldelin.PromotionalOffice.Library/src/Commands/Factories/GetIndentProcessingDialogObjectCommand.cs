/*
 * Turns the positions of an indent into a processing dialog: for each position it creates order
 * items, reservation items and delivery-note items, each holding positions and per-betterment
 * copies. Items are linked through ParentIds and BelongsToOrderItemId, with parentId carrying the
 * most recent order item id from one stage to the next. The static Execute is the only entry
 * point; it runs DataPortal_Execute either through the CSLA data portal or in place.
 * DataPortal_Execute first checks that the indent is still the active one, then fills the shared
 * _result, then calls UpdateDates and
 * FillUpMinimumPurchaseOrderQuantitiesAndPurchaseOrderBaseQuantities, in that order, on the
 * finished item list.
 */
using System;
using System.Collections;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Commands;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using IndentProcessingDialogObject = Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing.IndentProcessingDialogObject;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Marked serializable so that CSLA's data portal can carry the command, together with its
    /// input and _result, between client and server.
    /// </summary>
    [Serializable]
    internal class GetIndentProcessingDialogObjectCommand : POCommandBase<GetIndentProcessingDialogObjectCommand>
    {
        #region Constructor

        /// <summary>
        /// Private, so instances come only from the static Execute below.
        /// </summary>
        private GetIndentProcessingDialogObjectCommand(IndentProcessDialogObject indentProcessDialogObject)
        {
            _indentProcessDialogObject = indentProcessDialogObject;
        }

        #endregion

        #region Datenfelder

        /// <summary>
        /// Input read by DataPortal_Execute and CheckIndentNotChanged; this command never reassigns
        /// it after construction.
        /// </summary>
        private readonly IndentProcessDialogObject _indentProcessDialogObject;
        /// <summary>
        /// Output built by DataPortal_Execute and later read by Execute. UpdateDates and the
        /// quantity fill-up both read it, so they must run after it is populated.
        /// </summary>
        private IndentProcessingDialogObject _result;

        #endregion

        #region Implementierung

        /// <summary>
        /// Builds _result position by position. For each input position it runs four stages in
        /// order. First an order item when something is to be ordered. Then a reservation item when
        /// something is to be reserved. Then a delivery-note item when the position goes to the
        /// next station. Last, one pass per betterment. Local parentId, quantityToOut and
        /// deliveryNoteItem carry values from earlier stages to later ones within the same
        /// position.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            // Runs before any building, so a stale indent throws before any
            // IndentCheckAndSetCommand is sent from the betterment stages.
            CheckIndentNotChanged();

            _result = new IndentProcessingDialogObject();

            foreach (var positionItem in _indentProcessDialogObject.Positions)
            {
                // Every iteration takes the id from the first position, so the result carries that
                // position's indent id. On an empty position list the loop body never runs and
                // IndentId is left unset.
                _result.IndentId = _indentProcessDialogObject.Positions[0].IndentId;

                // parentId holds the item id of the latest order item created for this position;
                // later delivery notes and order items add it to their ParentIds.
                long? parentId = null;
                Quantity quantityToOut = null;
                IndentProcessingDialogObjectItem deliveryNoteItem = null;
                // Base order without betterments: null for both extra arguments of
                // GetOrCreateOrderItem, so it is the same key for every position using that call.
                if (positionItem.QuantityToOrder.Amount > 0)
                {
                    var item = _result.Items.GetOrCreateOrderItem(positionItem, null, null);

                    parentId = item.IndentProcessingDialogObjectItemId;
                    var positionToAdd = IndentProcessingDialogObjectPosition.CreateNewObject(positionItem.QuantityToOrder.Unit);
                    positionToAdd.SetData(positionItem);
                    positionToAdd.QuantityForIndent = positionItem.QuantityToOrder;
                    positionToAdd.QuantityExtraForIndent = positionItem.QuantityToOrderExtra;
                    // Order quantity plus extra, kept for the booking calculation in the
                    // delivery-note stage. For example, 40 to order and 5 extra give 45.
                    quantityToOut = positionToAdd.QuantityForIndent + positionToAdd.QuantityExtraForIndent;
                    item.Positions.Add(positionToAdd);
                }
                // Reservations are flat entries on _result.ReservationItems and are not linked to
                // any order or delivery-note item.
                if (positionItem.QuantityToReserve.Amount > 0)
                {
                    var reservationItem = IndentProcessingDialogObjectReservationItem.CreateNewObject();
                    reservationItem.Quantity = positionItem.QuantityToReserve;
                    reservationItem.ExtraQuantity = positionItem.QuantityToReserveExtra;
                    reservationItem.IndentPositionId = positionItem.IndentPositionId;
                    reservationItem.StorageLocationId = positionItem.StorageLocationId;
                    reservationItem.IndentId = positionItem.IndentId;
                    reservationItem.IndentTimestamp = positionItem.IndentTimestamp;
                    _result.ReservationItems.Add(reservationItem);
                }

                // Quantity that this position passes on to the next station; it decides below
                // whether a delivery note is built at all.
                Quantity quantityToOutFinal;
                if (positionItem.Betterments.Count == 0)
                {
                    // Without betterments, everything already ordered or reserved, or about to be,
                    // moves on. For example, 10 to order, 5 ordered, 3 to reserve and 2 reserved
                    // give 20.
                    quantityToOutFinal = positionItem.QuantityToOrder + positionItem.QuantityOrdered + positionItem.QuantityToReserve + positionItem.QuantityReserved;
                }
                else
                {
                    var firstBetterment = positionItem.Betterments[0];
                    // With betterments, only the first betterment's order quantity counts,
                    // converted by its RatioToPosition after Negate().
                    quantityToOutFinal = firstBetterment.QuantityToOrder * firstBetterment.RatioToPosition.Negate();
                }
                // A zero final quantity suppresses the delivery note even when
                // DeliverToNextStation is set.
                if (positionItem.DeliverToNextStation && quantityToOutFinal.Amount != 0)
                {
                    var item = _result.Items.GetOrCreateDeliveryNoteItem(positionItem, null);
                    deliveryNoteItem = item;

                    var positionToAdd = IndentProcessingDialogObjectPosition.CreateNewObject(quantityToOutFinal.Unit);
                    positionToAdd.SetData(positionItem);
                    positionToAdd.QuantityForIndent = quantityToOutFinal;
                    // The extra amount is taken from the position's order extra, not from the
                    // betterments.
                    positionToAdd.QuantityExtraForIndent = positionItem.QuantityToOrderExtra;
                    item.Positions.Add(positionToAdd);

                    if (parentId != null
                        && !item.ParentIds.Contains(parentId.Value))
                        item.ParentIds.Add(parentId.Value);

                    if (positionItem.Betterments.Count != 0)
                    {
                        var lastBetterment = positionItem.Betterments[0];
                        positionToAdd.QuantityForIndent = (lastBetterment.QuantityToOrder
                                                           + lastBetterment.QuantityToOrderExtra) * lastBetterment.RatioToPosition.Negate();
                        // Worked example: QuantityForIndent 100, QuantityReserved 20 and
                        // quantityToOut 30 give 50 to book from earlier orders.
                        var tempQuantity = positionToAdd.QuantityForIndent - positionItem.QuantityReserved;

                        if (quantityToOut != null)
                            tempQuantity -= quantityToOut;

                        // The item can be shared by several positions, so the amount accumulates
                        // instead of being overwritten; null marks the first contribution.
                        if (item.QuantityToBookFromEarlierCreatedOrders == null)
                            item.QuantityToBookFromEarlierCreatedOrders = tempQuantity;
                        else
                            item.QuantityToBookFromEarlierCreatedOrders += tempQuantity;

                        // Booking is only switched on here and never switched off, so one non-zero
                        // contribution keeps it on for the shared item.
                        if (item.QuantityToBookFromEarlierCreatedOrders.Amount != 0)
                            item.BookStockReceiptsFromEarlierCreatedOrders = true;
                    }
                    // Storage areas are proposed only for items that book receipts from earlier
                    // orders and only when the current user's company has the storage right.
                    if (item.BookStockReceiptsFromEarlierCreatedOrders && PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.Storage))
                    {
                        var locations = StorageAreaList.GetListWithArticle(item.StorageLocationId, positionToAdd.LinkArticleColorSizeId, positionToAdd.HandleLacs);
                        // With a single location (or none) no area list is offered. With more than
                        // one, the quantity is spread greedily in list order.
                        if (locations.Count > 1)
                        {
                            // Remaining amount still to place. It shrinks with each area, and
                            // areas reached after it hits zero keep an assigned quantity of zero.
                            var quantityIntermediate = positionToAdd.QuantityForIndent;
                            foreach (var storageArea in locations)
                            {
                                var storageAreaItem = new IndentProcessingDialogObjectStorageAreaItem();
                                storageAreaItem.StorageAreaId = storageArea.StorageAreaId;
                                storageAreaItem.Name = storageArea.Name;
                                storageAreaItem.QuantityTotal = storageArea.QuantityTotal;
                                storageAreaItem.QuantityFreeToUse = storageArea.AmountFreeToUse;
                                storageAreaItem.AssignedQuantity = quantityIntermediate.CreateZero();

                                if (quantityIntermediate.Amount > 0)
                                {
                                    // The whole remainder goes to an area if it fits either its
                                    // free quantity or its total quantity; otherwise the area's
                                    // total is taken. Example: remainder 100, area A free 60 and
                                    // total 80 gets 80, leaving 20. Area B free 50 then gets 20,
                                    // leaving 0, and area C gets zero.
                                    if (quantityIntermediate <= storageAreaItem.QuantityFreeToUse || quantityIntermediate <= storageAreaItem.QuantityTotal)
                                        storageAreaItem.AssignedQuantity = quantityIntermediate;
                                    else
                                        storageAreaItem.AssignedQuantity = storageAreaItem.QuantityTotal;
                                    quantityIntermediate -= storageAreaItem.AssignedQuantity;
                                }

                                // Every area is listed, including those assigned zero, so the
                                // dialog can show all of them.
                                positionToAdd.PossibleStorageAreas.Add(storageAreaItem);
                            }
                        }
                    }
                }
                for (var bettermentCount = 0; bettermentCount < positionItem.Betterments.Count; bettermentCount++)
                {
                    var betterment = positionItem.Betterments[bettermentCount];
                    var deliveryNotePositionId = bettermentCount;
                    // Will become the index of the last betterment in the dispatch chain that
                    // starts at bettermentCount.
                    var lastDeliverPositionId = bettermentCount;

                    {
                        // Walks forward from bettermentCount. It extends the chain while each
                        // previous betterment is a direct dispatch or comes from a production
                        // supplier, and posts to the same target type and id. Example with four
                        // betterments and bettermentCount 0: if betterment 0 qualifies and shares
                        // betterment 1's target, the id becomes 1. If betterment 1 then fails, the
                        // walk stops at index 2, leaving 1.
                        for (var bettermentIndex = 0; bettermentIndex < positionItem.Betterments.Count; bettermentIndex++)
                        {
                            var deliveryHelperBetterment = positionItem.Betterments[bettermentIndex];
                            if (bettermentIndex > bettermentCount)
                            {
                                var lastBetterment = positionItem.Betterments[bettermentIndex - 1];
                                if ((!lastBetterment.IsDirectDispatch && !lastBetterment.SupplierIsProductionSupplier)
                                    || lastBetterment.PostTargetType != deliveryHelperBetterment.PostTargetType
                                    || lastBetterment.PostTargetId != deliveryHelperBetterment.PostTargetId)
                                    break;

                                lastDeliverPositionId++;
                            }
                        }
                    }
                    // Reserved stock of a betterment becomes a delivery note only if no delivery
                    // note was created for this position yet. That covers both the plain delivery
                    // note above and one from an earlier betterment pass.
                    if (betterment.DeliverToNextStation && betterment.QuantityReserved.Amount > 0 && deliveryNoteItem == null)
                    {
                        // The delivery note is keyed by the end of the dispatch chain, so
                        // betterments in one chain share one item.
                        var item = _result.Items.GetOrCreateDeliveryNoteItem(positionItem, lastDeliverPositionId);
                        deliveryNoteItem = item;

                        // null marks the first contribution to this shared item; later ones add to
                        // it.
                        if (deliveryNoteItem.QuantityToBookFromEarlierCreatedOrders == null)
                            deliveryNoteItem.QuantityToBookFromEarlierCreatedOrders = betterment.QuantityReserved;
                        else
                            deliveryNoteItem.QuantityToBookFromEarlierCreatedOrders += betterment.QuantityReserved;

                        var positionToAdd = IndentProcessingDialogObjectPosition.CreateNewObject(betterment.QuantityReserved.Unit);
                        positionToAdd.SetData(positionItem);
                        positionToAdd.QuantityForIndent = betterment.QuantityReserved;
                        // Reserved stock carries no extra quantity, so the extra is set to zero in
                        // the same unit.
                        positionToAdd.QuantityExtraForIndent = positionToAdd.QuantityForIndent.CreateZero();
                        positionToAdd.BuyingPriceBaseQuantity = betterment.BuyingPriceBaseQuantity;

                        // Copies every betterment up to and including the current one, in order.
                        // Only the current one gets a quantity, the reserved amount; earlier ones
                        // keep the default.
                        for (var bettermentCount2 = 0; bettermentCount2 <= bettermentCount; bettermentCount2++)
                        {
                            var bettermentHelper = positionItem.Betterments[bettermentCount2];

                            var bettermentItem = new IndentProcessingDialogObjectBetterment();
                            if (bettermentCount == bettermentCount2)
                                bettermentItem.Quantity = betterment.QuantityReserved;

                            bettermentItem.LinkArticleColorSizeId = bettermentHelper.LinkArticleColorSizeId;
                            bettermentItem.IndentBettermentId = bettermentHelper.IndentBettermentId;
                            bettermentItem.ArticleName = bettermentHelper.ArticleName;
                            bettermentItem.ArticleOrderNumber = bettermentHelper.OrderNumber;
                            bettermentItem.MyArticleNumber = bettermentHelper.MyArticleNumber;
                            bettermentItem.BettermentDetailsId = bettermentHelper.BettermentDetailsId;
                            bettermentItem.BettermentPositionId = bettermentHelper.BettermentPositionId;
                            bettermentItem.SetupCostDescription = bettermentHelper.SetupCostDescription;
                            bettermentItem.SetupCostEK = bettermentHelper.SetupCostEK;
                            bettermentItem.SetupCostVK = bettermentHelper.SetupCostVK;
                            bettermentItem.BuyingPriceTotal = bettermentHelper.BuyingPriceTotal;
                            bettermentItem.SupplierName = bettermentHelper.SupplierName;
                            bettermentItem.SupplierArticleName = bettermentHelper.SupplierArticleName;
                            bettermentItem.SupplierArticleDescription = bettermentHelper.SupplierArticleDescription;
                            bettermentItem.ColorId = bettermentHelper.ColorId;
                            bettermentItem.SupplierColorName = bettermentHelper.SupplierColorName;
                            bettermentItem.SizeId = bettermentHelper.SizeId;
                            bettermentItem.SupplierSizeName = bettermentHelper.SupplierSizeName;
                            bettermentItem.SupplierText = bettermentHelper.SupplierText;
                            bettermentItem.IndentManagerBettermentDataId = bettermentHelper.IndentManagerBettermentDataId;
                            bettermentItem.BuyingPriceBaseQuantity = bettermentHelper.BuyingPriceBaseQuantity;
                            bettermentItem.RatioToPosition = bettermentHelper.RatioToPosition;

                            positionToAdd.Betterments.Add(bettermentItem);
                        }
                        // Four parallel lists, one entry per copied betterment in the same order.
                        // They are joined into strings by StringHelper.CreateFromArray for the
                        // check command.
                        var articleIDs = new ArrayList();
                        var bettermentIDs = new ArrayList();
                        var detailIDs = new ArrayList();
                        var indentBettermentIDs = new ArrayList();

                        foreach (IndentProcessingDialogObjectBetterment b in positionToAdd.Betterments)
                        {
                            articleIDs.Add(b.LinkArticleColorSizeId);
                            bettermentIDs.Add(b.BettermentPositionId);
                            detailIDs.Add(b.BettermentDetailsId);
                            indentBettermentIDs.Add(b.IndentBettermentId);
                        }

                        // Runs the check command through the data portal for this indent position
                        // and betterment set; only its NewHandleLacs result is used.
                        var indentCheckAndSetCommand =
                            DataPortal.Execute<IndentCheckAndSetCommand>(
                                new IndentCheckAndSetCommand(positionItem.IndentPositionId,
                                    PrimaryReferenceType.IndentPosition,
                                    StringHelper.CreateFromArray(articleIDs),
                                    StringHelper.CreateFromArray(bettermentIDs),
                                    StringHelper.CreateFromArray(detailIDs),
                                    StringHelper.CreateFromArray(indentBettermentIDs), true));
                        positionToAdd.HandleLacs = indentCheckAndSetCommand.NewHandleLacs;

                        deliveryNoteItem.Positions.Add(positionToAdd);
                    }
                    // An order item for this betterment stage. It is keyed by the position, the
                    // end of the dispatch chain and the current index, so different stages get
                    // separate items.
                    if (betterment.QuantityToOrder.Amount > 0)
                    {
                        var item = _result.Items.GetOrCreateOrderItem(positionItem, lastDeliverPositionId, bettermentCount);

                        // Chains this stage after the previous order item (the base order or an
                        // earlier betterment stage), once per parent.
                        if (parentId != null
                            && !item.ParentIds.Contains(parentId.Value))
                            item.ParentIds.Add(parentId.Value);

                        // Ties the most recent delivery note of this position to the order that
                        // receives its goods.
                        if (deliveryNoteItem != null)
                            deliveryNoteItem.BelongsToOrderItemId = item.IndentProcessingDialogObjectItemId;

                        // From here on, later stages of this position treat this order item as
                        // their parent.
                        parentId = item.IndentProcessingDialogObjectItemId;
                        var positionToAdd = IndentProcessingDialogObjectPosition.CreateNewObject(positionItem.QuantityToOrder.Unit);
                        positionToAdd.SetData(positionItem);

                        // Copies all betterments with an Exists flag. Earlier ones are true, since
                        // those steps are already done; the current one is false. A later one is
                        // also false, but only while the previous betterment is a direct dispatch
                        // to the same target; the first that fails ends the copy. Betterments
                        // after that point are left out of this position.
                        for (var bettermentCount2 = 0; bettermentCount2 < positionItem.Betterments.Count; bettermentCount2++)
                        {
                            var bettermentHelper = positionItem.Betterments[bettermentCount2];

                            var bettermentItem = new IndentProcessingDialogObjectBetterment();
                            if (bettermentCount2 < bettermentCount)
                                bettermentItem.Exists = true;
                            if (bettermentCount2 == bettermentCount)
                                bettermentItem.Exists = false;
                            if (bettermentCount2 > bettermentCount)
                            {
                                var lastDeliveryNoteBetterment = positionItem.Betterments[bettermentCount2 - 1];

                                if (!lastDeliveryNoteBetterment.IsDirectDispatch
                                    || lastDeliveryNoteBetterment.PostTargetType != bettermentHelper.PostTargetType
                                    || lastDeliveryNoteBetterment.PostTargetId != bettermentHelper.PostTargetId)
                                    break;

                                bettermentItem.Exists = false;
                                bettermentCount++;
                            }

                            // Each copied betterment's quantity includes its extra, so the item
                            // orders both.
                            bettermentItem.Quantity = bettermentHelper.QuantityToOrder + bettermentHelper.QuantityToOrderExtra;
                            bettermentItem.LinkArticleColorSizeId = bettermentHelper.LinkArticleColorSizeId;
                            bettermentItem.IndentBettermentId = bettermentHelper.IndentBettermentId;
                            bettermentItem.ArticleName = bettermentHelper.ArticleName;
                            bettermentItem.ArticleOrderNumber = bettermentHelper.OrderNumber;
                            bettermentItem.MyArticleNumber = bettermentHelper.MyArticleNumber;
                            bettermentItem.BettermentDetailsId = bettermentHelper.BettermentDetailsId;
                            bettermentItem.BettermentPositionId = bettermentHelper.BettermentPositionId;
                            bettermentItem.SetupCostDescription = bettermentHelper.SetupCostDescription;
                            bettermentItem.SetupCostEK = bettermentHelper.SetupCostEK;
                            bettermentItem.SetupCostVK = bettermentHelper.SetupCostVK;
                            // Scales the buying price total by quantity including extras. Example:
                            // total 100, order 50, quantity 60 give 100 / (50/60) = 120. A zero
                            // quantity skips this and leaves the default, avoiding a division by
                            // zero.
                            if (bettermentItem.Quantity.Amount != 0)
                                bettermentItem.BuyingPriceTotal = bettermentHelper.BuyingPriceTotal / (bettermentHelper.QuantityToOrder / bettermentItem.Quantity);
                            bettermentItem.SupplierName = bettermentHelper.SupplierName;
                            bettermentItem.SupplierArticleName = bettermentHelper.SupplierArticleName;
                            bettermentItem.SupplierArticleDescription = bettermentHelper.SupplierArticleDescription;
                            bettermentItem.ColorId = bettermentHelper.ColorId;
                            bettermentItem.SupplierColorName = bettermentHelper.SupplierColorName;
                            bettermentItem.SizeId = bettermentHelper.SizeId;
                            bettermentItem.SupplierSizeName = bettermentHelper.SupplierSizeName;
                            bettermentItem.SupplierText = bettermentHelper.SupplierText;
                            bettermentItem.LatestDeliveryDate = bettermentHelper.LatestDeliveryDate;
                            bettermentItem.IndentManagerBettermentDataId = bettermentHelper.IndentManagerBettermentDataId;
                            bettermentItem.BuyingPriceBaseQuantity = bettermentHelper.BuyingPriceBaseQuantity;
                            bettermentItem.RatioToPosition = bettermentHelper.RatioToPosition;

                            positionToAdd.Betterments.Add(bettermentItem);
                        }
                        var articleIDs = new ArrayList();
                        var bettermentIDs = new ArrayList();
                        var detailIDs = new ArrayList();
                        var indentBettermentIDs = new ArrayList();

                        foreach (IndentProcessingDialogObjectBetterment b in positionToAdd.Betterments)
                        {
                            articleIDs.Add(b.LinkArticleColorSizeId);
                            bettermentIDs.Add(b.BettermentPositionId);
                            detailIDs.Add(b.BettermentDetailsId);
                            indentBettermentIDs.Add(b.IndentBettermentId);
                        }

                        var indentCheckAndSetCommand =
                            DataPortal.Execute<IndentCheckAndSetCommand>(
                                new IndentCheckAndSetCommand(positionToAdd.IndentPositionId,
                                    PrimaryReferenceType.IndentPosition,
                                    StringHelper.CreateFromArray(articleIDs),
                                    StringHelper.CreateFromArray(bettermentIDs),
                                    StringHelper.CreateFromArray(detailIDs),
                                    StringHelper.CreateFromArray(indentBettermentIDs), true));
                        positionToAdd.HandleLacs = indentCheckAndSetCommand.NewHandleLacs;

                        item.Positions.Add(positionToAdd);

                        // Checked against the index after merging, so it is the last betterment of
                        // the merged chain whose delivery flag counts.
                        if (positionItem.Betterments[bettermentCount].DeliverToNextStation)
                        {
                            var deliveryItem = _result.Items.GetOrCreateDeliveryNoteItem(positionItem, bettermentCount);
                            deliveryNoteItem = deliveryItem;

                            var deliveryPositionToAdd = IndentProcessingDialogObjectPosition.CreateNewObject(positionItem.QuantityToOrder.Unit);
                            deliveryPositionToAdd.SetData(positionItem);
                            // Uses the position's order quantity rather than the betterment's, and
                            // no extra.
                            deliveryPositionToAdd.QuantityForIndent = positionItem.QuantityToOrder;
                            deliveryPositionToAdd.QuantityExtraForIndent = deliveryPositionToAdd.QuantityForIndent.CreateZero();
                            // Copies betterments up to the current one, each with its own order
                            // quantity.
                            for (var bettermentCount2 = 0; bettermentCount2 <= bettermentCount; bettermentCount2++)
                            {
                                var bettermentHelper = positionItem.Betterments[bettermentCount2];

                                var bettermentItem = new IndentProcessingDialogObjectBetterment();
                                bettermentItem.Quantity = bettermentHelper.QuantityToOrder;
                                bettermentItem.LinkArticleColorSizeId = bettermentHelper.LinkArticleColorSizeId;
                                bettermentItem.IndentBettermentId = bettermentHelper.IndentBettermentId;
                                bettermentItem.ArticleName = bettermentHelper.ArticleName;
                                bettermentItem.ArticleOrderNumber = bettermentHelper.OrderNumber;
                                bettermentItem.MyArticleNumber = bettermentHelper.MyArticleNumber;
                                bettermentItem.BettermentDetailsId = bettermentHelper.BettermentDetailsId;
                                bettermentItem.BettermentPositionId = bettermentHelper.BettermentPositionId;
                                bettermentItem.SetupCostDescription = bettermentHelper.SetupCostDescription;
                                bettermentItem.SetupCostEK = bettermentHelper.SetupCostEK;
                                bettermentItem.SetupCostVK = bettermentHelper.SetupCostVK;
                                bettermentItem.BuyingPriceTotal = bettermentHelper.BuyingPriceTotal;
                                bettermentItem.SupplierName = bettermentHelper.SupplierName;
                                bettermentItem.SupplierArticleName = bettermentHelper.SupplierArticleName;
                                bettermentItem.SupplierArticleDescription = bettermentHelper.SupplierArticleDescription;
                                bettermentItem.ColorId = bettermentHelper.ColorId;
                                bettermentItem.SupplierColorName = bettermentHelper.SupplierColorName;
                                bettermentItem.SizeId = bettermentHelper.SizeId;
                                bettermentItem.SupplierSizeName = bettermentHelper.SupplierSizeName;
                                bettermentItem.SupplierText = bettermentHelper.SupplierText;
                                bettermentItem.IndentManagerBettermentDataId = bettermentHelper.IndentManagerBettermentDataId;
                                bettermentItem.BuyingPriceBaseQuantity = bettermentHelper.BuyingPriceBaseQuantity;
                                bettermentItem.RatioToPosition = bettermentHelper.RatioToPosition;

                                deliveryPositionToAdd.Betterments.Add(bettermentItem);
                            }

                            deliveryItem.Positions.Add(deliveryPositionToAdd);

                            if (!deliveryItem.ParentIds.Contains(parentId.Value))
                                deliveryItem.ParentIds.Add(parentId.Value);
                        }

                        // Handles the betterment just before the one this pass started on. If it
                        // goes to the next station with nothing left to reserve or order but
                        // something already ordered, goods from that earlier order arrive through
                        // a delivery note. That note is created here and tied to the current
                        // order.
                        if (bettermentCount > 0 && deliveryNotePositionId > 0)
                        {
                            var theLastBettermentBeforeAPossibleDeliveryNote = positionItem.Betterments[deliveryNotePositionId - 1];
                            if (theLastBettermentBeforeAPossibleDeliveryNote != null
                                && theLastBettermentBeforeAPossibleDeliveryNote.DeliverToNextStation
                                && theLastBettermentBeforeAPossibleDeliveryNote.QuantityReserved.Amount == 0
                                && theLastBettermentBeforeAPossibleDeliveryNote.QuantityToOrder.Amount == 0
                                && theLastBettermentBeforeAPossibleDeliveryNote.QuantityOrdered.Amount != 0)
                            {
                                var lastDeliveryNoteItem = _result.Items.GetOrCreateDeliveryNoteItem(positionItem, deliveryNotePositionId - 1);
                                lastDeliveryNoteItem.BelongsToOrderItemId = parentId;
                                var lastDeliveryPositionToAdd = IndentProcessingDialogObjectPosition.CreateNewObject(betterment.QuantityToOrder.Unit);
                                lastDeliveryPositionToAdd.SetData(positionItem);
                                // Uses the current betterment's order quantity, since that is what
                                // the earlier stage must deliver for this order.
                                lastDeliveryPositionToAdd.QuantityForIndent = betterment.QuantityToOrder;
                                lastDeliveryPositionToAdd.QuantityExtraForIndent = lastDeliveryPositionToAdd.QuantityForIndent.CreateZero();
                                // Copies betterments before the pass's starting index, each given
                                // the current betterment's order quantity.
                                for (var bettermentCount2 = 0; bettermentCount2 < deliveryNotePositionId; bettermentCount2++)
                                {
                                    var bettermentHelper = positionItem.Betterments[bettermentCount2];

                                    var bettermentItem = new IndentProcessingDialogObjectBetterment();
                                    bettermentItem.Quantity = betterment.QuantityToOrder;
                                    bettermentItem.LinkArticleColorSizeId = bettermentHelper.LinkArticleColorSizeId;
                                    bettermentItem.IndentBettermentId = bettermentHelper.IndentBettermentId;
                                    bettermentItem.ArticleName = bettermentHelper.ArticleName;
                                    bettermentItem.ArticleOrderNumber = bettermentHelper.OrderNumber;
                                    bettermentItem.MyArticleNumber = bettermentHelper.MyArticleNumber;
                                    bettermentItem.BettermentDetailsId = bettermentHelper.BettermentDetailsId;
                                    bettermentItem.BettermentPositionId = bettermentHelper.BettermentPositionId;
                                    bettermentItem.SetupCostDescription = bettermentHelper.SetupCostDescription;
                                    bettermentItem.SetupCostEK = bettermentHelper.SetupCostEK;
                                    bettermentItem.SetupCostVK = bettermentHelper.SetupCostVK;
                                    bettermentItem.BuyingPriceTotal = bettermentHelper.BuyingPriceTotal;
                                    bettermentItem.SupplierName = bettermentHelper.SupplierName;
                                    bettermentItem.SupplierArticleName = bettermentHelper.SupplierArticleName;
                                    bettermentItem.SupplierArticleDescription = bettermentHelper.SupplierArticleDescription;
                                    bettermentItem.ColorId = bettermentHelper.ColorId;
                                    bettermentItem.SupplierColorName = bettermentHelper.SupplierColorName;
                                    bettermentItem.SizeId = bettermentHelper.SizeId;
                                    bettermentItem.SupplierSizeName = bettermentHelper.SupplierSizeName;
                                    bettermentItem.SupplierText = bettermentHelper.SupplierText;
                                    bettermentItem.IndentManagerBettermentDataId = bettermentHelper.IndentManagerBettermentDataId;
                                    bettermentItem.BuyingPriceBaseQuantity = bettermentHelper.BuyingPriceBaseQuantity;
                                    bettermentItem.RatioToPosition = bettermentHelper.RatioToPosition;

                                    lastDeliveryPositionToAdd.Betterments.Add(bettermentItem);
                                }
                                articleIDs = new ArrayList();
                                bettermentIDs = new ArrayList();
                                detailIDs = new ArrayList();
                                indentBettermentIDs = new ArrayList();

                                foreach (IndentProcessingDialogObjectBetterment b in lastDeliveryPositionToAdd.Betterments)
                                {
                                    articleIDs.Add(b.LinkArticleColorSizeId);
                                    bettermentIDs.Add(b.BettermentPositionId);
                                    detailIDs.Add(b.BettermentDetailsId);
                                    indentBettermentIDs.Add(b.IndentBettermentId);
                                }

                                indentCheckAndSetCommand =
                                    DataPortal.Execute<IndentCheckAndSetCommand>(
                                        new IndentCheckAndSetCommand(positionToAdd.IndentPositionId,
                                            PrimaryReferenceType.IndentPosition,
                                            StringHelper.CreateFromArray(articleIDs),
                                            StringHelper.CreateFromArray(bettermentIDs),
                                            StringHelper.CreateFromArray(detailIDs),
                                            StringHelper.CreateFromArray(indentBettermentIDs), true));
                                lastDeliveryPositionToAdd.HandleLacs = indentCheckAndSetCommand.NewHandleLacs;

                                lastDeliveryNoteItem.Positions.Add(lastDeliveryPositionToAdd);
                                // Always books receipts from earlier orders. The booked amount
                                // grows by the delivered quantity converted with the current
                                // betterment's ratio via Negate(), joined to the existing value by
                                // Quantity.SaveSum, which may start from null.
                                lastDeliveryNoteItem.BookStockReceiptsFromEarlierCreatedOrders = true;
                                lastDeliveryNoteItem.QuantityToBookFromEarlierCreatedOrders =
                                    Quantity.SaveSum(lastDeliveryNoteItem.QuantityToBookFromEarlierCreatedOrders,
                                        lastDeliveryPositionToAdd.QuantityForIndent * betterment.RatioToPosition.Negate());
                            }
                        }
                    }
                }
            }

            // Both steps work on the finished _result.Items list, so they run only after every
            // position has been processed.
            UpdateDates();
            FillUpMinimumPurchaseOrderQuantitiesAndPurchaseOrderBaseQuantities();
        }

        /// <summary>
        /// Sets delivery dates. For order items, each position with betterments takes its last
        /// betterment's latest delivery date, clamped to today and pushed to all its betterments.
        /// The item's wish date is the earliest position date, also clamped to today. Delivery-note
        /// items copy the wish date of their parent order items.
        /// </summary>
        private void UpdateDates()
        {
            foreach (var processingItem in _result.Items)
            {
                if (processingItem.ProcessingType == IndentProcessingType.Order)
                {
                    foreach (IndentProcessingDialogObjectPosition position in processingItem.Positions)
                    {
                        if (position.Betterments.Count != 0)
                        {
                            position.LatestDeliveryDate = position.Betterments[position.Betterments.Count - 1].LatestDeliveryDate;
                            if (position.LatestDeliveryDate < DateTime.Today)
                                position.LatestDeliveryDate = DateTime.Today;
                            foreach (IndentProcessingDialogObjectBetterment betterment in position.Betterments)
                            {
                                betterment.LatestDeliveryDate = position.LatestDeliveryDate;
                            }
                        }
                    }

                    // Starts at the maximum so any position date lowers it. An order item with no
                    // positions keeps DateTime.MaxValue, since that is never below today.
                    var wishDeliveryDate = DateTime.MaxValue;
                    foreach (IndentProcessingDialogObjectPosition position in processingItem.Positions)
                    {
                        // Positions without betterments keep whatever LatestDeliveryDate they
                        // already had and still take part in the minimum.
                        if (position.LatestDeliveryDate < wishDeliveryDate)
                            wishDeliveryDate = position.LatestDeliveryDate;
                    }
                    if (wishDeliveryDate < DateTime.Today)
                        wishDeliveryDate = DateTime.Today;
                    processingItem.WishDeliveryDate = wishDeliveryDate;
                }
                else if (processingItem.ProcessingType == IndentProcessingType.DeliveryNote)
                {
                    // With several parents each assignment overwrites the previous, so the last id
                    // in ParentIds decides. With no parents the date is left unchanged.
                    foreach (long orderItemId in processingItem.ParentIds)
                    {
                        var orderItem = _result.Items.GetItem(orderItemId);

                        processingItem.WishDeliveryDate = orderItem.WishDeliveryDate;
                    }
                }
            }
        }

        /// <summary>
        /// For each order item, raises each article's quantity to the minimum purchase order
        /// quantity. It then rounds up to a multiple of the purchase order base quantity, and any
        /// increase goes into the matching position's QuantityForStock. Example: quantity 30,
        /// minimum 50 and base 12: the shortfall is 20, making 50. Then 50 % 12 is 2, which adds 10
        /// more, so 30 is added to stock.
        /// </summary>
        private void FillUpMinimumPurchaseOrderQuantitiesAndPurchaseOrderBaseQuantities()
        {
            foreach (var processingItem in _result.Items)
            {
                if (processingItem.ProcessingType == IndentProcessingType.Order)
                {
                    var quantityCheckHelpers = IndentProcessingDialogObjectItem.GetQuantityCheckHelperDictionary(processingItem);
                    foreach (var helper in quantityCheckHelpers.Values)
                    {
                        // Stays null when the minimum is already met, so SaveSum below may get a
                        // null first operand.
                        Quantity changedQuantity = null;
                        if (helper.Quantity < helper.MinimumPurchaseOrderQuantity)
                        {
                            changedQuantity = helper.MinimumPurchaseOrderQuantity - helper.Quantity;
                            // Raising helper.Quantity first makes the remainder below work on the
                            // raised amount.
                            helper.Quantity += changedQuantity;
                        }

                        var rest = helper.Quantity % helper.PurchaseOrderBaseQuantity;
                        if (rest.Amount != 0)
                        {
                            // Fills the remainder up to the next full base quantity, e.g. base 12
                            // and remainder 2 need 10.
                            var quantityToAdd = Quantity.SaveSub(helper.PurchaseOrderBaseQuantity, rest);
                            changedQuantity = Quantity.SaveSum(changedQuantity, quantityToAdd);
                        }

                        // Only articles that actually changed touch their position.
                        if (changedQuantity != null
                            && changedQuantity.Amount != 0)
                        {
                            // Looks up the order position for the helper's article so the added
                            // amount lands on it.
                            var position = processingItem.Positions.GetByArticleId(helper.ArticleId);
                            position.QuantityForStock = Quantity.SaveSum(position.QuantityForStock, changedQuantity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws if the indent behind the input is no longer the active one, using the id and
        /// timestamp of the first position. It returns without checking when the input is null or
        /// either value is missing.
        /// </summary>
        private void CheckIndentNotChanged()
        {
            long? indentId = null;
            byte[] indentTimestamp = null;
            if (_indentProcessDialogObject != null)
            {
                indentId = _indentProcessDialogObject.Positions[0].IndentId;
                indentTimestamp = _indentProcessDialogObject.Positions[0].IndentTimestamp;
            }

            if (indentId == null || indentTimestamp == null)
                return;

            // Asks the Indent model which indent id is active for this id and timestamp; a
            // different id means the indent has been replaced.
            long latestIndentID = Indent.GetActiveIndentId(indentId.Value, indentTimestamp);

            if (indentId != latestIndentID)
                throw new InvalidOperationException("IndentChangedPleaseRestartOrderProcess");
        }

        /// <summary>
        /// Returns the built dialog object for the given input.
        /// </summary>
        public static IndentProcessingDialogObject Execute(IndentProcessDialogObject indentProcessDialogObject)
        {
            var command = new GetIndentProcessingDialogObjectCommand(indentProcessDialogObject);

            // On the client the command goes through the CSLA data portal, which returns the
            // executed command; its _result is read below. Elsewhere DataPortal_Execute is called
            // directly on this instance.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    // Rethrows the business exception wrapped by the data portal, so callers get,
                    // for example, the InvalidOperationException from CheckIndentNotChanged
                    // instead of a DataPortalException.
                    throw ex.BusinessException;
                }
            }
            else
                command.DataPortal_Execute();

            // The dialog object built by DataPortal_Execute.
            return command._result;
        }

        #endregion
    }
}
