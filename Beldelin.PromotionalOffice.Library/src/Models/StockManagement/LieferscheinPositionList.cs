/*
 * Holds the positions of a Lieferschein, loaded from a data reader and saved through a shared
 * SqlConnection. Fetch adds one item per reader row with list-change events off. Update deletes
 * removed items, then saves the rest, passing any changed PrimaryId to the parent's PackageList.
 * Lookup by IndentPositionId and a sales-tax flag setter complete it.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class LieferscheinPositionList : POChildListBase<LieferscheinPositionList, LieferscheinPosition>
    {
        #region Factory Methods

        /// <summary>
        /// Adds the new position to this list before returning it, so a bound grid's new row is
        /// already a member.
        /// </summary>
        protected override object AddNewCore()
        {
            var lieferscheinPosition = LieferscheinPosition.NewObject();
            Add(lieferscheinPosition);
            return lieferscheinPosition;
        }

        private LieferscheinPositionList() {}

        private LieferscheinPositionList(SafeDataReader dr) : base(dr)
        {
        }

        internal static LieferscheinPositionList GetNewList()
        {
            return new LieferscheinPositionList();
        }

        internal static LieferscheinPositionList GetList(SafeDataReader dr)
        {
            return new LieferscheinPositionList(dr);
        }
        #endregion

        #region Server side Data Portal Methods
        protected override void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(LieferscheinPosition.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }

        internal void Update(SqlConnection cn, Lieferschein parent)
        {
            RaiseListChangedEvents = false;
            // Deletions run before saves on the same connection; clearing DeletedList afterwards
            // stops a later Update from deleting them again.
            foreach(LieferscheinPosition itemPosition in DeletedList)
                itemPosition.DeleteSelf(cn);
          
            DeletedList.Clear();
            foreach(var itemPosition in this)
            {
                // Read before Update because saving can give the item a different PrimaryId, which
                // ChangeLieferscheinIds needs as the old value.
                long oldId = itemPosition.PrimaryId;
                itemPosition.Update(cn, parent);
                if (oldId != itemPosition.PrimaryId)
                {
                    parent.PackageList.ChangeLieferscheinIds(oldId, itemPosition.PrimaryId);
                }
            }
            RaiseListChangedEvents = true;
        }
        #endregion //Server side Data Portal Methods

        #region Methods
        /// <summary>
        /// Linear search returning the first match, or null when no item has that IndentPositionId.
        /// </summary>
        public LieferscheinPosition GetItemByIndentPositionId(long indentPositionId)
        {
            foreach (var item in this)
            {
                if (item.IndentPositionId == indentPositionId)
                    return item;
            }
            return null;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Write-only; sets the flag on each item and on every entry of its
        /// LieferscheinListBetterments.
        /// </summary>
        internal bool SaleTaxIsActiv
        {
            set
            {
                foreach (var item in this)
                {
                    item.SaleTaxIsActiv = value;
                    foreach (var bett in item.LieferscheinListBetterments)
                    {
                        bett.SaleTaxIsActiv = value;
                    }
                    
                }

            }
        }

        #endregion

    }
}
