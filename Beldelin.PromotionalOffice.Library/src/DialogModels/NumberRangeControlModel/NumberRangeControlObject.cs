/*
 * Loads every stored number range into an editable dialog model, lets the user edit it, and writes
 * the edits back. GetObject runs DataPortal_Fetch, which turns each NumberRangeItem into a
 * NumberRangeControlRangesItem and copies four counters of the default range into flat properties.
 * DataPortal_Update reads the stored list again and applies deletions, additions, names and
 * counter links to it, then saves it in one call. A per-type document counter either keeps its own
 * last number or points at another range's counter of the same type. OnChildChanged repoints links
 * to a deleted range at the default range, and the two selection methods build pick lists for
 * those links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Library.Models.AdminstrationManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.NumberRangeControlModel
{
    [Serializable]
    public class NumberRangeControlObject : BusinessBase<NumberRangeControlObject>
    {
        #region Business Methods
        #region properties

        /// <summary>
        /// Last-used number of the default range's Customer counter. It is read in DataPortal_Fetch
        /// and written back to that counter in DataPortal_Update.
        /// </summary>
        private static readonly PropertyInfo<long> DebitorNumberProperty = RegisterProperty<long>(p => p.DebitorNumber);

        public long DebitorNumber
        {
            get { return GetProperty(DebitorNumberProperty); }
            set { SetProperty(DebitorNumberProperty, value); }
        }

        /// <summary>
        /// Last-used number of the default range's Supplier counter, loaded and saved the same way
        /// as DebitorNumber.
        /// </summary>
        private static readonly PropertyInfo<long> CreditorNumberProperty = RegisterProperty<long>(p => p.CreditorNumber);

        public long CreditorNumber
        {
            get { return GetProperty(CreditorNumberProperty); }
            set { SetProperty(CreditorNumberProperty, value); }
        }
        /// <summary>
        /// Last-used number of the default range's PurchaseOrder counter, loaded and saved the same
        /// way as DebitorNumber.
        /// </summary>
        private static readonly PropertyInfo<long> PurchaseOrderNumberProperty = RegisterProperty<long>(p => p.PurchaseOrderNumber);

        public long PurchaseOrderNumber
        {
            get { return GetProperty(PurchaseOrderNumberProperty); }
            set { SetProperty(PurchaseOrderNumberProperty, value); }
        }
        #endregion

        #region Child properties
        /// <summary>
        /// Holds one editable entry per stored range, in the stored list's order. Its deleted items
        /// drive both the removal step of DataPortal_Update and the link repair in OnChildChanged.
        /// </summary>
        private static readonly PropertyInfo<NumberRangeControlRangesList> NumberRangesProperty = RegisterProperty<NumberRangeControlRangesList>(p => p.NumberRanges);

        public NumberRangeControlRangesList NumberRanges
        {
            get { return GetProperty(NumberRangesProperty); }
            set { SetProperty(NumberRangesProperty, value); }
        }

        /// <summary>
        /// Last-used number of the default range's StorageArea counter, loaded and saved the same
        /// way as DebitorNumber.
        /// </summary>
        private static readonly PropertyInfo<long> StorageAreaNumberProperty = RegisterProperty<long>(p => p.StorageAreaNumber);

        public long StorageAreaNumber
        {
            get { return GetProperty(StorageAreaNumberProperty); }
            set { SetProperty(StorageAreaNumberProperty, value); }
        }

        #endregion


        #endregion

        #region factory methods

        /// <summary>
        /// Goes through the CSLA data portal, which creates the object and runs DataPortal_Fetch,
        /// so the result reflects the currently stored ranges.
        /// </summary>
        public static NumberRangeControlObject GetObject()
        {
            return DataPortal.Fetch<NumberRangeControlObject>();
        }


        #endregion

        #region data access
        /// <summary>
        /// RunLocal keeps the fetch on the calling side instead of sending it to a remote data
        /// portal server.
        /// </summary>
        [RunLocal]
        protected void DataPortal_Fetch()
        {
            NumberRanges = NumberRangeControlRangesList.CreateList();
            NumberRangeList list = NumberRangeList.GetList();
            // The first pass maps every counter id to the id of the range that owns it, across all
            // ranges. Each entry's Fetch below can then find counters that belong to ranges later
            // in the list. Dictionary.Add throws if two counters share an id.
            Dictionary<Guid,Guid> dictionary = new Dictionary<Guid, Guid>();
            foreach (NumberRangeItem item in list)
            {
                foreach (var counter in item.NumberRangeCounters)
                {
                    dictionary.Add(counter.NumberRangeCounterId, item.NumberRangeId);
                }
            }

            foreach (NumberRangeItem item in list)
            {
                // Each entry is built from the stored range plus the full counter-to-range map and
                // is added in stored order.
                var rangeItem = NumberRangeControlRangesItem.Fetch(item,dictionary);
                NumberRanges.Add(rangeItem);
                // Only the default range fills the four flat properties. LastUsedNumber.Value
                // throws if that counter holds no number.
                if (item.IsDefault)
                {
                    foreach (var counter in item.NumberRangeCounters)
                    {
                        switch (counter.CounterType)
                        {
                            case NumberRangeCounterTypeEnum.Supplier:
                                CreditorNumber = counter.LastUsedNumber.Value;
                                break;
                            case NumberRangeCounterTypeEnum.StorageArea:
                                StorageAreaNumber = counter.LastUsedNumber.Value;
                                break;
                            case NumberRangeCounterTypeEnum.Customer:
                                DebitorNumber = counter.LastUsedNumber.Value;
                                break;
                            case NumberRangeCounterTypeEnum.PurchaseOrder:
                                PurchaseOrderNumber = counter.LastUsedNumber.Value;
                                break;
                            // CreditNote and SalesOrder are skipped here. Offer, PackingList,
                            // DeliveryNote and Invoice have no case, so they are skipped as well.
                            case NumberRangeCounterTypeEnum.CreditNote:
                            case NumberRangeCounterTypeEnum.SalesOrder:
                                break;
                                
                        }
                    }
                }
            }


        }


        /// <summary>
        /// Reloads the stored list and replays the dialog's state onto it in three passes whose
        /// order matters: deletions first, then new ranges, then names and counters.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Update()
        {
            NumberRangeList list = NumberRangeList.GetList();
            // Removed ranges are dropped first, so the later passes never touch them.
            List<Guid> deleted = NumberRanges.GetDeletedRangeIds();
            foreach (var id in deleted)
            {
                var deletedItem = list.GetItemById(id);
                list.Remove(deletedItem);
            }


            // Every new range must exist in the stored list before the third pass. Any range may
            // link a counter to a range that appears after it, and GetItemById must be able to
            // find both.
            foreach (var item in NumberRanges)
            {
                if (item.IsNew)
                {
                    var newItem = list.AddNew();
                    newItem.NumberRangeId = item.NumberRangeId;
                }
            }

            foreach (var item in NumberRanges)
            {
                NumberRangeItem rangeItem = list.GetItemById(item.NumberRangeId);

                rangeItem.Name = item.Name;

                // The default range keeps its own numbers for Supplier, StorageArea, Customer and
                // PurchaseOrder. Every other range gets these four counters linked to the default
                // range's counters, so these types resolve to the default range.
                if (item.NumberRangeId == NumberRangeList.DefaultNumberRangeId)
                {
                    var defCounter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.Supplier);
                    defCounter.LastUsedNumber = CreditorNumber;

                    defCounter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.StorageArea);
                    defCounter.LastUsedNumber = StorageAreaNumber;

                    defCounter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.Customer);
                    defCounter.LastUsedNumber = DebitorNumber;

                    defCounter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.PurchaseOrder);
                    defCounter.LastUsedNumber = PurchaseOrderNumber;
                }
                else
                {
                    // The default range's counter ids become the link targets for this range's
                    // four counters. The counters' own LastUsedNumber values are left as they are.
                    var defRange = list.GetItemById(NumberRangeList.DefaultNumberRangeId);

                    var thisCounter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.Supplier);
                    var defCounter = defRange.GetCounter(NumberRangeCounterTypeEnum.Supplier);
                    thisCounter.UseOtherRangeId = defCounter.NumberRangeCounterId;

                    thisCounter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.StorageArea);
                    defCounter = defRange.GetCounter(NumberRangeCounterTypeEnum.StorageArea);
                    thisCounter.UseOtherRangeId = defCounter.NumberRangeCounterId;

                    thisCounter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.Customer);
                    defCounter = defRange.GetCounter(NumberRangeCounterTypeEnum.Customer);
                    thisCounter.UseOtherRangeId = defCounter.NumberRangeCounterId;

                    thisCounter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.PurchaseOrder);
                    defCounter = defRange.GetCounter(NumberRangeCounterTypeEnum.PurchaseOrder);
                    thisCounter.UseOtherRangeId = defCounter.NumberRangeCounterId;

                }


                // For each document type, choosing another range links this counter to that
                // range's counter of the same type and clears its own number. Otherwise the link
                // is cleared and the entered number is stored. The same pattern repeats for the
                // next four types.
                var counter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.Offer);
                if (item.OfferNumberUseOtherRange != null)
                {
                    var otherItem = list.GetItemById(item.OfferNumberUseOtherRange.Value);
                    var otherCounter = otherItem.GetCounter(NumberRangeCounterTypeEnum.Offer);
                    counter.UseOtherRangeId = otherCounter.NumberRangeCounterId;
                    counter.LastUsedNumber = null;
                }
                else
                {
                    counter.UseOtherRangeId = null;
                    counter.LastUsedNumber = item.OfferNumber;
                }

                counter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.SalesOrder);
                if (item.SalesOrderNumberUseOtherRange != null)
                {
                    var otherItem = list.GetItemById(item.SalesOrderNumberUseOtherRange.Value);
                    var otherCounter = otherItem.GetCounter(NumberRangeCounterTypeEnum.SalesOrder);
                    counter.UseOtherRangeId = otherCounter.NumberRangeCounterId;
                    counter.LastUsedNumber = null;
                }
                else
                {
                    counter.UseOtherRangeId = null;
                    counter.LastUsedNumber = item.SalesOrderNumber;
                }

                counter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.PackingList);
                if (item.PackingListNumberUseOtherRange != null)
                {
                    var otherItem = list.GetItemById(item.PackingListNumberUseOtherRange.Value);
                    var otherCounter = otherItem.GetCounter(NumberRangeCounterTypeEnum.PackingList);
                    counter.UseOtherRangeId = otherCounter.NumberRangeCounterId;
                    counter.LastUsedNumber = null;
                }
                else
                {
                    counter.UseOtherRangeId = null;
                    counter.LastUsedNumber = item.PackingListNumber;
                }

                counter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.DeliveryNote);
                if (item.DeliveryNoteNumberUseOtherRange != null)
                {
                    var otherItem = list.GetItemById(item.DeliveryNoteNumberUseOtherRange.Value);
                    var otherCounter = otherItem.GetCounter(NumberRangeCounterTypeEnum.DeliveryNote);
                    counter.UseOtherRangeId = otherCounter.NumberRangeCounterId;
                    counter.LastUsedNumber = null;
                }
                else
                {
                    counter.UseOtherRangeId = null;
                    counter.LastUsedNumber = item.DeliveryNoteNumber;
                }

                counter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.Invoice);
                if (item.InvoiceNumberUseOtherRange != null)
                {
                    var otherItem = list.GetItemById(item.InvoiceNumberUseOtherRange.Value);
                    var otherCounter = otherItem.GetCounter(NumberRangeCounterTypeEnum.Invoice);
                    counter.UseOtherRangeId = otherCounter.NumberRangeCounterId;
                    counter.LastUsedNumber = null;
                }
                else
                {
                    counter.UseOtherRangeId = null;
                    counter.LastUsedNumber = item.InvoiceNumber;
                }
                // Credit notes can share the invoice sequence. This step must run after the
                // invoice counter is set above, because it reads that counter's new link. If the
                // invoice counter links elsewhere, the credit note links to that same target;
                // otherwise it links to the invoice counter itself. Example: range B's invoices
                // use range A, so B's credit notes link to A's invoice counter, not to B's.
                counter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.CreditNote);
                if (item.CreditNoteUseInvoiceNumber)
                {
                    var invoiceCounter = rangeItem.GetCounter(NumberRangeCounterTypeEnum.Invoice);
                    if (invoiceCounter.UseOtherRangeId != null)
                    {
                        counter.UseOtherRangeId = invoiceCounter.UseOtherRangeId;
                    }
                    else
                    {
                        counter.UseOtherRangeId = invoiceCounter.NumberRangeCounterId;
                    }
                    counter.LastUsedNumber = null;
                }
                else
                {
                    counter.UseOtherRangeId = null;
                    counter.LastUsedNumber = item.CreditNoteNumber;
                }
                
            }
            // All removals, additions and counter changes are persisted together by this single
            // save.
            list.Save();
        }

        #endregion

        /// <summary>
        /// Builds the choices for linking one document type to another range. Only ranges whose own
        /// number for that type has a value are listed. Types without a case, such as Supplier or
        /// Customer, return an empty list.
        /// </summary>
        public OtherNumberRangeSelectionList GetOtherNumberRangeSelectionList(NumberRangeCounterTypeEnum type)
        {
            OtherNumberRangeSelectionList list = OtherNumberRangeSelectionList.CreateList();
            foreach (var numberRangeControlRangesItem in NumberRanges)
            {
                switch (type)
                {
                    case NumberRangeCounterTypeEnum.Offer:
                        if(numberRangeControlRangesItem.OfferNumber!=null)
                            list.Add(OtherNumberRangeSelectionItem.Create(numberRangeControlRangesItem.NumberRangeId,numberRangeControlRangesItem.Name));
                        break;
                    case NumberRangeCounterTypeEnum.SalesOrder:
                        if (numberRangeControlRangesItem.SalesOrderNumber != null)
                            list.Add(OtherNumberRangeSelectionItem.Create(numberRangeControlRangesItem.NumberRangeId, numberRangeControlRangesItem.Name));
                        break;
                    case NumberRangeCounterTypeEnum.PackingList:
                        if (numberRangeControlRangesItem.PackingListNumber != null)
                            list.Add(OtherNumberRangeSelectionItem.Create(numberRangeControlRangesItem.NumberRangeId, numberRangeControlRangesItem.Name));
                        break;
                    case NumberRangeCounterTypeEnum.DeliveryNote:
                        if (numberRangeControlRangesItem.DeliveryNoteNumber != null)
                            list.Add(OtherNumberRangeSelectionItem.Create(numberRangeControlRangesItem.NumberRangeId, numberRangeControlRangesItem.Name));
                        break;
                    case NumberRangeCounterTypeEnum.Invoice:
                        if (numberRangeControlRangesItem.InvoiceNumber != null)
                            list.Add(OtherNumberRangeSelectionItem.Create(numberRangeControlRangesItem.NumberRangeId, numberRangeControlRangesItem.Name));
                        break;
                    case NumberRangeCounterTypeEnum.CreditNote:
                        if (numberRangeControlRangesItem.CreditNoteNumber != null)
                            list.Add(OtherNumberRangeSelectionItem.Create(numberRangeControlRangesItem.NumberRangeId, numberRangeControlRangesItem.Name));
                        break;
                }
            }
            return list;
        }

        /// <summary>
        /// Lists every range in NumberRanges order, without filtering by counter type.
        /// </summary>
        public OtherNumberRangeSelectionList GetSelectionList()
        {
            OtherNumberRangeSelectionList list = OtherNumberRangeSelectionList.CreateList();
            foreach (var item in NumberRanges)
            {
                list.Add(OtherNumberRangeSelectionItem.Create(item.NumberRangeId,item.Name));
            }
            return list;
        }

        /// <summary>
        /// After a list item is deleted, any Offer, SalesOrder, PackingList, DeliveryNote or
        /// Invoice link that names a deleted range is set to the default range id. This lets
        /// DataPortal_Update still find a link target.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            // Property changes inside a child arrive without list change arguments and need no
            // repair.
            if (e.ListChangedArgs == null)
                return;

            if (e.ListChangedArgs.ListChangedType == ListChangedType.ItemDeleted)
            {
                // All deleted ids are scanned each time, not only the newest one. Links already
                // repaired no longer match, so repeating the scan is harmless.
                var deletedIds = NumberRanges.GetDeletedRangeIds();
                foreach (var deletedId in deletedIds)
                {
                    foreach (var item in NumberRanges)
                    {
                        if (item.DeliveryNoteNumberUseOtherRange == deletedId)
                        {
                            item.DeliveryNoteNumberUseOtherRange = NumberRangeList.DefaultNumberRangeId;
                        }
                        if (item.InvoiceNumberUseOtherRange == deletedId)
                        {
                            item.InvoiceNumberUseOtherRange = NumberRangeList.DefaultNumberRangeId;
                        }
                        if (item.OfferNumberUseOtherRange == deletedId)
                        {
                            item.OfferNumberUseOtherRange = NumberRangeList.DefaultNumberRangeId;
                        }
                        if (item.PackingListNumberUseOtherRange == deletedId)
                        {
                            item.PackingListNumberUseOtherRange = NumberRangeList.DefaultNumberRangeId;
                        }
                        if (item.SalesOrderNumberUseOtherRange == deletedId)
                        {
                            item.SalesOrderNumberUseOtherRange = NumberRangeList.DefaultNumberRangeId;
                        }
                    }
                }
            }
        }
    }
}
