/*
 * Holds the reservation items of one indent and keeps their free-storage figures consistent. After
 * BindEventHandler, a change to QuantityReservatedNew on any item recomputes QuantityFreeOnStorage
 * for every item sharing that item's LinkArticleColorSizeId. FutureStockRotationBlocksReservation
 * selects the strategy: one re-reads future stock rotation data per item, the other subtracts
 * summed reservation changes from a stored baseline. Both flags and StorageLocationId must be set
 * before reservations change, and items must already be in the list when BindEventHandler is
 * called.
 */
using System;
using System.ComponentModel;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// Child items of this list are Indent Items of the Indentpositions
    /// </summary>
    [Serializable()]
    public class NewIndentReservationList : DisposableBusinessListBase<NewIndentReservationList, NewIndentReservationItem>
    {
        #region Business Methods

        public long IndentId { get; set; }

        /// <summary>
        /// Write-only settings read by the recalculation below.
        /// </summary>
        public bool FutureStockRotationBlocksReservation { private get; set; }

        public int StorageLocationId { private get; set; }
       
        #endregion

        #region Factory Methods


        #endregion

        #region Data Access

        #endregion

        #region Event Handling

        /// <summary>
        /// Subscribes only the items present now; items added later get no handler, and each
        /// further call adds another subscription per item.
        /// </summary>
        internal void BindEventHandler()
        {
            foreach (NewIndentReservationItem item in this)
            {
                item.PropertyChanged += item_PropertyChanged;
            }
        }

        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "QuantityReservatedNew")
            {
                NewIndentReservationItem editedItem = sender as NewIndentReservationItem;
                if (editedItem == null) return;

                if (this.FutureStockRotationBlocksReservation)
                {
                    CorrectFreeQuantityWithFutureStockRotationBlocking(editedItem);
                }
                else
                {
                    CorrectFreeQuantityWithoutFutureStockRotationBlocking(editedItem);
                }
            }
        }

        /// <summary>
        /// Every item of the edited variant gets fresh rotation info through IndentFactory, one
        /// lookup per item.
        /// </summary>
        private void CorrectFreeQuantityWithFutureStockRotationBlocking(NewIndentReservationItem editedItem)
        {
            foreach (NewIndentReservationItem item in this)
            {
                if (item.LinkArticleColorSizeId == editedItem.LinkArticleColorSizeId)
                {
                    FutureStockRotationInfoCollection unknown = IndentFactory.GetFutureStockRotationInfoCollection(item.ArticleId, item.LinkArticleColorSizeId, StorageLocationId, -1);

                    // Each sibling's change since load (new minus old) is moved to today at that
                    // sibling's early delivery date. The item itself is skipped because its own
                    // new reservation is subtracted directly below.
                    foreach (NewIndentReservationItem itemRelease in this)
                    {
                        if (item.LinkArticleColorSizeId == itemRelease.LinkArticleColorSizeId)
                        {
                            if (itemRelease.IndentPositionId != item.IndentPositionId)
                            {
                                Quantity toBeReleased = itemRelease.QuantityReservatedNew - itemRelease.QuantityReservatedOld;
                                unknown.MoveIndentQuantityToNow(itemRelease.IndentPositionEarlyDeliveryDate, toBeReleased);
                            }
                        }
                    }

                    Quantity availableOnStock = unknown.GetQuantityAvailableTodayForPositionWithDate(item.IndentPositionEarlyDeliveryDate);
                    // Example: old reservation 5, 20 available today and new reservation 8 give 5
                    // + 20 - 8 = 17 free.
                    item.QuantityFreeOnStorage = item.QuantityReservatedOld + availableOnStock - item.QuantityReservatedNew;
                }
            }
        }

        /// <summary>
        /// Sums every same-variant item's change, new minus old, including the edited item, then
        /// subtracts that sum from each item's stored original free quantity.
        /// </summary>
        private void CorrectFreeQuantityWithoutFutureStockRotationBlocking(NewIndentReservationItem editedItem)
        {
            // Starts at null rather than a zero Quantity and takes the first change as the initial
            // value. The edited item belongs to the group, so the sum is set before the second
            // loop uses it.
            Quantity increaseReservation = null;

            foreach (NewIndentReservationItem newValue in this)
            {
                if (newValue.LinkArticleColorSizeId == editedItem.LinkArticleColorSizeId)
                {
                    if (increaseReservation == null)
                    {
                        increaseReservation = newValue.QuantityReservatedNew - newValue.QuantityReservatedOld;
                    }
                    else
                    {
                        increaseReservation += newValue.QuantityReservatedNew - newValue.QuantityReservatedOld;
                    }
                }
            }

            foreach (NewIndentReservationItem item in this)
            {
                if (item.LinkArticleColorSizeId == editedItem.LinkArticleColorSizeId)
                {
                    // Example: an original free quantity of 50 and changes of +5 and -2 leave 47
                    // free for every item of the variant.
                    item.QuantityFreeOnStorage = item.QuantityFreeOnStorageOriginal - increaseReservation;
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first match, or null when no item has that position id.
        /// </summary>
        public NewIndentReservationItem GetItemByIndentPositionId(long indentPositionId)
        {
            foreach (NewIndentReservationItem item in this)
            {
                if (item.IndentPositionId == indentPositionId) return item;
            }

            return null;
        }
        #endregion
    }
}
