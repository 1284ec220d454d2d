/*
 * CSLA child list of the betterments restricted for one article. Adding a betterment goes through
 * the factory after a duplicate check. Removing one first empties its variants. Position
 * completion is forwarded to every item while list change notifications are paused.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.BettermentAndPositionRestrictionDialog
{
    using Factories;
    using Models;
    using Models.TenderManagement;
    using System;
    using System.Collections.Generic;

    [System.Serializable()]
    public class BettermentAndPositionRestrictionDialogBettermentList : DisposableBusinessListBase<BettermentAndPositionRestrictionDialogBettermentList, BettermentAndPositionRestrictionDialogBettermentItem >
    {
        #region Constructor

        public BettermentAndPositionRestrictionDialogBettermentList()
        {
            MarkAsChild();
        }

        #endregion

        #region State Mangement

        internal static BettermentAndPositionRestrictionDialogBettermentList GetNewList()
        {
            return new BettermentAndPositionRestrictionDialogBettermentList();
        }

        /// <summary>
        /// Returns CSLA's DeletedList itself, not a copy: the items removed from this list that are
        /// kept for deletion when the graph is saved.
        /// </summary>
        public List<BettermentAndPositionRestrictionDialogBettermentItem> GetDeletedBettermentItems()
        {
            return DeletedList;
        }

        /// <summary>
        /// Throws InvalidOperationException with the key "BettermentAlreadyIn" when the id is
        /// already present, so this method never adds a second item for the same betterment.
        /// </summary>
        public void AddRestriction(long bettermentId)
        {
            if (GetItemByBettermentId(bettermentId) != null)
            {
                throw new InvalidOperationException("BettermentAlreadyIn");
            }

            var bettermentItem = BettermentAndPositionRestrictionDialogFactory.GetBettermentForRestriction(bettermentId);
            this.Add(bettermentItem);
        }

        public BettermentAndPositionRestrictionDialogBettermentItem GetItemByBettermentId(long bettermentId)
        {
            foreach (var item in this)
            {
                if (item.BettermentId == bettermentId)
                    return item;
            }
            return null;
        }

        #endregion

        protected override void RemoveItem(int index)
        {
            // The variant list is emptied before the item leaves the list.
            this[index].ColorSizes.Clear();

            base.RemoveItem(index);
        }

        public void CompletePositionsLists(BettermentPositionList bettermentPositionList)
        {
            // Notifications are switched off while every item updates and are switched back on
            // afterwards.
            this.RaiseListChangedEvents = false;

            foreach (var item in this)
            {
                item.ColorSizes.CompletePositionsLists(bettermentPositionList);
            }

            this.RaiseListChangedEvents = true;
        }
    }
}
