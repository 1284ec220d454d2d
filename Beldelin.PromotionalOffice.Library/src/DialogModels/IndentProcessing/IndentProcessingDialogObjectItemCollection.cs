/*
 * Builds and holds the rows of an indent processing dialog, where each row is an order or a
 * delivery note going from one post target to one dispatch target. GetOrCreateOrderItem and
 * GetOrCreateDeliveryNoteItem take a position, or one of its betterments chosen by index, and look
 * for a row of the same type and targets to stack onto. When none is found they create a row, fill
 * in its addresses, dispatch type and delivery term from the supplier, indent or storage location
 * involved, and append it. Because new rows go into the list itself, a later call with the same
 * targets can find and reuse them. A lookup by id, a count of rows without a production supplier
 * and the binding add-new hook complete the list.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{ 
    /// <summary>
    /// Bindable, serializable list of dialog rows. The matching code reads Positions[0] of existing
    /// rows, so every row in the list must have at least one position before another row is
    /// requested.
    /// </summary>
    [Serializable]
    public class IndentProcessingDialogObjectItemCollection : BusinessBindingListBase<IndentProcessingDialogObjectItemCollection, IndentProcessingDialogObjectItem>
    {
        /// <summary>
        /// Number of rows whose SupplierIsProductionSupplier flag is false. It is recounted with a
        /// full pass on every read, and an empty list gives 0.
        /// </summary>
        public int NonProductionSupplierCount
        {
            get
            {
                var result = 0;
                foreach (var item in this)
                {
                    if (!item.SupplierIsProductionSupplier)
                    {
                        result += 1;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Returns an Order row for the station named by bettermentIndex, or creates and appends
        /// one when no row can be stacked onto. A null bettermentIndex means the base position
        /// itself; otherwise it means basePosition.Betterments[bettermentIndex].
        /// bettermentIndexOfCurrent sets where the goods come from: null leaves the row's source
        /// unset, 0 means the base position, and n above 0 means Betterments[n - 1]. Both indexes
        /// must be valid indexes into Betterments.
        /// </summary>
        public IndentProcessingDialogObjectItem GetOrCreateOrderItem(IndentProcessDialogObjectPosition basePosition, int? bettermentIndex, int? bettermentIndexOfCurrent)
        {
            IndentProcessingDialogObjectItem existingItem = null;

            // Every target, currency and indent field copied onto a new row comes from source. The
            // base position and a betterment both expose these fields through
            // IProcessingItemCreation.
            IProcessingItemCreation source;
            if (bettermentIndex == null)
            {
                source = basePosition;
            }
            else
            {
                source = basePosition.Betterments[bettermentIndex.Value];
            }
            foreach (var item in this)
            {
                // Only Order rows whose first position has no betterments are candidates. Since
                // that count is already zero, the next test passes only when bettermentIndex is
                // null, and the one after always passes. So a row is reused only for the base
                // position, and a betterment request always gets a new row.
                if (item.ProcessingType == IndentProcessingType.Order && item.Positions[0].Betterments.Count == 0) //nur an den Lieferanten die Bestellung
                {
                    if (item.Positions[0].Betterments.Count != 0 || bettermentIndex == null) //aber nur wenn das in diese Zeile will
                    {
                        if (item.Positions[0].Betterments.Count == 0 || bettermentIndex != null) //oder umgekehrt nur wenn das Nachschubkriterium nicht in diese Zeile will
                        {
                            // Stacking needs the same post target, by both id and type, and the
                            // same place of delivery.
                            if (item.PostTargetId == source.PostTargetId && item.PostTargetType == source.PostTargetType)
                            {
                                // For direct dispatch the place of delivery is the source's own
                                // dispatch target. Otherwise the goods go to stock, which rows
                                // record as the source's storage location with type
                                // StorageLocation.
                                if (source.IsDirectDispatch == true)
                                {
                                    if (item.DispatchTargetId == source.DispatchTargetId && item.DispatchTargetType == source.DispatchTargetType)
                                    {
                                        existingItem = item;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (item.DispatchTargetId == source.StorageLocationId && item.DispatchTargetType == PrimaryReferenceType.StorageLocation) //gibt es also schon so eine Bestellposition wird auf diese gestapelt
                                    {
                                        existingItem = item;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (existingItem == null)
            {
                // No row can be stacked onto, so one is built from source. The targets copied here
                // are what later calls compare against when they look for a row to reuse.
                existingItem = IndentProcessingDialogObjectItem.CreateNewObject();
                existingItem.PostTargetId = source.PostTargetId;
                existingItem.PostTargetType = source.PostTargetType;
                existingItem.PostTargetName = source.PostTargetName;
                existingItem.CurrencyFactor = source.CurrencyFactor;
                existingItem.CurrencyShow = source.CurrencyShow;
                existingItem.CurrencyId = source.CurrencyId;
                existingItem.ProcessingType = IndentProcessingType.Order;
                existingItem.IsDirectDispatch = source.IsDirectDispatch;
                existingItem.DeliverToNextStation = source.DeliverToNextStation;
                existingItem.StorageLocationId = source.StorageLocationId;
                existingItem.SupplierIsProductionSupplier = source.SupplierIsProductionSupplier;
                existingItem.IndentCustomerName = source.IndentCustomerName;
                existingItem.IndentNumber = source.IndentNumber;
                existingItem.IndentNumberPrefix = source.IndentNumberPrefix;
                existingItem.IndentNumberSuffix = source.IndentNumberSuffix;
                existingItem.JobReference = source.JobReference;
                existingItem.DeliveryNotice = source.DeliveryNotice;
                existingItem.ContactNotice = source.ContactNotice;
                existingItem.IndentAdministrativeUserId = source.IndentAdministrativeUserId;
                // Direct dispatch keeps the source's dispatch target. Otherwise delivery goes to
                // the source's storage location under the translated name Stock, the same pair the
                // search above matches.
                if (source.IsDirectDispatch)
                {
                    existingItem.DispatchTargetId = source.DispatchTargetId;
                    existingItem.DispatchTargetType = source.DispatchTargetType;
                    existingItem.DispatchTargetName = source.DispatchTargetName;
                }
                else
                {
                    existingItem.DispatchTargetId = source.StorageLocationId;
                    existingItem.DispatchTargetType = PrimaryReferenceType.StorageLocation;
                    existingItem.DispatchTargetName = TranslatorClass.GetLanguageString("Stock");
                }

                // The goods come from the station before the current one. Example:
                // bettermentIndexOfCurrent 0 takes the base position, and 3 takes Betterments[2].
                // A station that dispatches directly supplies its post target; otherwise the goods
                // leave from its storage location.
                if (bettermentIndexOfCurrent.HasValue) //hat einen Vorgänger (Irgendeine Station)
                {
                    if (bettermentIndexOfCurrent.Value == 0) //Vorgänger ist Startstation
                    {
                        if (basePosition.IsDirectDispatch)
                        {
                            existingItem.SourceId = basePosition.PostTargetId;
                            existingItem.SourceType = basePosition.PostTargetType;
                            existingItem.SourceName = basePosition.PostTargetName;
                        }
                        else
                        {
                            existingItem.SourceId = basePosition.StorageLocationId;
                            existingItem.SourceType = PrimaryReferenceType.StorageLocation;
                        }
                    }
                    else //vorgänger ist irgendeiner im Laufzettel
                    {
                        var previousBetterment = basePosition.Betterments[bettermentIndexOfCurrent.Value - 1];
                        if (previousBetterment.IsDirectDispatch)
                        {
                            existingItem.SourceId = previousBetterment.PostTargetId;
                            existingItem.SourceType = previousBetterment.PostTargetType;
                            existingItem.SourceName = previousBetterment.PostTargetName;
                        }
                        else
                        {
                            existingItem.SourceId = previousBetterment.StorageLocationId;
                            existingItem.SourceType = PrimaryReferenceType.StorageLocation;
                        }
                    }
                }

                // The post address comes from the supplier being ordered from, which also supplies
                // the payment modes and the dispatch type. When the post target is the indent, it
                // comes from the indent's tender address instead. This runs before the dispatch
                // block, so an indent dispatch target can replace the supplier's DispatchTypeId.
                if (existingItem.PostTargetType == PrimaryReferenceType.Supplier)
                {
                    var sup = Supplier.GetSupplier(source.PostTargetId);
                    existingItem.Address.PostAddress.SetContent(sup.GetMainAddress(AddressType.PostAddress));
                    foreach (var paymentMode in sup.PaymentModes)
                    {
                        existingItem.OrderPaymentModes.Add(OrderPaymentMode.CreateNewObject(paymentMode));
                    }

                    existingItem.DispatchTypeId = sup.DispatchTypeId;
                }
                else if (existingItem.PostTargetType == PrimaryReferenceType.Indent)
                {
                    var indent = Indent.GetByPrimaryId(source.IndentId);
                    existingItem.Address.PostAddress.SetContent(indent.TenderIndentAddress.PostAddress);
                }

                // The dispatch address depends on where the goods go: the first address owned by
                // the storage location (which must own at least one), the indent's tender dispatch
                // address, or the main dispatch address of the receiving supplier.
                if (existingItem.DispatchTargetType == PrimaryReferenceType.StorageLocation)
                {
                    var dispatchAddresses = AddressList.GetByOwner(PrimaryReferenceType.StorageLocation, existingItem.DispatchTargetId);
                    var dispatchAddress = dispatchAddresses[0];
                    existingItem.Address.DispatchAddress.SetContent(dispatchAddress);
                }
                else if (existingItem.DispatchTargetType == PrimaryReferenceType.Indent)
                {
                    var indent = Indent.GetByPrimaryId(source.IndentId);
                    existingItem.Address.DispatchAddress.SetContent(indent.TenderIndentAddress.DispatchAddress);

                    // When the indent's dispatch type is missing or not positive, the row's value
                    // is cleared. This means a DispatchTypeId taken from the supplier above is not
                    // kept when the goods go to the indent customer.
                    if (indent.DispatchTypeId != null && indent.DispatchTypeId.Value > 0)
                    {
                        existingItem.DispatchTypeId = indent.DispatchTypeId;
                    }
                    else
                    {
                        existingItem.DispatchTypeId = null;
                    }
                    existingItem.DeliveryTermId = indent.DeliveryTermId;
                }
                else if (existingItem.DispatchTargetType == PrimaryReferenceType.Supplier)
                {
                    Supplier sup;
                    // Selects the same station as source and reads its DispatchTargetId through
                    // basePosition.
                    if (bettermentIndex == null)
                    {
                         sup = Supplier.GetSupplier(basePosition.DispatchTargetId);
                    }
                    else
                    {
                         sup = Supplier.GetSupplier(basePosition.Betterments[bettermentIndex.Value].DispatchTargetId);
                    }
                    
                    existingItem.Address.DispatchAddress.SetContent(sup.GetMainAddress(AddressType.DispatchAddress));
                }
                // Appending makes the new row visible to later searches in this list.
                Add(existingItem);
            }
            return existingItem;
        }
        /// <summary>
        /// Returns a DeliveryNote row that sends goods from the station named by bettermentIndex
        /// (null for the base position) to the next station on the route. One is created and
        /// appended when no row can be stacked onto. The next station is Betterments[0] for the
        /// base position, Betterments[i + 1] for betterment i, and the indent customer when there
        /// is no later betterment.
        /// </summary>
        public IndentProcessingDialogObjectItem GetOrCreateDeliveryNoteItem(IndentProcessDialogObjectPosition processPosition, int? bettermentIndex)
        {
            IndentProcessingDialogObjectItem existingItem = null;
            long processPositionId;
            PrimaryReferenceType processPositionType;
            string processPositionName;
            bool processPositionDirectDispatch;
            bool supplierIsProductionSupplier;
            // Loaded only when the goods go to the indent customer or an indent address is needed.
            // It is reused below, so the indent is fetched at most once per call.
            Indent indent = null;
            // The sending station is its post target when it dispatches directly; otherwise it is
            // its storage location under the translated name Stock.
            if (bettermentIndex == null)
            {
                if (processPosition.IsDirectDispatch)
                {
                    processPositionId = processPosition.PostTargetId;
                    processPositionType = processPosition.PostTargetType;
                    processPositionName = processPosition.PostTargetName;
                }
                else
                {
                    processPositionId = processPosition.StorageLocationId;
                    processPositionType = PrimaryReferenceType.StorageLocation;
                    processPositionName = TranslatorClass.GetLanguageString("Stock");
                }

                processPositionDirectDispatch = processPosition.IsDirectDispatch;
            }
            else
            {
                var betterment = processPosition.Betterments[bettermentIndex.Value];
                if (betterment.IsDirectDispatch)
                {
                    processPositionId = betterment.PostTargetId;
                    processPositionType = betterment.PostTargetType;
                    processPositionName = betterment.PostTargetName;
                }
                else
                {
                    processPositionId = betterment.StorageLocationId;
                    processPositionType = PrimaryReferenceType.StorageLocation;
                    processPositionName = TranslatorClass.GetLanguageString("Stock");
                }


                processPositionDirectDispatch = betterment.IsDirectDispatch;
            }

            long dispatchId;
            PrimaryReferenceType dispatchType;
            string dispatchName;
            // Selects the receiving station. Example: with three betterments, bettermentIndex 1
            // sends to Betterments[2], and bettermentIndex 2 sends to the indent customer because
            // Count equals index + 1.
            if (bettermentIndex == null)
            {
                if (processPosition.Betterments.Count == 0) //es gehen also die Positionsmaterialien raus
                {
                    indent = Indent.GetByPrimaryId(processPosition.IndentId);
                    dispatchId = indent.CustomerId;
                    dispatchType = PrimaryReferenceType.Indent;
                    dispatchName = indent.CustomerName;
                    supplierIsProductionSupplier = false;
                    }
                else
                {
                    dispatchId = processPosition.Betterments[0].PostTargetId;
                    dispatchType = PrimaryReferenceType.Supplier;
                    dispatchName = processPosition.Betterments[0].PostTargetName;
                    // The flag copied onto the row describes the receiving supplier, not the
                    // sender.
                    supplierIsProductionSupplier = processPosition.Betterments[0].SupplierIsProductionSupplier;
                }
            }
            else
            {
                if (processPosition.Betterments.Count == bettermentIndex + 1)
                {
                    indent = Indent.GetByPrimaryId(processPosition.IndentId);
                    dispatchId = indent.CustomerId;
                    dispatchType = PrimaryReferenceType.Indent;
                    dispatchName = indent.CustomerName;
                    supplierIsProductionSupplier = false;
                }
                else
                {
                    dispatchId = processPosition.Betterments[bettermentIndex.Value + 1].PostTargetId;
                    dispatchType = PrimaryReferenceType.Supplier;
                    dispatchName = processPosition.Betterments[bettermentIndex.Value + 1].PostTargetName;
                    supplierIsProductionSupplier = processPosition.Betterments[bettermentIndex.Value + 1].SupplierIsProductionSupplier;
                }
            }

            foreach (var item in this)
            {
                // Rows that send to a supplier are never stacked onto, and neither are rows to the
                // customer whose first position has betterments. As a result, a delivery note to a
                // next-station supplier is always a new row.
                if (item.DispatchTargetType == PrimaryReferenceType.Supplier || (item.DispatchTargetType == PrimaryReferenceType.Indent && item.Positions[0].Betterments.Count != 0)) //Position mit unterschiedlichen Anlagen wird nicht gestapelt
                {
                    continue;
                }
                // Any other row is reused only if it is a delivery note with the same sending and
                // receiving targets, both by id and type.
                if (item.ProcessingType == IndentProcessingType.DeliveryNote && item.DispatchTargetId == dispatchId && item.DispatchTargetType == dispatchType && item.PostTargetId == processPositionId && item.PostTargetType == processPositionType)
                {
                    existingItem = item;
                    break;
                }
            }

            if (existingItem == null)
            {
                existingItem = IndentProcessingDialogObjectItem.CreateNewObject();
                existingItem.ProcessingType = IndentProcessingType.DeliveryNote;
                existingItem.IsDirectDispatch = processPositionDirectDispatch;
                existingItem.SupplierIsProductionSupplier = supplierIsProductionSupplier;
                existingItem.DeliverToNextStation = processPosition.DeliverToNextStation;
                // StorageLocationId is taken from the base position even when a betterment is the
                // sender.
                existingItem.StorageLocationId = processPosition.StorageLocationId;
                existingItem.PostTargetId = processPositionId;
                existingItem.PostTargetType = processPositionType;
                existingItem.PostTargetName = processPositionName;
                existingItem.DispatchTargetId = dispatchId;
                existingItem.DispatchTargetType = dispatchType;
                existingItem.DispatchTargetName = dispatchName;

                // The post address follows the sender type: the supplier's main post address
                // (which also sets its dispatch type), the indent's tender post address, or the
                // stock location's address. The dispatch block runs afterwards and may replace
                // DispatchTypeId.
                if (existingItem.PostTargetType == PrimaryReferenceType.Supplier)
                {
                    var sup = Supplier.GetSupplier(existingItem.PostTargetId);
                    existingItem.Address.PostAddress.SetContent(sup.GetMainAddress(AddressType.PostAddress));
                    existingItem.DispatchTypeId = sup.DispatchTypeId;
                }
                else if (existingItem.PostTargetType == PrimaryReferenceType.Indent)
                {
                    if (indent == null)
                    {
                        indent = Indent.GetByPrimaryId(processPosition.IndentId);
                    }

                    existingItem.Address.PostAddress.SetContent(indent.TenderIndentAddress.PostAddress);
                }
                else if (existingItem.PostTargetType == PrimaryReferenceType.StorageLocation)
                {
                    // A stock post address is the first address of the post target stock location.
                    // The location must own at least one address.
                    var addList = AddressList.GetByOwner(PrimaryReferenceType.StorageLocation, existingItem.PostTargetId);
                    existingItem.Address.PostAddress.SetContent(addList[0]);
                }

                if (existingItem.DispatchTargetType == PrimaryReferenceType.StorageLocation)
                {
                    var addList = AddressList.GetByOwner(PrimaryReferenceType.StorageLocation, existingItem.StorageLocationId);
                    existingItem.Address.DispatchAddress.SetContent(addList[0]);
                    existingItem.DispatchTargetName = TranslatorClass.GetLanguageString("Stock");
                }
                else if (existingItem.DispatchTargetType == PrimaryReferenceType.Indent)
                {
                    // Goods going to the indent customer get the indent's tender dispatch address
                    // and delivery term. They also get its dispatch type when it is positive;
                    // otherwise the dispatch type is cleared.
                    if (indent == null)
                    {
                        indent = Indent.GetByPrimaryId(processPosition.IndentId);
                    }
                    existingItem.Address.DispatchAddress.SetContent(indent.TenderIndentAddress.DispatchAddress);
                    existingItem.DispatchTargetId = indent.CustomerId;
                    if (indent.DispatchTypeId != null && indent.DispatchTypeId.Value > 0)
                    {
                        existingItem.DispatchTypeId = indent.DispatchTypeId;
                    }
                    else
                    {
                        existingItem.DispatchTypeId = null;
                    }
                    existingItem.DeliveryTermId = indent.DeliveryTermId;
                }
                else if (existingItem.DispatchTargetType == PrimaryReferenceType.Supplier)
                {
                    // A supplier that is the next station receives the goods at its main dispatch
                    // address.
                    var sup = Supplier.GetSupplier(existingItem.DispatchTargetId);
                    existingItem.Address.DispatchAddress.SetContent(sup.GetMainAddress(AddressType.DispatchAddress));
                }
                // Appended so that a later search can find the row, subject to the skip rule
                // above.
                Add(existingItem);
            }
            return existingItem;
        }
        /// <summary>
        /// Linear search by IndentProcessingDialogObjectItemId. It returns the first matching row,
        /// or null when no row has that id.
        /// </summary>
        public IndentProcessingDialogObjectItem GetItem(long itemId)
        {
            foreach (var item in this)
            {
                if (item.IndentProcessingDialogObjectItemId == itemId)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Called on the BindingList add-new path, for example when a grid adds a new row. It
        /// creates a blank row through the same factory the GetOrCreate methods use, adds it and
        /// returns it. The row gets none of the target, address or currency values those methods
        /// fill in.
        /// </summary>
        protected override object AddNewCore()
        {
            var result = IndentProcessingDialogObjectItem.CreateNewObject();
            Add(result);
            return result;
        }
        public IndentProcessingDialogObjectItemCollection()
        {
        }
    }
} 
