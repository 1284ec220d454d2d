/*
 * Keeps the ordered betterment entries of one indent position and controls how they are numbered,
 * loaded, converted, saved and removed. Loading reads one IndentBetterment per reader row. By
 * default each is renumbered through Add, which sets SortNumber from its place in the list and
 * builds its sub-lists, while GetListWithoutSortnumberCorrection keeps the stored numbers. Tender
 * betterments are turned into new indent betterments through the Add overload taking a
 * TenderBetterment. Saving inserts every current item, and RemoveItem refuses removals that locked
 * or directly dispatched entries forbid.
 */
using System;
using System.Data.SqlTypes;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Devart.Data.SqlServer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;


namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class IndentBettermentList : POBettermentListBase<IndentBettermentList, IndentBetterment>
    {
        #region Methods

        protected override object AddNewCore()
        {
            var item = IndentBetterment.NewObject();
            Add(item);
            return item;
        }

        #endregion

        /// <summary>
        /// This is true unless the list was built by GetListWithoutSortnumberCorrection. Fetch
        /// reads it to choose between Add and AddWithOutSortNumberSet, which is why the constructor
        /// sets it before calling Fetch.
        /// </summary>
        private readonly bool withSortNumberCorrection = true;
        #region Constructor

        private IndentBettermentList() { }

        private IndentBettermentList(SafeDataReader dr) { Fetch(dr); }

        private IndentBettermentList(SafeDataReader dr, bool withSortNumberCorrection)
        {
            this.withSortNumberCorrection = withSortNumberCorrection;
            Fetch(dr);
        }

        #endregion

        #region Factories

        internal static IndentBettermentList GetNewList()
        {
            return new IndentBettermentList();
        }

        /// <summary>
        /// Unlike GetNewList, which calls the constructor directly, this goes through the data
        /// portal's child create.
        /// </summary>
        internal static IndentBettermentList CreateNew()
        {
            return DataPortal.CreateChild<IndentBettermentList>();
        }

        internal static IndentBettermentList GetList(SafeDataReader dr)
        {
            return new IndentBettermentList(dr);
        }

        internal static IndentBettermentList GetListWithoutSortnumberCorrection(SafeDataReader dr)
        {
            return new IndentBettermentList(dr, false);
        }

        #endregion


        #region DataAccess

        /// <summary>
        /// Load data
        /// </summary>
        /// <param name="dr"></param>
        protected override void Fetch(SafeDataReader dr)
        {
            // List-changed events are off while rows are added, so listeners see no event per row.
            // They are turned on again after the last row.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                var child = IndentBetterment.GetObject(dr);
                if (withSortNumberCorrection)
                    Add(child);
                else
                    AddWithOutSortNumberSet(child);
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// DeletedList is emptied first, so removed items receive no call here. Every remaining
        /// item, whether loaded or new, is passed to Insert together with the parent position and
        /// the indent.
        /// </summary>
        internal void Update(SqlConnection cn, IndentPosition parent, Indent indent)
        {
            RaiseListChangedEvents = false;
            DeletedList.Clear();
            foreach (var item in this)
                item.Insert(cn,parent,indent);
            RaiseListChangedEvents = true;
        }

        #endregion

        /// <summary>
        /// Returns Bettermentsummary
        /// </summary>
        [Obsolete("Bitte SellingPrice benutzen")]
        public decimal GetPrice
        {
            get
            {
                return SellingPrice;
            }
        }

        /// <summary>
        /// Numbers items by their position at the time of adding: with three items already present,
        /// the new one gets SortNumber 4. Its sub-lists are created only after it has joined the
        /// list. Fetch and AddNewCore both reach this overload, since their argument is an
        /// IndentBetterment.
        /// </summary>
        internal void Add(IndentBetterment indentBetterment)
        {
            indentBetterment.SortNumber = Count + 1;
            base.Add(indentBetterment);
            indentBetterment.CreateLists();
        }

        /// <summary>
        /// Keeps whatever SortNumber the item already has and does not call CreateLists.
        /// </summary>
        internal void AddWithOutSortNumberSet(IndentBetterment indentBetterment)
        {
            base.Add(indentBetterment);
        }

        /// <summary>
        /// Builds an indent betterment from a tender betterment. Content is copied, sub-lists are
        /// created, and the tender betterment id is recorded with reference type Tender. The item
        /// is then added, which assigns the next SortNumber and calls CreateLists once more.
        /// </summary>
        internal void Add(TenderBetterment tenderBetterment)
        {
            var indentBetterment = IndentBetterment.NewObject();
            indentBetterment.CopyContent(tenderBetterment, indentBetterment);
            indentBetterment.CreateLists();
            indentBetterment.SetConvertData(tenderBetterment.TenderBettermentId, PrimaryReferenceType.Tender);
            Add(indentBetterment);
        }

        internal TenderPosition GetPosition(long tenderPositionId)
        {
            TenderPosition tenderPosition = null;
            // Only elements that are a TenderPosition are searched, so decoration steps are passed
            // over; the first nested match wins, and null is returned when none matches or the
            // list holds no TenderPosition.
            foreach (var tenderPos in System.Linq.Enumerable.OfType<TenderPosition>(this))
            {
                tenderPosition = tenderPos.GetPositionByPosition(tenderPositionId);
                if (tenderPosition != null)
                    break;
            }
            return tenderPosition;
        }

        /// <summary>
        /// Each child is disposed only when disposing is true, and base.Dispose runs afterwards in
        /// both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var indentBetterment in this)
                    indentBetterment.Dispose();
            }
            base.Dispose(disposing);
        }

        public IndentBetterment GetItemByLinkArticleColorSizeId(long linkArticleColorSizeId)
        {
            foreach (var bettermentStandard in this)
                if (bettermentStandard.LinkArticleColorSizeId == linkArticleColorSizeId)
                    return bettermentStandard;
            return null;
        }

        /// <summary>
        /// Returns the first item whose article color size, betterment position and betterment
        /// details ids all match, or null when none does. Contains applies the same three-way test
        /// but only answers whether such an item exists.
        /// </summary>
        public IndentBetterment GetItem(long linkArticleColorSizeId, long bettermentPositionId, long bettermentDetailsId)
        {
            foreach (var bettermentStandard in this)
                if (bettermentStandard.LinkArticleColorSizeId == linkArticleColorSizeId && bettermentStandard.BettermentPositionId == bettermentPositionId && bettermentStandard.BettermentDetailsId == bettermentDetailsId)
                    return bettermentStandard;
            return null;
        }

        public bool Contains(long linkArticleColorSizeId, long bettermentPositionId, long bettermentDetailId)
        {
            foreach (var bettermentStandard in this)
                if (bettermentStandard.LinkArticleColorSizeId == linkArticleColorSizeId && bettermentStandard.BettermentPositionId == bettermentPositionId && bettermentStandard.BettermentDetailsId == bettermentDetailId)
                    return true;
            return false;
        }

        /// <summary>
        /// Checks run in this order before removal. First, the item itself must not be locked for
        /// changes. For index 1 or higher, the preceding item must not be both direct dispatch and
        /// locked. For index 0 there is no preceding item, so the owning IndentPosition is checked
        /// the same way. Example: removing index 2 throws when item 1 has DirectDispatch and
        /// BettermentLockedForChanges set, even if item 2 is unlocked.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            if (this[index].BettermentLockedForChanges)
                throw new BettermentNotRemovableException("BettermentIsOrdered");
            if (index > 0)
                if (this[index - 1].DirectDispatch && this[index - 1].BettermentLockedForChanges)
                    throw new BettermentNotRemovableException(
                        "PreviusBettermentIsOrderedWithDirectDispatch");
            if (index == 0)
            {
                var indentPos = Parent as IndentPosition;
                if (indentPos.DirectDispatch && indentPos.PositionLockedForChanges)
                    throw new BettermentNotRemovableException("ArticleIsOrderedWithDirectDispatch");
            }
            base.RemoveItem(index);
        }
    }
}
