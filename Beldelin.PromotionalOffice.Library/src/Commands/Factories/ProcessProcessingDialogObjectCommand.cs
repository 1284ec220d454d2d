/*
 * Turns an indent-processing dialog into saved documents, or builds an unsaved preview of one
 * dialog item, in a single data-portal command. On the saving path, DataPortal_Execute first
 * checks that the indent has not changed. DoWork then adds reservation quantities, creates and
 * saves orders, and creates packing lists with Lieferschein records for delivery-note items,
 * parentless ones first. It ends by recalculating the indent state. Orders must be saved before
 * delivery notes, because CreateAndSaveOrder writes the new order id into the item's
 * ProcessResultId, and CreateAndSaveDeliveryNote and CreatePackingList read that id back. Execute
 * and GetPreviewItem each set one of the two dialog fields and read back _result or
 * _itemForPreview from the command copy the data portal returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Serializable so the CSLA data portal can carry the command and its fields between client and
    /// server; the copy that comes back holds _result or _itemForPreview for the static entry
    /// points.
    /// </summary>
    [Serializable]
    internal class ProcessProcessingDialogObjectCommand : POCommandBase<ProcessProcessingDialogObjectCommand>
    {
        /// <summary>
        /// Set only by the preview constructor; when it is the non-null field, DataPortal_Execute
        /// builds an unsaved Order or Lieferschein instead of saving anything.
        /// </summary>
        private readonly IndentProcessingDialogObjectItem _indentProcessingDialogObjectItem;
        /// <summary>
        /// Set only by the processing constructor; when it is non-null, DataPortal_Execute runs
        /// DoWork and saves reservations, orders, packing lists and Lieferschein records.
        /// </summary>
        private readonly IndentProcessingDialogObject _indentProcessingDialogObject;
        /// <summary>
        /// Created fresh by DoWork and filled with the ids of saved orders and delivery notes; it
        /// stays null on the preview path and is what Execute returns.
        /// </summary>
        private IndentProcessingResult _result;
        /// <summary>
        /// Private, so the command is only built by Execute, which sets this field and leaves the
        /// item field null.
        /// </summary>
        private ProcessProcessingDialogObjectCommand(IndentProcessingDialogObject indentProcessingDialogObject)
        {
            this._indentProcessingDialogObject = indentProcessingDialogObject;
        }


        /// <summary>
        /// Private, so the command is only built by GetPreviewItem, which sets this field and
        /// leaves the processing object null.
        /// </summary>
        private ProcessProcessingDialogObjectCommand(IndentProcessingDialogObjectItem indentProcessingDialogObjectItem)
        {
            this._indentProcessingDialogObjectItem = indentProcessingDialogObjectItem;
        }


        /// <summary>
        /// When the command runs through the data portal, every save made in this call shares one
        /// TransactionScope, so an exception at any later step, such as a missing packing-list
        /// position, rolls back the reservations and orders already saved in the same run.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            // The using block keeps the connection manager alive for every data access below and
            // disposes it even when a step throws.
            using (var connectionManager = Database.GetConnectionManager())
            {
                // Runs before both branches, so a stale dialog aborts before anything is saved or
                // previewed.
                CheckIndentNotChanged();
                // Each constructor sets only one field, so at most one branch runs; if the
                // argument passed in was null, neither runs and the caller gets null back.
                if (this._indentProcessingDialogObject != null)
                    this.DoWork();
                else if (this._indentProcessingDialogObjectItem != null)
                {
                    // Delivery-note preview: uses the same CreatePackingList as the saving path
                    // but passes null for allItems, which puts that method into preview mode, and
                    // the packing list is never saved.
                    if (_indentProcessingDialogObjectItem.ProcessingType == IndentProcessingType.DeliveryNote)
                    {
                        // The indent comes from the first position, so the item must have at least
                        // one position.
                        var indent = Indent.GetByPrimaryId(this._indentProcessingDialogObjectItem.Positions[0].IndentId);
                        var packingList = CreatePackingList(this._indentProcessingDialogObjectItem,null, indent);
                        // The Lieferschein is built from the unsaved packing list, then the
                        // dialog's dispatch target, both addresses and the texts are copied on, as
                        // CreateAndSaveDeliveryNote does for addresses and texts.
                        var virtualDeliveryNote = Lieferschein.CreateFromPackingListforPreview(packingList);
                        virtualDeliveryNote.DispatchPrimaryReferenceType = this._indentProcessingDialogObjectItem.DispatchTargetType;
                        virtualDeliveryNote.DispatchTargetId = this._indentProcessingDialogObjectItem.DispatchTargetId;
                        virtualDeliveryNote.Address.PostAddress.SetContent(this._indentProcessingDialogObjectItem.Address.PostAddress);
                        virtualDeliveryNote.Address.DispatchAddress.SetContent(this._indentProcessingDialogObjectItem.Address.DispatchAddress);
                        virtualDeliveryNote.HeaderText = this._indentProcessingDialogObjectItem.HeaderText;
                        virtualDeliveryNote.FooterText = this._indentProcessingDialogObjectItem.FooterText;
                        virtualDeliveryNote.Notice = this._indentProcessingDialogObjectItem.InternOrderNotice;
                        virtualDeliveryNote.LieferscheinNumberString = "Preview";
                        this._itemForPreview = virtualDeliveryNote;
                    }

                    // Order preview: CreateOrder builds the full order with positions, betterments
                    // and reservations, but Save is not called.
                    if (_indentProcessingDialogObjectItem.ProcessingType == IndentProcessingType.Order)
                    {
                        var order = CreateOrder(this._indentProcessingDialogObjectItem);
                        order.OrderNumber = "Preview";
                        // The order total is taken from the positions' BuyingPrice, so the preview
                        // shows the summed price of the positions.
                        order.BuyingPriceTotal = order.OrderPositions.BuyingPrice;
                        this._itemForPreview = order;
                    }
                }
            }
        }

        /// <summary>
        /// Holds either a Lieferschein or an Order after a preview run; it stays null when the
        /// item's ProcessingType is neither DeliveryNote nor Order.
        /// </summary>
        private object _itemForPreview;

        /// <summary>
        /// Picks the indent id and timestamp from the first source with data: the first position of
        /// the first item, else the first reservation item, else the first position of the preview
        /// item. If none has data, the check is skipped. For a processing object with no items and
        /// no reservation items, all three branches fail and nothing is checked.
        /// </summary>
        private void CheckIndentNotChanged()
        {
            long? indentId = null;
            byte[] indentTimestamp = null;
            if (this._indentProcessingDialogObject != null && _indentProcessingDialogObject.Items.Count != 0)
            {
                indentId = this._indentProcessingDialogObject.Items[0].Positions[0].IndentId;
                indentTimestamp = this._indentProcessingDialogObject.Items[0].Positions[0].IndentTimestamp;
            }
            else if (this._indentProcessingDialogObject != null && _indentProcessingDialogObject.ReservationItems.Count != 0)
            {
                indentId = this._indentProcessingDialogObject.ReservationItems[0].IndentId;
                indentTimestamp = this._indentProcessingDialogObject.ReservationItems[0].IndentTimestamp;
            }
            else if (this._indentProcessingDialogObjectItem != null)
            {
                indentId = this._indentProcessingDialogObjectItem.Positions[0].IndentId;
                indentTimestamp = this._indentProcessingDialogObjectItem.Positions[0].IndentTimestamp;
            }

            // No id or no timestamp means there is nothing to compare, so processing goes on
            // unchecked.
            if (indentId == null || indentTimestamp == null) return;
            // GetActiveIndentId is given the dialog's id and timestamp; any result other than that
            // same id counts as a changed indent.
            var id = Indent.GetActiveIndentId(indentId.Value, indentTimestamp);
            if (indentId != id)
            {
                // Thrown before any save in this run, so nothing has been written when it reaches
                // the caller through Execute or GetPreviewItem.
                throw new InvalidOperationException("IndentChangedPleaseRestartOrderProcess");
            }
        }

        /// <summary>
        /// Runs five phases in a fixed order: reservations, orders, delivery notes without parents,
        /// delivery notes with parents, and the indent state. Later phases depend on
        /// ProcessResultId values written by earlier ones.
        /// </summary>
        private void DoWork()
        {
            // A new result per run, so ids from an earlier execution never leak into this one.
            this._result = new IndentProcessingResult();

            // Reservierungen berechnen.
            if (this._indentProcessingDialogObject.ReservationItems.Count >= 1)
            {
                // The reservation list for the whole indent is loaded once. Each dialog
                // reservation item is added onto the New quantities of its position, so two dialog
                // items for one position add up; for example, 5 already there plus items of 3 and
                // 2 gives 10.
                var indentReservationList = IndentReservationFactory.CreateIndentReservationList(this._indentProcessingDialogObject.IndentId);

                foreach (var item in this._indentProcessingDialogObject.ReservationItems)
                {
                    var indentReservationItem =
                        indentReservationList.GetItemByIndentPositionId(item.IndentPositionId);

                    // Dialog reservation items whose IndentPositionId is not in the loaded list
                    // are skipped without error.
                    if (indentReservationItem != null)
                    {
                        indentReservationItem.QuantityReservatedNew += item.Quantity;
                        indentReservationItem.ExtraQuantityNew += item.ExtraQuantity;
                    }
                }
                // One save for all reservation changes, after every dialog item has been applied.
                IndentReservationFactory.SaveReservations(indentReservationList);
            }

            // Bestellungen berechnen!
            var resolvedItemIds = new List<long>();

            // The order pass must finish before any delivery note is built, because delivery notes
            // look up their parent orders through the ProcessResultId set here.
            foreach (var indentProcessingDialogObjectItem in this._indentProcessingDialogObject.Items)
            {
                if (indentProcessingDialogObjectItem.ProcessingType == IndentProcessingType.Order)
                {
                    // Besides saving, CreateAndSaveOrder stores the new order id on the dialog
                    // item itself.
                    var orderId = CreateAndSaveOrder(indentProcessingDialogObjectItem);

                    // Orders for a production supplier are still saved, but they are left out of
                    // the ids reported to the caller.
                    if (!indentProcessingDialogObjectItem.SupplierIsProductionSupplier)
                    {
                        this._result.CreatedOrderIds.Add(orderId);
                    }

                    // An order goes into the virtual-delivery-note list only when it is direct
                    // dispatch, not forwarded to a next station, and dispatched to a customer;
                    // such an order id can appear in both result lists.
                    if (indentProcessingDialogObjectItem.IsDirectDispatch && !indentProcessingDialogObjectItem.DeliverToNextStation && indentProcessingDialogObjectItem.DispatchTargetType == PrimaryReferenceType.Customer)
                    {
                        this._result.CreatedOrderIdsForVirtualDeliveryNote.Add(orderId);
                    }

                    resolvedItemIds.Add(indentProcessingDialogObjectItem.IndentProcessingDialogObjectItemId);
                }
            }

            // The indent is loaded once, after the orders are saved, and shared by every delivery
            // note built below.
            var indent = Indent.GetByPrimaryId(this._indentProcessingDialogObject.IndentId);
            // zuerst Lieferscheine ohne Vorposition. Damit alle Vorgänger auf die Kinder verweisen können.
            foreach (var indentProcessingDialogObjectItem in this._indentProcessingDialogObject.Items)
            {
                if (indentProcessingDialogObjectItem.ProcessingType == IndentProcessingType.DeliveryNote &&
                    indentProcessingDialogObjectItem.ParentIds.Count == 0)
                {
                    // The full item collection is passed so the method can resolve this item's
                    // parents and its BelongsToOrderItemId among the other dialog items.
                    var lieferscheinId = CreateAndSaveDeliveryNote(indentProcessingDialogObjectItem, this._indentProcessingDialogObject.Items, indent);

                    if (!indentProcessingDialogObjectItem.SupplierIsProductionSupplier)
                    {
                        // As with orders, delivery notes for a production supplier are saved but
                        // not reported.
                        this._result.CreatedDeliveryNoteIds.Add(lieferscheinId);
                    }

                    resolvedItemIds.Add(indentProcessingDialogObjectItem.IndentProcessingDialogObjectItemId);
                }
            }

            // Second pass for items that do have parents; the ParentIds conditions of the two
            // passes are complementary, so each delivery-note item is handled exactly once.
            foreach (var indentProcessingDialogObjectItem in this._indentProcessingDialogObject.Items)
            {
                if (indentProcessingDialogObjectItem.ProcessingType == IndentProcessingType.DeliveryNote &&
                    indentProcessingDialogObjectItem.ParentIds.Count != 0)
                {
                    var lieferscheinId = CreateAndSaveDeliveryNote(indentProcessingDialogObjectItem, this._indentProcessingDialogObject.Items, indent);

                    if (!indentProcessingDialogObjectItem.SupplierIsProductionSupplier)
                    {
                        this._result.CreatedDeliveryNoteIds.Add(lieferscheinId);
                    }

                    resolvedItemIds.Add(indentProcessingDialogObjectItem.IndentProcessingDialogObjectItemId);
                }
            }

            // Runs once, after every reservation, order and delivery note of this run has been
            // saved, so the recalculated state sees all of them.
            IndentStateCalculator.UpdateIndentState(this._indentProcessingDialogObject.IndentId);
        }


        /// <summary>
        /// Builds and saves one delivery note. It first books stock receipts for parent orders
        /// created in this run, then, if requested, for open earlier orders up to a fixed quantity.
        /// Next it saves a packing list and creates the Lieferschein from it, with addresses,
        /// texts, delivery term and dispatch type. The Lieferschein's OrderId is written to the
        /// item and its PrimaryId is returned.
        /// </summary>
        private static long CreateAndSaveDeliveryNote(IndentProcessingDialogObjectItem item,
            IndentProcessingDialogObjectItemCollection allItems, Indent indent)
        {
            // Called only for delivery-note items; anything else is treated as invalid data and
            // aborts the run.
            if (item.ProcessingType != IndentProcessingType.DeliveryNote)
                throw new InvalidDataException();
            // A delivery note needs at least one position.
            if (item.Positions.Count < 1)
                throw new InvalidDataException();

            // erste alle Positionen, die über eine Order versorgt werden sollen, auffüllen.
            foreach (var parentId in item.ParentIds)
            {
                // Parent ids missing from the collection, and parents that are not orders, are
                // ignored.
                var parent = allItems.GetItem(parentId);

                if (parent != null && parent.ProcessingType == IndentProcessingType.Order)
                {
                    // The parent order was saved earlier in this run by the order pass, so
                    // ProcessResultId holds its new order id.
                    var order = Order.GetByPrimaryId(parent.ProcessResultId);

                    // Receipts are proposed for the whole parent order; the loop below zeroes
                    // every offset that does not belong to one of this item's positions.
                    var stockReceipts = StockReceiptCollection.CreateFromOrder(order);

                    foreach (var stockReceipt in stockReceipts.StockReceipts)
                    {
                        // Each offset must carry either a position data id or a betterment data
                        // id; an offset with neither throws InvalidDataException and rolls back
                        // the run.
                        foreach (var offsetItem in stockReceipt.OffsetDatas)
                        {
                            // wenn die aktuelle Position bzw. Betterment fehlt, dann nur 0 buchen.
                            if (offsetItem.IndentManagerPositionDataId != null)
                            {
                                var myPosition = item.Positions
                                    .GetByIndentManagerPositionDataId(offsetItem.IndentManagerPositionDataId.Value);

                                if (myPosition == null)
                                {
                                    offsetItem.Quantity = offsetItem.Quantity.CreateZero();
                                }
                            }
                            else if (offsetItem.IndentManagerBettermentDataId != null)
                            {
                                var myPosition =
                                    item.Positions.GetByIndentManagerBettermentDataId(
                                        offsetItem.IndentManagerBettermentDataId.Value);

                                if (myPosition == null)
                                {
                                    offsetItem.Quantity = offsetItem.Quantity.CreateZero();
                                }
                            }
                            else
                            {
                                throw new InvalidDataException();
                            }
                        }

                        // The receipt quantity becomes the sum of its offsets after zeroing; for
                        // example, offsets of 4 and 6 where the 6 belongs to another item give 4.
                        Quantity quantity = null;
                        foreach (var offsetItem in stockReceipt.OffsetDatas)
                        {
                            if (quantity == null)
                                quantity = offsetItem.Quantity;
                            else
                                quantity += offsetItem.Quantity;
                        }
                        stockReceipt.Quantity = quantity;
                    }

                    // The collection is saved only if at least one receipt has a non-zero
                    // quantity, so a parent order whose offsets were all zeroed books nothing.
                    bool haveStockReceiptsWithQuantity = false;
                    foreach (var stockReceipt in stockReceipts.StockReceipts)
                    {
                        if (stockReceipt.Quantity.Amount != 0)
                        {
                            haveStockReceiptsWithQuantity = true;
                            break;
                        }
                    }

                    if (haveStockReceiptsWithQuantity)
                    {
                        stockReceipts.Save();
                    }
                }
            }

            #region BookStockReceiptsFromEarlierCreatedOrders

            // Wenn noch Menge aufgefüllt werden muss, mit der Lagerzugangsbuchung zu frueher angelegten Bestellungen beginnen
            if (item.BookStockReceiptsFromEarlierCreatedOrders
                && item.QuantityToBookFromEarlierCreatedOrders.Amount > 0)
            {
                // Wir verbleibende Menge, durch erzeugen von Lagerzugaengen
                // versuchen abzudecken.
                var remainingQuantity = item.QuantityToBookFromEarlierCreatedOrders;
                // remainingQuantity is shared by all positions and all orders found for them, so
                // each offset below is capped by what is still left of
                // QuantityToBookFromEarlierCreatedOrders.
                foreach (var indentProcessingDialogObjectPosition in item.Positions)
                {
                    // Looks up the orders linked to this indent position, which may include orders
                    // created in earlier runs.
                    var relevantOrderIds = GetOrderIdsByIndentPositionIdsCommand.Execute(
                        indentProcessingDialogObjectPosition.IndentPositionId);

                    foreach (var relevantOrderId in relevantOrderIds)
                    {
                        var order = Order.GetByPrimaryId(relevantOrderId);
                        // Canceled or completed orders are skipped, since only open orders can
                        // still receive stock.
                        if (!order.IsCanceled
                            && !order.IsComplete)
                        {
                            var orderContainsMatchingPosition = false;
                            // The loop does not stop at the first match; the flag only records
                            // whether any position matches both LinkArticleColorSizeId and
                            // HandleLacs.
                            foreach (var orderPosition in order.OrderPositions)
                            {
                                if (orderPosition.LinkArticleColorSizeId == indentProcessingDialogObjectPosition.LinkArticleColorSizeId &&
                                    orderPosition.HandleLacs == indentProcessingDialogObjectPosition.HandleLacs)
                                {
                                    orderContainsMatchingPosition = true;
                                }
                            }

                            if (orderContainsMatchingPosition)
                            {
                                // Receipts are proposed for the whole order and filtered per
                                // offset below, as in the parent-order loop above.
                                var stockReceipts = StockReceiptCollection.CreateFromOrder(order);
                                foreach (var stockReceipt in stockReceipts.StockReceipts)
                                {
                                    foreach (var offsetItem in stockReceipt.OffsetDatas)
                                    {
                                        // wenn die aktuelle Position bzw. Betterment fehlt, dann nur 0 buchen.
                                        if (offsetItem.IndentManagerPositionDataId != null)
                                        {
                                            var myPosition = item.Positions
                                                .GetByIndentManagerPositionDataId(offsetItem.IndentManagerPositionDataId.Value);

                                            if (myPosition == null)
                                            {
                                                offsetItem.Quantity = offsetItem.Quantity.CreateZero();
                                            }
                                        }
                                        else if (offsetItem.IndentManagerBettermentDataId != null)
                                        {
                                            var myPosition =
                                                item.Positions.GetByIndentManagerBettermentDataId(
                                                    offsetItem.IndentManagerBettermentDataId.Value);

                                            if (myPosition == null)
                                            {
                                                offsetItem.Quantity = offsetItem.Quantity.CreateZero();
                                            }
                                        }
                                        else
                                        {
                                            throw new InvalidDataException();
                                        }

                                        // Caps and consumes: with 10 remaining and offsets of 6
                                        // and 7, the first books 6 and leaves 4, the second is cut
                                        // to 4 and leaves 0, and any later offset is cut to 0.
                                        // Offsets zeroed above consume nothing.
                                        if (offsetItem.Quantity > remainingQuantity)
                                        {
                                            offsetItem.Quantity = remainingQuantity;
                                        }
                                        remainingQuantity = remainingQuantity - offsetItem.Quantity;
                                    }

                                    // Receipt quantity is again the sum of its capped offsets.
                                    Quantity quantity = null;
                                    foreach (var offsetItem in stockReceipt.OffsetDatas)
                                    {
                                        if (quantity == null)
                                            quantity = offsetItem.Quantity;
                                        else
                                            quantity += offsetItem.Quantity;
                                    }
                                    stockReceipt.Quantity = quantity;
                                }

                                bool haveStockReceiptsWithQuantity = false;
                                foreach (var stockReceipt in stockReceipts.StockReceipts)
                                {
                                    if (stockReceipt.Quantity.Amount != 0)
                                    {
                                        haveStockReceiptsWithQuantity = true;
                                        break;
                                    }
                                }

                                // Receipts whose offsets were all cut to zero are not saved.
                                if (haveStockReceiptsWithQuantity)
                                {
                                    stockReceipts.Save();
                                }

                                // Die Arbeit mit dieser Bestellung ist erledigt
                                // wenn remainingQuantity == 0 ist.
                                if (remainingQuantity.Amount == 0)
                                {
                                    // aus der ausseren Schleife raus
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            // Passing allItems lets the packing list take its OrderId from the item's
            // BelongsToOrderItemId; this throws if no position ends up with a non-zero quantity.
            var packingList = CreatePackingList(item, allItems, indent);

            // The packing list must be saved first, because the Lieferschein is created from the
            // saved list's PrimaryId.
            var createdPackingList = packingList.Save();
            var lieferschein = Lieferschein.CreateFromPackingList(createdPackingList.PrimaryId, indent);
            lieferschein.Address.PostAddress.SetContent(item.Address.PostAddress);
            lieferschein.Address.DispatchAddress.SetContent(item.Address.DispatchAddress);
            lieferschein.HeaderText = item.HeaderText;
            lieferschein.FooterText = item.FooterText;
            lieferschein.Notice = item.InternOrderNotice;
            lieferschein.WishDeliveryDate = item.WishDeliveryDate;
            // A chosen delivery term is looked up so its id, Show and Description are copied;
            // without one, all three are cleared to null or empty strings.
            if (item.DeliveryTermId != null)
            {
                var deliveryTerm = DeliveryTerm.GetDeliveryTerm(((long)item.DeliveryTermId));
                lieferschein.DeliveryTermId = deliveryTerm.DeliveryTermId;
                lieferschein.DeliveryTermShow = deliveryTerm.Show;
                lieferschein.DeliveryTermDescription = deliveryTerm.Description;
            }
            else
            {
                lieferschein.DeliveryTermId = null;
                lieferschein.DeliveryTermShow = string.Empty;
                lieferschein.DeliveryTermDescription = string.Empty;
            }
            // Dispatch type is handled the same way as the delivery term: looked up and copied, or
            // cleared.
            if (item.DispatchTypeId != null)
            {
                var dispatchType = DispatchType.GetDispatchType(((long)item.DispatchTypeId));
                lieferschein.DispatchTypeId = dispatchType.DispatchTypeId;
                lieferschein.DispatchTypeShow = dispatchType.Show;
                lieferschein.DispatchTypeDescription = dispatchType.Description;
            }
            else
            {
                lieferschein.DispatchTypeId = null;
                lieferschein.DispatchTypeShow = string.Empty;
                lieferschein.DispatchTypeDescription = string.Empty;
            }
            // The saved object supplies two ids: OrderId, written back onto the item, and
            // PrimaryId, which this method returns for the result list.
            var createdOrder = lieferschein.Save();

            item.ProcessResultId = createdOrder.OrderId;

            return createdOrder.PrimaryId;
        }

        /// <summary>
        /// Builds an unsaved packing list from the indent header, the current user and the item's
        /// storage location. Each dialog position becomes a packing-list position whose quantity
        /// depends on its betterments and whose storage areas are filled automatically or from the
        /// dialog. Positions with zero quantity are dropped. A null allItems means preview mode: no
        /// order link is looked up, and each quantity is replaced by the dialog's
        /// QuantityForIndent.
        /// </summary>
        private static PackingList CreatePackingList(IndentProcessingDialogObjectItem item,
            IndentProcessingDialogObjectItemCollection allItems, Indent indent)
        {
            var packingList = PackingList.CreateNew();
            packingList.OwnText = indent.OwnText;
            packingList.WishDeliveryDate = item.WishDeliveryDate;
            packingList.StorageLocationId = item.StorageLocationId;
            // The creator fields come from the signed-in principal, so the packing list names
            // whoever runs the command.
            var identity = PromotionalOfficePrincipalBase.User;
            packingList.CreatorId = identity.Id;
            packingList.CreatorLastName = identity.LastName;
            packingList.CreatorFirstName = identity.FirstName;
            packingList.CustomerId = indent.CustomerId;
            packingList.CustomerName = indent.CustomerName;
            packingList.IndentId = indent.IndentId;
            packingList.CustomerTaxId = indent.CustomerTaxId;
            packingList.JobReference = indent.JobReference;
            packingList.DeliveryNotice = indent.DeliveryNotice;
            packingList.ContactNotice = indent.ContactNotice;
            packingList.NumberRangeId = indent.NumberRangeId;
            // The storage location name is copied as a backup only when the id is found in the
            // selection list; otherwise it is left unset.
            var selectedStorageLocation =
                StorageLocationSelectionList.GetList()
                    .GetItem(item.StorageLocationId);
            if (selectedStorageLocation != null)
            {
                packingList.StorageLocationNameBackup = selectedStorageLocation.StorageLocationName;
            }

            // OrderId is set only when the item belongs to another dialog item that is an order;
            // otherwise it keeps its initial value, which the quantity logic below compares with
            // 0.
            if (item.BelongsToOrderItemId.HasValue && allItems != null)
            {
                var relatedItem = allItems.GetItem((long) item.BelongsToOrderItemId);
                if (relatedItem != null && relatedItem.ProcessingType == IndentProcessingType.Order)
                {
                    packingList.OrderId = relatedItem.ProcessResultId;
                }
            }

            foreach (var indentProcessingDialogObjectPosition in item.Positions)
            {
                var indentPosition =
                    indent.IndentPositions.GetIndentPosition(indentProcessingDialogObjectPosition.IndentPositionId);
                var packingListPosition = PackingListPosition.NewObject();
                packingListPosition.FillData(indentPosition);

                // Four parallel lists, one entry per copied betterment in the same order, passed
                // together to IndentCheckAndSetCommand.
                var arrayOfArticleIds = new ArrayList();
                var arrayOfPositionIds = new ArrayList();
                var arrayOfBettermentIds = new ArrayList();
                var arrayOfIndentBettermentIds = new ArrayList();

                // The count comes from the dialog position, but the betterments are taken by index
                // from the indent position, so the first N indent betterments are copied; for
                // example, a dialog count of 2 against 3 indent betterments copies the first two.
                for (int i = 0, length = indentProcessingDialogObjectPosition.Betterments.Count; i < length; i++)
                {
                    var indentBetterment = indentPosition.IndentBetterments[i];
                    var packingListBetterment = PackingListBetterment.NewObject();
                    // Content is copied, DirectDispatch is set separately, and CreateLists
                    // prepares the betterment's own lists before it joins the position.
                    packingListBetterment.CopyContent(indentBetterment, packingListBetterment);
                    packingListBetterment.DirectDispatch = indentBetterment.DirectDispatch;
                    packingListBetterment.CreateLists();
                    packingListPosition.PackingListBetterments.Add(packingListBetterment);
                    arrayOfArticleIds.Add(packingListBetterment.LinkArticleColorSizeId);
                    arrayOfPositionIds.Add(packingListBetterment.BettermentPositionId);
                    arrayOfBettermentIds.Add(packingListBetterment.BettermentDetailsId);
                    arrayOfIndentBettermentIds.Add(indentBetterment.PrimaryId);
                }

                // The manager data for this indent position supplies the packable and
                // not-yet-delivered quantities used below.
                var outerArticlePosition =
                    IndentManagerPositionDataItem.GetByIndentPositionId(indentPosition.IndentPositionId);
                // Positions without betterments get HandleLacs 0, which then selects their storage
                // areas below.
                if (packingListPosition.PackingListBetterments.Count == 0)
                {
                    packingListPosition.HaveBetterment = false;
                    packingListPosition.HandleLacs = 0;
                    // Wenn es keine Betterments gibt, kann man den Artikel immer komplett liefern
                    // außer es ist eine Nachbestellung.
                    if (packingList.OrderId == 0)
                    {
                        packingListPosition.SetQuantity(outerArticlePosition.CustomerQuantityPackable);
                    }
                    else
                    {
                        // For a repeat order, the quantity is the not-delivered amount of the
                        // betterment found from sort number 1, times its negated ratio; for
                        // example, 50 not delivered with a ratio of -0.5 gives 50 × 0.5 = 25.
                        var nextBetterment = outerArticlePosition.ManagerBetterments.GetNextItemWithValueBySortNumber(1);
                        var amountToDeliver = nextBetterment.BettermentQuantityNotDelivered*
                                              nextBetterment.RatioToPosition.Negate();

                        packingListPosition.SetQuantity(amountToDeliver);
                    }
                }
                else
                {
                    // wenn das letzte PLBetterment auch das letzte vorhandene Betterment auf dem Pr-Auftrag ist,
                    // kann kein weiteres Betterment zugeordnet werden.
                    // nur wenn der PA mehr Betterments hat, als auf dem LS angelegt worden sind, kann auf den 
                    // naechsten gegangen werden.
                    var lastPackingListBettermentSortNumber = packingListPosition
                        .PackingListBetterments[packingListPosition.PackingListBetterments.Count - 1].SortNumber;

                    // Example: with 3 indent betterments and the last copied one at sort number 2,
                    // the quantity comes from the betterment found from sort number 3; if the last
                    // copied one is already at 3, the packable customer quantity is used.
                    if (lastPackingListBettermentSortNumber < indentPosition.IndentBetterments.Count)
                    {
                        var nextBetterment =
                            outerArticlePosition.ManagerBetterments.GetNextItemWithValueBySortNumber(
                                lastPackingListBettermentSortNumber + 1);
                        var amountToDeliver = nextBetterment.BettermentQuantityNotDelivered*
                                              nextBetterment.RatioToPosition.Negate();

                        packingListPosition.SetQuantity(amountToDeliver);
                    }
                    else
                    {
                        packingListPosition.SetQuantity(outerArticlePosition.CustomerQuantityPackable);
                    }

                    // Run only for positions with betterments; it receives the four parallel lists
                    // and returns NewHandleLacs, which then decides which storage areas the
                    // position sees below.
                    var indentCheckCommand =
                            DataPortal.Execute(new IndentCheckAndSetCommand(indentPosition.IndentPositionId
                            , PrimaryReferenceType.LieferscheinPosition
                            , arrayOfArticleIds.CreateFromArray()
                            , arrayOfPositionIds.CreateFromArray()
                            , arrayOfBettermentIds.CreateFromArray()
                            , arrayOfIndentBettermentIds.CreateFromArray(), true));

                    packingListPosition.HandleLacs = indentCheckCommand.NewHandleLacs;
                }

                // With no areas preassigned in the dialog, an area id is obtained for article,
                // HandleLacs and location, the area list is loaded, and the quantity is filled
                // into the default area first.
                if (indentProcessingDialogObjectPosition.PossibleStorageAreas.Count == 0)
                {
                    var areaId = GetAreaOrCreateAutoAreaCommand.Execute(packingListPosition.LinkArticleColorSizeId,
                        packingListPosition.HandleLacs, packingList.StorageLocationId);

                    packingListPosition.SetStorageAreaList(StorageAreaList
                        .GetListWithArticle(packingList.StorageLocationId, packingListPosition.LinkArticleColorSizeId,
                            packingListPosition.HandleLacs));

                    // The default area is looked up in the freshly loaded list by the id obtained
                    // above.
                    var defaultStorageArea = packingListPosition.StorageAreaList.GetItem(areaId);

                    // Wenn der Lagerplatz ausreicht, dann diese Menge wählen
                    if (defaultStorageArea.AmountFreeToUse >= packingListPosition.Quantity)
                    {
                        // The whole quantity fits into the default area, so no other area is
                        // touched.
                        defaultStorageArea.AssignedValue = packingListPosition.Quantity;
                        defaultStorageArea.NewQuantity = packingListPosition.Quantity;
                    }
                    else
                    {
                        // die Menge, die von anderen Plätzen genommen werden muss.
                        defaultStorageArea.AssignedValue = defaultStorageArea.AmountFreeToUse;
                        defaultStorageArea.NewQuantity = defaultStorageArea.AmountFreeToUse;
                        // Example: quantity 100 with 60 free in the default area leaves 40; a next
                        // area with 25 free takes 25 and leaves 15; one with 30 free then takes 15
                        // and the loop stops.
                        var remainingQuantity = packingListPosition.Quantity - defaultStorageArea.AmountFreeToUse;

                        foreach (var storageArea in packingListPosition.StorageAreaList)
                        {
                            // The default area is skipped because it already holds its full free
                            // amount.
                            if (storageArea.StorageAreaId != areaId)
                            {
                                var newAmount = storageArea.AmountFreeToUse >= remainingQuantity
                                    ? remainingQuantity
                                    : storageArea.AmountFreeToUse;

                                storageArea.AssignedValue = newAmount;
                                storageArea.NewQuantity = newAmount;

                                remainingQuantity = remainingQuantity - newAmount;

                                if (remainingQuantity == remainingQuantity.CreateZero())
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // With areas chosen in the dialog, the list is loaded the same way and only
                    // those areas get the dialog's assigned quantity; all other areas keep their
                    // loaded values.
                    packingListPosition.SetStorageAreaList(StorageAreaList
                        .GetListWithArticle(packingList.StorageLocationId, packingListPosition.LinkArticleColorSizeId,
                            packingListPosition.HandleLacs));
                    foreach (var indentProcessingDialogObjectStorageAreaItem in indentProcessingDialogObjectPosition
                        .PossibleStorageAreas)
                    {
                        var storageArea =
                            packingListPosition.StorageAreaList.GetItem(indentProcessingDialogObjectStorageAreaItem
                                .StorageAreaId);
                        storageArea.AssignedValue = indentProcessingDialogObjectStorageAreaItem.AssignedQuantity;
                        storageArea.NewQuantity = indentProcessingDialogObjectStorageAreaItem.AssignedQuantity;
                    }
                }

                // In preview mode the shown quantity is the dialog's QuantityForIndent; this
                // happens after the storage areas were filled from the computed quantity, and they
                // are not recalculated.
                if (allItems == null)
                    packingListPosition.SetQuantity(indentProcessingDialogObjectPosition.QuantityForIndent);

                // wenn menge = 0, dann Position nicht mit anlegen.
                if (packingListPosition.Quantity.Amount != 0)
                {
                    // A zero-quantity position is dropped, so one delivery note can cover fewer
                    // positions than the dialog item.
                    packingList.PackingListPositions.Add(packingListPosition);
                }
            }

            // Throwing here aborts the whole transaction on the saving path; in preview mode it
            // reaches the GetPreviewItem caller.
            if (packingList.PackingListPositions.Count == 0)
            {
                throw new InvalidOperationException("CantCreatePackingListWithoutPositions");
            }

            // Business rules are checked before the list is returned; saving is left to the
            // caller.
            packingList.CheckRules();

            return packingList;
        }

        /// <summary>
        /// Saves the order built by CreateOrder and writes its id onto the item, so delivery notes
        /// later in this run can find it as a parent or as BelongsToOrderItemId.
        /// </summary>
        private static long CreateAndSaveOrder(IndentProcessingDialogObjectItem item)
        {
            var order = CreateOrder(item);

            // The id is read from the object Save returns, not from the instance that was built.
            var result = order.Save();

            item.ProcessResultId = result.OrderId;

            return result.OrderId;
        }

        /// <summary>
        /// Builds an unsaved order: the header comes from the dialog item, and each dialog position
        /// becomes one order position with its betterments and exactly one reservation.
        /// </summary>
        private static Order CreateOrder(IndentProcessingDialogObjectItem item)
        {
            if (item.ProcessingType != IndentProcessingType.Order)
                throw new InvalidDataException();

            var order = Order.NewOrder();
            order.PrimaryReferenceType = item.PostTargetType;
            order.TargetId = item.PostTargetId;
            order.Address.PostAddress.SetContent(item.Address.PostAddress);
            order.Address.DispatchAddress.SetContent(item.Address.DispatchAddress);
            order.CurrencyId = item.CurrencyId;
            order.CurrencyShow = item.CurrencyShow;
            order.CurrencyFactor = item.CurrencyFactor;
            order.DispatchPrimaryReferenceType = item.DispatchTargetType;
            order.DispatchTargetId = item.DispatchTargetId;
            order.SourcePrimaryReferenceType = item.SourceType;
            order.SourceTargetId = item.SourceId;
            order.SourceName = item.SourceName;
            order.StorageLocationId = item.StorageLocationId;
            // Payment modes are added one by one onto the new order's own collection.
            foreach (var orderPaymentMode in item.OrderPaymentModes)
            {
                order.OrderPaymentModes.Add(orderPaymentMode);
            }
            order.DispatchTypeId = item.DispatchTypeId;
            order.DeliveryTermId = item.DeliveryTermId;
            order.HeaderText = item.HeaderText;
            order.FooterText = item.FooterText;
            order.InternOrderNotice = item.InternOrderNotice;
            order.SupplierDate = item.SupplierDate;
            order.WishDeliveryDate = item.WishDeliveryDate;
            order.IsDirectDispatch = item.IsDirectDispatch;


            foreach (var indentProcessingDialogObjectPosition in item.Positions)
            {
                // Manager data for the position; its IndentManagerPositionDataId links a plain
                // reservation to the indent.
                var outerArticlePosition =
                    IndentManagerPositionDataItem.GetByIndentPositionId(indentProcessingDialogObjectPosition.IndentPositionId);
                var orderPosition = OrderPosition.NewObject();
                // The ordered quantity is QuantityForIndent plus QuantityExtraForIndent, and the
                // price scales with it; for example, a price of 12 per base quantity 10 with 30 +
                // 5 ordered gives 12 × 3.5 = 42.
                orderPosition.SetPositionData(indentProcessingDialogObjectPosition.SupplierArticleName,
                    indentProcessingDialogObjectPosition.SupplierArticleDescription,
                    indentProcessingDialogObjectPosition.ArticleOrderNumber, indentProcessingDialogObjectPosition.ColorId,
                    indentProcessingDialogObjectPosition.SupplierColorName,
                    indentProcessingDialogObjectPosition.HandleLacs,
                    indentProcessingDialogObjectPosition.LinkArticleColorSizeId,
                    indentProcessingDialogObjectPosition.QuantityForIndent + indentProcessingDialogObjectPosition.QuantityExtraForIndent,
                    indentProcessingDialogObjectPosition.SizeId,
                    indentProcessingDialogObjectPosition.SupplierSizeName,
                    indentProcessingDialogObjectPosition.BuyingPricePosition*
                    ((indentProcessingDialogObjectPosition.QuantityForIndent +
                      indentProcessingDialogObjectPosition.QuantityExtraForIndent) / indentProcessingDialogObjectPosition.BuyingPriceBaseQuantity),
                    indentProcessingDialogObjectPosition.EarlyDeliveryDate,
                    indentProcessingDialogObjectPosition.LatestDeliveryDate, item.PostTargetName,
                    indentProcessingDialogObjectPosition.SupplierText,
                    indentProcessingDialogObjectPosition.BuyingPriceBaseQuantity, indentProcessingDialogObjectPosition.ArticleId, item.IsDirectDispatch, indentProcessingDialogObjectPosition.PurchaseOrderBaseQuantity, indentProcessingDialogObjectPosition.MinimumPurchaseOrderQuantity);

                // Each dialog betterment is copied into an order betterment, with nothing
                // delivered yet.
                foreach (var betterment in indentProcessingDialogObjectPosition.Betterments)
                {
                    var orderBetterment = OrderBetterment.NewObject();


                    orderBetterment.ArticleName = betterment.SupplierArticleName;
                    orderBetterment.ArticleDescription = betterment.SupplierArticleDescription;
                    orderBetterment.ArticleOrderText = betterment.SupplierText;
                    orderBetterment.ArticleNumber = betterment.ArticleOrderNumber;
                    orderBetterment.OrderedAmount = betterment.Quantity;
                    // CreateZero produces a zero delivered amount from the betterment's Quantity.
                    orderBetterment.DeliveredAmount = betterment.Quantity.CreateZero();
                    orderBetterment.RatioToPosition = betterment.RatioToPosition;
                    orderBetterment.BuyingPriceBaseQuantity = betterment.BuyingPriceBaseQuantity;
                    orderBetterment.BuyingPriceTotal = betterment.BuyingPriceTotal;
                    orderBetterment.ColorId = betterment.ColorId;
                    orderBetterment.ColorName = betterment.SupplierColorName;
                    orderBetterment.IsExisting = betterment.Exists;
                    orderBetterment.LinkArticleColorSizeId = betterment.LinkArticleColorSizeId;
                    orderBetterment.SizeId = betterment.SizeId;
                    orderBetterment.SizeName = betterment.SupplierSizeName;
                    orderBetterment.MyArticleNumber = betterment.MyArticleNumber;
                    orderBetterment.BettermentDetailsId = betterment.BettermentDetailsId;
                    orderBetterment.BettermentPositionId = betterment.BettermentPositionId;
                    orderBetterment.SetupCostDescription = betterment.SetupCostDescription;
                    orderBetterment.SetupCostEK = betterment.SetupCostEK;
                    orderBetterment.SetupCostVK = betterment.SetupCostVK;
                    orderBetterment.WhoIsTheSupplier = betterment.SupplierName;

                    orderPosition.OrderBetterments.Add(orderBetterment);
                }

                // Without betterments, the reservation is tied to the position's manager data; it
                // reserves QuantityForIndent, which is also its maximum, and records the extra
                // quantity separately.
                if (orderPosition.OrderBetterments.Count == 0)
                {
                    // Normale Bestellung
                    var orderPositionReservation = OrderPositionReservation.NewObject(indentProcessingDialogObjectPosition.QuantityForIndent.Unit);
                    orderPositionReservation.IndentManagerPositionDataId = outerArticlePosition.IndentManagerPositionDataId;
                    orderPositionReservation.IndentPositionId = indentProcessingDialogObjectPosition.IndentPositionId;
                    orderPositionReservation.IndentId = indentProcessingDialogObjectPosition.IndentId;
                    orderPositionReservation.OrderedQuantityMax = indentProcessingDialogObjectPosition.QuantityForIndent;
                    orderPositionReservation.OrderedQuantity = indentProcessingDialogObjectPosition.QuantityForIndent;
                    orderPositionReservation.OrderedQuantityExtra = indentProcessingDialogObjectPosition.QuantityExtraForIndent;
                    orderPositionReservation.IndentCustomerName = item.IndentCustomerName;
                    orderPositionReservation.IndentNumber = item.IndentNumber;
                    orderPositionReservation.IndentNumberPrefix = item.IndentNumberPrefix;
                    orderPositionReservation.IndentNumberSuffix = item.IndentNumberSuffix;
                    orderPositionReservation.JobReference = item.JobReference;
                    orderPositionReservation.DeliveryNotice = item.DeliveryNotice;
                    orderPositionReservation.ContactNotice = item.ContactNotice;
                    orderPositionReservation.IndentAdministrativeUserId = item.IndentAdministrativeUserId;
                    orderPosition.OrderPositionReservations.Add(orderPositionReservation);
                }
                else
                {
                    // Betterment Bestellung
                    var lastBettermentIndex = indentProcessingDialogObjectPosition.Betterments.Count - 1;
                    // With betterments, only the last one drives the reservation and the order
                    // amount: its quantity times its negated ratio, for example 40 with a ratio of
                    // -0.5 gives 20. No extra quantity is reserved in this branch.
                    var bettermentPosition = indentProcessingDialogObjectPosition.Betterments[lastBettermentIndex];
                    var orderPositionReservation = OrderPositionReservation.NewObject(indentProcessingDialogObjectPosition.QuantityForIndent.Unit);
                    orderPositionReservation.IndentManagerBettermentDataId = bettermentPosition.IndentManagerBettermentDataId;
                    orderPositionReservation.IndentPositionId = indentProcessingDialogObjectPosition.IndentPositionId;
                    orderPositionReservation.IndentId = indentProcessingDialogObjectPosition.IndentId;
                    orderPositionReservation.OrderedQuantityMax = bettermentPosition.Quantity * bettermentPosition.RatioToPosition.Negate();
                    orderPositionReservation.OrderedQuantity = bettermentPosition.Quantity * bettermentPosition.RatioToPosition.Negate();
                    orderPositionReservation.IndentCustomerName = item.IndentCustomerName;
                    orderPositionReservation.IndentNumber = item.IndentNumber;
                    orderPositionReservation.IndentNumberPrefix = item.IndentNumberPrefix;
                    orderPositionReservation.IndentNumberSuffix = item.IndentNumberSuffix;
                    orderPositionReservation.JobReference = item.JobReference;
                    orderPositionReservation.DeliveryNotice = item.DeliveryNotice;
                    orderPositionReservation.ContactNotice = item.ContactNotice;
                    orderPositionReservation.IndentAdministrativeUserId = item.IndentAdministrativeUserId;
                    orderPosition.OrderPositionReservations.Add(orderPositionReservation);

                    // Marks the position as a betterment order and replaces the amount and latest
                    // delivery date given to SetPositionData with the values from the last
                    // betterment.
                    orderPosition.ContainsBetterment = true;
                    orderPosition.OrderedAmount = bettermentPosition.Quantity*bettermentPosition.RatioToPosition.Negate();
                    orderPosition.LatestDeliveryDate = bettermentPosition.LatestDeliveryDate;
                }

                // wenn für Lager bestellt wird, dann die zu bestellende Menge zur
                // zu beziehenden Menge hinzufügen.)
                if (indentProcessingDialogObjectPosition.QuantityForStock.Amount != 0)
                {
                    // The stock quantity is added after the betterment override, so it adds to
                    // either amount; for example, 20 from betterments plus 10 for stock gives 30.
                    orderPosition.OrderedAmount += indentProcessingDialogObjectPosition.QuantityForStock;
                }


                order.OrderPositions.Add(orderPosition);
            }

            if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.Storage)
                && order.OrderPositions[0].OrderBetterments.Count == 0
                && !order.IsDirectDispatch)
            {
                var articleQuantities = new Dictionary<long, Quantity>();

                foreach (var orderPosition in order.OrderPositions)
                {
                    if (!articleQuantities.ContainsKey(orderPosition.LinkArticleColorSizeId))
                    {
                        articleQuantities.Add(orderPosition.LinkArticleColorSizeId, orderPosition.OrderedAmount);
                    }
                    else
                    {
                        articleQuantities[orderPosition.LinkArticleColorSizeId] += orderPosition.OrderedAmount;
                    }
                }
            }

            return order;
        }

        #region Executor
        /// <summary>
        /// From the client, the command goes through the data portal and the returned copy replaces
        /// the local one; on the server, DataPortal_Execute is called directly on this instance.
        /// Either way the caller gets the filled _result.
        /// </summary>
        public static IndentProcessingResult Execute(IndentProcessingDialogObject indentProcessingDialogObject)
        {
            var command = new ProcessProcessingDialogObjectCommand(indentProcessingDialogObject);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
#pragma warning disable 618
                    // The data portal returns a new command instance; reassigning it is what makes
                    // _result readable below.
                    command = DataPortal.Execute(command);
#pragma warning restore 618
                }
                catch (DataPortalException ex)
                {
                    // The portal wrapper is removed, so callers see the business exception, such
                    // as the InvalidOperationException for a changed indent.
                    throw ex.BusinessException;
                }
            }
            else
            {
                // Already on the server, the command runs in place without another data-portal
                // round trip.
                command.DataPortal_Execute();
            }

            return command._result;
        }

        /// <summary>
        /// Same client or server dispatch as Execute, but for one dialog item; it returns the
        /// unsaved Order or Lieferschein from the preview path, or null when the item is neither
        /// type.
        /// </summary>
        public static object GetPreviewItem(IndentProcessingDialogObjectItem indentProcessingDialogObjectItem)
        {
            var command = new ProcessProcessingDialogObjectCommand(indentProcessingDialogObjectItem);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
#pragma warning disable 618
                    command = DataPortal.Execute(command);
#pragma warning restore 618
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                command.DataPortal_Execute();
            }

            // Read from the instance that actually ran, which on the client is the copy returned
            // by the data portal.
            return command._itemForPreview;
        }
        #endregion
    }
}
