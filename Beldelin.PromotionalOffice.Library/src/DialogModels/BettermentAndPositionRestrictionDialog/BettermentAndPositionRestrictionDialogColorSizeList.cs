/*
 * CSLA child list of the color/size variants under one betterment. It offers lookup by LacsId and
 * bulk operations that forward to each variant's position list.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.BettermentAndPositionRestrictionDialog
{
    using Models;
    using Models.TenderManagement;
    using System;

    [System.Serializable()]
    public class BettermentAndPositionRestrictionDialogColorSizeList : DisposableBusinessListBase<BettermentAndPositionRestrictionDialogColorSizeList, BettermentAndPositionRestrictionDialogColorSizeItem >
    {
        #region Constructor

        /// <summary>
        /// Protected, so outside code creates instances through GetNewList.
        /// </summary>
        protected BettermentAndPositionRestrictionDialogColorSizeList()
        {
            MarkAsChild();
        }

        #endregion

        #region State Mangement

        internal static BettermentAndPositionRestrictionDialogColorSizeList GetNewList()
        {
            return new BettermentAndPositionRestrictionDialogColorSizeList();
        }

        #endregion

        /// <summary>
        /// Linear scan returning the first variant with the given LacsId, or null.
        /// </summary>
        public BettermentAndPositionRestrictionDialogColorSizeItem GetItem(long lacsId)
        {
            foreach (var item in this)
            {
                if (item.LacsId == lacsId)
                    return item;
            }
            return null;
        }

        protected override void RemoveItem(int index)
        {
            // Empties the variant's positions before the variant itself is removed.
            this[index].Positions.Clear();

            base.RemoveItem(index);
        }

        public void CompletePositionsLists(BettermentPositionList bettermentPositionList)
        {
            // Both bulk methods pause list change notifications while every variant updates and
            // resume them at the end, so listeners get no event per variant.
            this.RaiseListChangedEvents = false;

            foreach (var item in this)
            {
                item.Positions.CompletePositionsList(bettermentPositionList);
            }

            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Passes the same source list to every variant; the position list's SetAllPositionsTo
        /// decides what is taken over.
        /// </summary>
        public void SetAllPositionsTo(BettermentAndPositionRestrictionDialogPositionList positionList)
        {
            this.RaiseListChangedEvents = false;

            foreach (var item in this)
            {
                item.Positions.SetAllPositionsTo(positionList);
            }

            this.RaiseListChangedEvents = true;
        }
    }
}
