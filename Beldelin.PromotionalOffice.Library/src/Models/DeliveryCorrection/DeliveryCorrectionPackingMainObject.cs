/*
 * Holds an indent id and a lazily created child list of packing positions, and keeps delivery
 * quantities consistent down a tree of positions. When a production-article position's
 * DeliveryQuantity changes, the change handler rewrites DeliveryQuantity on every position whose
 * RootId points at the changed one. It then recurses into their children and sets or clears the
 * removal lock on positions with betterment. A flag field stops the handler from reacting to the
 * writes it makes itself.
 */
using System;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection
{
    [Serializable()]
    // ReSharper disable once ClassCanBeSealed.Global
    public class DeliveryCorrectionPackingMainObject : DisposableBusinessBase<DeliveryCorrectionPackingMainObject>
    {
        #region Attributes
        private static readonly PropertyInfo<DeliveryCorrectionPackingPositionList> DeliveryCorrectionPackingPositionsProperty =
            RegisterProperty<DeliveryCorrectionPackingPositionList>(p => p.DeliveryCorrectionPackingPositions, RelationshipTypes.Child);

        public DeliveryCorrectionPackingPositionList DeliveryCorrectionPackingPositions
        {
            get { 
                // The list is created empty on first read, so callers never get null and need no
                // explicit initialisation before adding positions.
                if (!FieldManager.FieldExists(DeliveryCorrectionPackingPositionsProperty))
                {
                    LoadProperty(DeliveryCorrectionPackingPositionsProperty, DeliveryCorrectionPackingPositionList.CreateNew());
                }
                return GetProperty(DeliveryCorrectionPackingPositionsProperty);
            }
        }

        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); }
            set { SetProperty(IndentIdProperty, value); }
        }

        public static DeliveryCorrectionPackingMainObject Create()
        {
            return DataPortal.Create<DeliveryCorrectionPackingMainObject>();
        }

        /// <summary>
        /// This flag is true only while the change handler runs. The DeliveryQuantity writes in
        /// SetChildDeliveryQuantity raise child-changed events back into OnChildChanged, and the
        /// flag makes those nested calls return early instead of cascading again.
        /// </summary>
        private bool childQuantityRunning;

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            if (childQuantityRunning)
            {
                return;
            }
            childQuantityRunning = true;
            if (e.PropertyChangedArgs != null && e.PropertyChangedArgs.PropertyName == "DeliveryQuantity" && e.ChildObject is DeliveryCorrectionPackingPositionItem)
            {
                var item = e.ChildObject as DeliveryCorrectionPackingPositionItem;
                if (item.IsProductionArticle)
                {
                    // Passing true when the new delivery quantity equals the rest quantity makes
                    // every betterment position in the subtree remove all it can pack.
                    SetChildDeliveryQuantity(item.IndentPositionId, item.DeliveryQuantity, item.DeliveryQuantity == item.IndentRestQuantity);
                }
            }
            childQuantityRunning = false;
        }

        /// <summary>
        /// Positions are matched by RootId against the parent's IndentPositionId, and those without
        /// a RootId are skipped. Each match gets a quantity derived from the parent's and then
        /// becomes the parent for its own children, so every recursive call scans the whole list
        /// again.
        /// </summary>
        private void SetChildDeliveryQuantity(Int64 parentId, Quantity deliveryQuantity, bool isCompleteRestQuantity)
        {
            foreach (DeliveryCorrectionPackingPositionItem item in DeliveryCorrectionPackingPositions)
            {
                if (item.RootId == null)
                {
                    continue;
                }

                if (item.RootId.Value == parentId)
                {
                    item.DeliveryQuantity = DeliveryCorrectionPackingPositionItem.GetChildQuantityForParentQuantity(item, deliveryQuantity);
                    // A complete rest delivery gives betterment positions their full packable
                    // quantity as removal and locks it. In every other case the lock is lifted, so
                    // a lock set by an earlier complete delivery is cleared.
                    if (isCompleteRestQuantity && item.HasBetterment)
                    {
                        item.RemovalQuantity = item.QuantityPackable;
                        item.RemovalQuantityBlocked = true;
                    }
                    else
                    {
                        item.RemovalQuantityBlocked = false;
                    }
                    // The child's newly computed quantity, not the root's, drives its own
                    // children, while the completeness flag stays the one from the top.
                    SetChildDeliveryQuantity(item.IndentPositionId, item.DeliveryQuantity, isCompleteRestQuantity);
                }
            }
        }


        #endregion
    }
}
