/*
 * Keeps each packing position's free stock quantity in step with the removal quantities entered in
 * the list. A RemovalQuantity change on any item runs UpdateFreeQuantities for that item. That
 * method gives production and expense articles no free quantity and betterment items their
 * packable quantity. Otherwise it recalculates every position sharing the item's
 * LinkArticleColorSizeId by one of two strategies, chosen by a settings flag read once and cached.
 * FreeStockQuantity writes do not trigger recalculation, so these updates cause no loop.
 */
using System;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

namespace Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection
{
    [Serializable()]
    public class DeliveryCorrectionPackingPositionList : BusinessBindingListBase<DeliveryCorrectionPackingPositionList, DeliveryCorrectionPackingPositionItem>
    {
        #region PromotionalOfficeSettings

        /// <summary>
        /// The flag stays null until the first recalculation that needs it; after that the setting
        /// is not read again for this list instance.
        /// </summary>
        private bool? _futureStockRotationBlocksReservation;

        #endregion

        #region Create()

        public static DeliveryCorrectionPackingPositionList CreateNew()
        {
            return DataPortal.CreateChild<DeliveryCorrectionPackingPositionList>();
        }

        #endregion

        #region Behaviours on changes

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            // Events that carry no property change are ignored.
            if (e.PropertyChangedArgs == null)
            {
                return;
            }

            HandleRemovalQuantityChange(e);
        }

        private void HandleRemovalQuantityChange(ChildChangedEventArgs e)
        {
            if (e.PropertyChangedArgs.PropertyName != "RemovalQuantity")
            {
                return;
            }

            var editedItem = e.ChildObject as DeliveryCorrectionPackingPositionItem;
            if (editedItem == null)
            {
                return;
            }

            UpdateFreeQuantities(editedItem);
        }

        public void UpdateFreeQuantities()
        {
            foreach (DeliveryCorrectionPackingPositionItem item in this)
            {
                UpdateFreeQuantities(item);
            }
        }

        public void UpdateFreeQuantities(DeliveryCorrectionPackingPositionItem editedItem)
        {
            // These early returns also skip the settings lookup, so production, expense and
            // betterment items never read the flag.
            if (editedItem.IsProductionArticle || editedItem.IsExpense)
            {
                editedItem.FreeStockQuantity = null;
                return;
            }
            if (editedItem.HasBetterment)
            {
                editedItem.FreeStockQuantity = editedItem.QuantityPackable;
                return;
            }

            if (_futureStockRotationBlocksReservation == null)
            {
                var settings = POSettings.GetSettingObject(false);
                _futureStockRotationBlocksReservation = settings.GetSettingBool("IndentSettings", "FutureStockRotationBlocksReservation");
            }

            if (_futureStockRotationBlocksReservation.Value)
            {
                CorrectFreeQuantityWithFutureStockRotationBlocking(editedItem);
            }
            else
            {
                CorrectFreeQuantityWithoutFutureStockRotationBlocking(editedItem);
            }
        }

        /// <summary>
        /// For each position of the same variant, its future stock rotation is fetched. For every
        /// other such position, the quantity it still leaves in place (packable minus removal) is
        /// moved forward to that position's early delivery date. Free quantity is then packable
        /// plus what the rotation reports as available today at this position's date, minus its
        /// removal. Example: packable 10, removal 4 and 3 available gives 9.
        /// </summary>
        private void CorrectFreeQuantityWithFutureStockRotationBlocking(DeliveryCorrectionPackingPositionItem editedItem)
        {
            foreach (var outerItem in this)
            {
                if (outerItem.LinkArticleColorSizeId != editedItem.LinkArticleColorSizeId)
                {
                    continue;
                }
                var rotInfoCollection = IndentFactory.GetFutureStockRotationInfoCollection(outerItem.ArticleId, outerItem.LinkArticleColorSizeId, outerItem.StorageLocationId, -1L);
                foreach (var innerItem in this)
                {
                    // The outer position itself is excluded, so only other positions' leftover
                    // quantities are moved forward.
                    if (outerItem.LinkArticleColorSizeId != innerItem.LinkArticleColorSizeId || 
                        innerItem.IndentPositionId == outerItem.IndentPositionId)
                    {
                        continue;
                    }

                    // Block that amount of quantity as available earlier
                    var totalEarlyRemoval = innerItem.QuantityPackable - innerItem.RemovalQuantity;
                    rotInfoCollection.MoveIndentQuantityToNow(innerItem.IndentPositionEarlyDeliveryDate, totalEarlyRemoval);
                }
                var availableQuantity = rotInfoCollection.GetQuantityAvailableTodayForPositionWithDate(outerItem.IndentPositionEarlyDeliveryDate);
                outerItem.FreeStockQuantity = outerItem.QuantityPackable + availableQuantity - outerItem.RemovalQuantity;  
            }
        }

        /// <summary>
        /// Removal minus packable is summed over all positions of the same variant, and that total
        /// is subtracted from each one's original free quantity. Example: packable 10 and 5 with
        /// removals 4 and 5 give deltas -6 and 0, a total of -6, so each free quantity rises by 6
        /// over its original.
        /// </summary>
        private void CorrectFreeQuantityWithoutFutureStockRotationBlocking(DeliveryCorrectionPackingPositionItem editedItem)
        {
            Quantity totalDelta = null;
            foreach (var item in this)
            {
                if (item.LinkArticleColorSizeId != editedItem.LinkArticleColorSizeId)
                {
                    continue;
                }
                // The sum starts from null and accumulates through Quantity.SaveSum. Both loops
                // share the same filter, so when nothing matches, no assignment happens.
                totalDelta = Quantity.SaveSum(totalDelta, item.RemovalQuantity - item.QuantityPackable);
            }
            foreach (var item in this)
            {
                if (item.LinkArticleColorSizeId != editedItem.LinkArticleColorSizeId)
                {
                    continue;
                }
                // Every matching item, not only the edited one, is rewritten with the same total.
                item.FreeStockQuantity = item.FreeStockQuantityOriginal - totalDelta;
            }
        }

        #endregion
    }
}
