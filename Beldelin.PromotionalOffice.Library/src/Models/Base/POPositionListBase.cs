/*
 * Keeps a list of positions whose order comes from each item's SortNumber, not from its list
 * index, and totals or aggregates item values in that order. The hidden GetEnumerator returns
 * POSortetEnumerator, so every foreach over this list in this class walks sort numbers 1, 2, 3 and
 * stops at the first number no item holds. RemoveItem, MoveUp and MoveDown keep the numbers
 * contiguous from 1, so that walk reaches every item. GetNextSortNumber relies on the same rule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    [Serializable]
    public abstract class POPositionListBase<T, C> : POChildListBase<T, C>, ICollection<C>
    where T : POPositionListBase<T, C>
    where C : POPositionBase<C>
    {
        protected POPositionListBase()
        {
        }

        protected POPositionListBase(SafeDataReader dr)
            : base(dr)
        {
        }

        public decimal SellingPrice
        {
            get { return CalculateSellingPrice(); }
        }

        public decimal BuyingPrice
        {
            get { return CalculateBuyingPrice(); }
        }

        public decimal BuyingPriceEuro
        {
            get { return CalculateBuyingPriceEuro(); }
        }

        /// <summary>
        /// Returns the smallest LatestDeliveryDate among the items, which is the earliest one. With
        /// no items it returns DateTime.MaxValue.
        /// </summary>
        public DateTime LatestDeliveryDate
        {
            get
            {
                DateTime date = DateTime.MaxValue;
                foreach (C item in this)
                {
                    if (item.LatestDeliveryDate < date)
                        date = item.LatestDeliveryDate;
                }
                return date;
            }
        }

        /// <summary>
        /// Write-only. It assigns the customer id to every item reached in sort order.
        /// </summary>
        internal long CustomerId
        {
            set
            {
                foreach (C item in this)
                {
                    item.CustomerId = value;
                }
            }
        }

        /// <summary>
        /// Write-only. It hands the same list to every item reached in sort order.
        /// </summary>
        internal List<long> PriceGroupSignIdList
        {
            set
            {
                foreach (C item in this)
                {
                    item.PriceGroupSignIdList = value;
                }
            }
        }

        #region Methods

        /// <summary>
        /// Adds up the items' selling prices in sort-number order. An empty list yields 0, and an
        /// item that sits after a gap in the numbering is not counted.
        /// </summary>
        protected decimal CalculateSellingPrice()
        {
            var value = new decimal(0);
            foreach (C item in this)
            {
                value += item.SellingPrice;
            }
            return value;
        }

        /// <summary>
        /// Same sort-order summation as CalculateSellingPrice, over BuyingPrice.
        /// </summary>
        protected decimal CalculateBuyingPrice()
        {
            var value = new decimal(0);
            foreach (C item in this)
            {
                value += item.BuyingPrice;
            }
            return value;
        }

        /// <summary>
        /// Same sort-order summation as CalculateSellingPrice, over BuyingPriceEuro.
        /// </summary>
        protected decimal CalculateBuyingPriceEuro()
        {
            var value = new decimal(0);
            foreach (C item in this)
            {
                value += item.BuyingPriceEuro;
            }
            return value;
        }

        /// <summary>
        /// True as soon as one item has PrintPosition set. An empty list gives false.
        /// </summary>
        public bool ShouldPrint {
            get 
            {
                foreach (C item in this)
                {
                    if (item.PrintPosition)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Hides the base enumerator, so foreach yields items by ascending SortNumber instead of by
        /// index.
        /// </summary>
        public new IEnumerator<C> GetEnumerator()
        {
            return new POSortetEnumerator(this);
        }

        /// <summary>
        /// Reads the removed item's sort number first, because after base.RemoveItem the item is no
        /// longer at that index. Every higher number then drops by one, so the numbering stays
        /// gap-free. Example: removing sort 2 from 1,2,3,4 turns 3 and 4 into 2 and 3.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            int itemSortNumber = item.SortNumber;
            base.RemoveItem(index);
            // This is an index loop, not foreach, because the sort enumerator would stop at the
            // gap that was just opened.
            for (int i = 0; i < Count; i++)
            {
                C position = this[i];
                if (position.SortNumber > itemSortNumber)
                    position.SortNumber--;
            }
        }

        #region CommonItems

        /// <summary>
        /// Assumes the numbers run 1..Count without gaps, so a new item goes at the end.
        /// </summary>
        internal int GetNextSortNumber()
        {
            return Count + 1;
        }

        #region SortFunctions
        
        /// <summary>
        /// Only items reachable in sort order are scanned. An empty list returns 0.
        /// </summary>
        private int GetHighestSortNumber()
        {
            int highestSortNumber = 0;
            foreach (C position in this)
            {
                if (position.SortNumber > highestSortNumber)
                    highestSortNumber = position.SortNumber;
            }
            return highestSortNumber;
        }

        /// <summary>
        /// Looks up each item by its sort number. It starts at 0, MoveNext advances to the next
        /// number and returns false once no item carries that number. Each step is a linear scan,
        /// so a full walk costs quadratic time.
        /// </summary>
        public class POSortetEnumerator : IEnumerator<C>
        {
            private readonly POPositionListBase<T, C> list;
            private int currentSortNumber;

            public POSortetEnumerator(POPositionListBase<T, C> list)
            {
                this.list = list;
            }

            #region IEnumerator members

            public bool MoveNext()
            {
                if (list.Count == 0)
                    return false;

                currentSortNumber++;
                if (list.GetItemBySortNumber(currentSortNumber) != null)
                    return true;

                return false;
            }

            public void Reset()
            {
                currentSortNumber = 0;
            }

            object IEnumerator.Current => Current;

            public void Dispose() { }

            public C Current
            {
                get
                {
                    try
                    {
                        // The item is looked up again on every read. It returns null when no item
                        // has the current number, for example before the first MoveNext.
                        return list.GetItemBySortNumber(currentSortNumber);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException("Dows not exist", ex);
                    }
                }
            }

            #endregion IEnumerator members
        }

        /// <summary>
        /// Uses indexes rather than foreach because the list's own enumerator calls this method.
        /// Returns null (the default of C) when no item matches. If several items share a number,
        /// the lowest index wins.
        /// </summary>
        public C GetItemBySortNumber(int sortNumber)
        {
            for (int i = 0; i < Count; i++)
            {
                var position = this[i];
                if (position.SortNumber == sortNumber)
                    return position;
            }
            return default(C);
        }

        #endregion

        #region Operation

        /// <summary>
        /// Swaps the position with the one whose sort number is one lower. Nothing happens for the
        /// first position, when there is no predecessor, when the position belongs to the
        /// predecessor (its BelongsToPosition equals the predecessor's PrimaryId), or when either
        /// one is a production article. Example: sort 3 becomes 2 and the former 2 becomes 3.
        /// </summary>
        public void MoveUp(C position)
        {
            if (position == null)
                throw new ArgumentNullException("position");
            if (!Contains(position))
                throw new ArgumentOutOfRangeException("position");
            int currentSortNumber = position.SortNumber;
            if (currentSortNumber > 1 && currentSortNumber <= GetHighestSortNumber())
            {
                var upPosition = GetItemBySortNumber(currentSortNumber - 1);
                if (upPosition != null
                    && (position.BelongsToPosition != upPosition.PrimaryId)
                    && (!position.IsProductionArticle)
                    && (!upPosition.IsProductionArticle))
                {
                    upPosition.SortNumber++;
                    position.SortNumber--;
                    // Reports the move with the position's new sort number as the index, not its
                    // list index.
                    OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, position.SortNumber));
                }
            }
        }

        /// <summary>
        /// Mirror of MoveUp. It is allowed only for sort numbers 1 to Count-1, and it is blocked
        /// when the next position belongs to this one or when either is a production article.
        /// </summary>
        public void MoveDown(C position)
        {
            if (position == null)
                throw new ArgumentNullException("position");
            if (!Contains(position))
                throw new ArgumentOutOfRangeException("position");
            int currentSortNumber = position.SortNumber;
            if (currentSortNumber > 0 && currentSortNumber < Count)
            {
                var downPosition = GetItemBySortNumber(currentSortNumber + 1);
                if (downPosition != null
                    && (downPosition.BelongsToPosition != position.PrimaryId)
                    && (!position.IsProductionArticle)
                    && (!downPosition.IsProductionArticle))
                {
                    downPosition.SortNumber--;
                    position.SortNumber++;
                    OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, position.SortNumber));
                }
            }
        }

        #endregion

        #endregion CommonItems

        /// <summary>
        /// Tells whether any item reached in sort order has the given LinkArticleColorSizeId. This
        /// overloads the Contains(C) used by MoveUp and MoveDown.
        /// </summary>
        public bool Contains(long lacsId)
        {
            foreach (C tempBettFinalization in this)
            {
                if (tempBettFinalization.LinkArticleColorSizeId == lacsId)
                    return true;
            }
            return false;
        }

        #endregion
    }
}
