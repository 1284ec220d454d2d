/*
 * Holds the position items shown for one color/size in the restriction dialog and keeps them in
 * step with the full betterment position list. CreateList builds one item per position,
 * CompletePositionsList adds only the positions not yet present, and SetAllPositionsTo copies
 * IsActive values from another list. All three match items by PositionId, and the last two look
 * them up through GetItem.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.BettermentAndPositionRestrictionDialog
{
    using System;

    using Common.Security;
    using Models;
    using Models.TenderManagement;

    [Serializable]
    public class BettermentAndPositionRestrictionDialogPositionList : DisposableBusinessListBase<BettermentAndPositionRestrictionDialogPositionList, BettermentAndPositionRestrictionDialogPositionItem>
    {
        // constructors -------------------------------------------------------
        public BettermentAndPositionRestrictionDialogPositionList()
        {
            // MarkAsChild makes the list a CSLA child, saved through its parent object rather than
            // on its own.
            this.MarkAsChild();
        }

        // methods ------------------------------------------------------------
        internal static BettermentAndPositionRestrictionDialogPositionList GetNewList()
        {
            return new BettermentAndPositionRestrictionDialogPositionList();
        }

        public static BettermentAndPositionRestrictionDialogPositionList CreateList(
            BettermentPositionList bettermentPositionList)
        {
            BettermentAndPositionRestrictionDialogPositionList positionList = new BettermentAndPositionRestrictionDialogPositionList();

            foreach (BettermentPosition position in bettermentPositionList)
            {
                BettermentAndPositionRestrictionDialogPositionItem item =
                    new BettermentAndPositionRestrictionDialogPositionItem();

                item.PositionId = position.BettermentPositionId;

                // Names use the current user's language.
                item.PositionName =
                    position.MyLanguageList.GetItem(PromotionalOfficePrincipalBase.User.Language).Value;

                positionList.Add(item);
            }

            return positionList;
        }
        
        /// <summary>
        /// Linear search that returns the first item with the id, or null when none matches;
        /// CompletePositionsList and SetAllPositionsTo rely on that null.
        /// </summary>
        public BettermentAndPositionRestrictionDialogPositionItem GetItem(long positionId)
        {
            foreach (BettermentAndPositionRestrictionDialogPositionItem item in this)
            {
                if (item.PositionId == positionId)
                {
                    return item;
                }
            }

            return null;
        }

        public void CompletePositionsList(BettermentPositionList bettermentPositionList)
        {
            // List-changed events are off during the bulk add and on again afterwards. Existing
            // items keep their state; for example, with items 2 and 5 present and positions 1, 2
            // and 5 given, only an item for 1 is added, with IsActive left at its default.
            this.RaiseListChangedEvents = false;

            foreach (BettermentPosition position in bettermentPositionList)
            {
                BettermentAndPositionRestrictionDialogPositionItem item = this.GetItem(position.BettermentPositionId);

                if (item == null)
                {
                    item = new BettermentAndPositionRestrictionDialogPositionItem();

                    item.PositionId = position.BettermentPositionId;
                    item.PositionName = position.MyLanguageList.GetItem(PromotionalOfficePrincipalBase.User.Language).Value;
                    
                    this.Add(item);
                }
            }

            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Copies IsActive by PositionId. Items missing from positionList keep their value, and
        /// items found only in positionList are not added.
        /// </summary>
        public void SetAllPositionsTo(BettermentAndPositionRestrictionDialogPositionList positionList)
        {
            this.RaiseListChangedEvents = false;

            foreach (BettermentAndPositionRestrictionDialogPositionItem item in this)
            {
                BettermentAndPositionRestrictionDialogPositionItem positionItem =
                    positionList.GetItem(item.PositionId);

                if (positionItem != null)
                {
                    item.IsActive = positionItem.IsActive;
                }
            }

            this.RaiseListChangedEvents = true;
        }
    }
}
