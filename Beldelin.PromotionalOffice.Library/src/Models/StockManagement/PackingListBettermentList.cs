/*
 * Keeps the betterment entries of one packing list position as a child list. GetNewList returns an
 * empty list, and GetList fills one from a reader through Fetch. AddNewCore supplies the new item
 * when an entry is added without one being passed in.
 */
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class PackingListBettermentList : POChildListBase<PackingListBettermentList, PackingListBetterment>
    {
        /// <summary>
        /// Creates the item with NewObject, so it already has its unique id, and adds it to the
        /// list before returning it.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = PackingListBetterment.NewObject();
            Add(item);
            return item;
        }

        #region Factory Methods

        private PackingListBettermentList() { }

        private PackingListBettermentList(SafeDataReader dr) : base(dr)
        {
        }

        internal static PackingListBettermentList GetNewList()
        {
            return new PackingListBettermentList();
        }

        internal static PackingListBettermentList GetList(SafeDataReader dr)
        {
            return new PackingListBettermentList(dr);
        }

        /// <summary>
        /// Reads every row until Read returns false and turns each one into an item. Change
        /// notifications are switched off while the rows are added and switched back on at the end.
        /// </summary>
        protected override void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(PackingListBetterment.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }

        #endregion
    }
}
