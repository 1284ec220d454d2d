/*
 * Holds the betterment entries of a tender position and keeps a running sort number on them. Items
 * come either from a data reader, where each row becomes a TenderBetterment, or from indent
 * betterments that are converted one by one. The sort number can instead be taken as stored, which
 * the withSortNumberCorrection flag chooses at load time. On saving, every entry is inserted again
 * under the given parent and tender. The list also offers a three-key membership test and disposes
 * its items.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// Entspricht der Klasse "IndentBettermentList"
    /// </summary>
    [Serializable]
    public class TenderBettermentList : POBettermentListBase<TenderBettermentList, TenderBetterment>
    {
        /// <summary>
        /// Stays true after the first Dispose call, whether or not disposing was true, so a second
        /// call disposes nothing.
        /// </summary>
        private bool _disposedValue = false;

        protected override object AddNewCore()
        {
            // Items created through data binding go through the overload below and so receive the
            // next sort number.
            TenderBetterment item = TenderBetterment.NewObject();
            Add(item);
            return item;
        }

        /// <summary>
        /// Defaults to true, and only the two-argument constructor can turn it off. The field
        /// initializer runs before the constructor body, so the assigned value is already set when
        /// Fetch runs.
        /// </summary>
        private readonly bool withSortNumberCorrection = true;

        private TenderBettermentList()
        {
            /* require use of factory methods */
        }

        private TenderBettermentList(SafeDataReader dr)
        {
            // Uses the default flag, so every loaded row is renumbered in reading order.
            Fetch(dr);
        }

        private TenderBettermentList(SafeDataReader dr, bool withSortNumberCorrection)
        {
            // The flag must be set before Fetch, because Fetch reads it for every row.
            this.withSortNumberCorrection = withSortNumberCorrection;
            Fetch(dr);
        }

        #region Factory Methods

        /// <summary>
        /// Liefert eine leere (einsatzbereite) Veredlungsmenge
        /// </summary>
        /// <returns></returns>
        internal static TenderBettermentList GetNewList()
        {
            return new TenderBettermentList();
        }

        /// <summary>
        /// Liefert eine Veredlungsmenge mit Hilfe eines SafeDataReaders
        /// </summary>
        /// <param name="dr">Der SafeDataReader</param>
        /// <returns></returns>
        internal static TenderBettermentList GetList(SafeDataReader dr)
        {
            return new TenderBettermentList(dr);
        }

        /// <summary>
        /// Liefert eine Veredlungsmenge mit Hilfe eines SafeDataReaders
        /// OHNE Sortnummer Reparatur, damit diese explizit gesetzt werden kann
        /// </summary>
        /// <param name="dr">Der SafeDataReader</param>
        /// <returns></returns>
        internal static TenderBettermentList GetListWithoutSortnumberCorrection(SafeDataReader dr)
        {
            return new TenderBettermentList(dr, false);
        }

        #endregion

        #region Data Access

        protected override void Fetch(SafeDataReader dr)
        {
            // ReSharper disable once RedundantAssignment
            RaiseListChangedEvents = false;
            // Each row becomes one item, and an empty reader leaves the list empty.
            while (dr.Read())
            {
                var bettermentItem = TenderBetterment.GetObject(dr);
                // With correction, rows get 1, 2, 3 in reading order. Without it, each item keeps
                // the SortNumber it was loaded with.
                if (withSortNumberCorrection)
                {
                    Add(bettermentItem);
                }
                else
                {
                    AddWithOutSortNumberSet(bettermentItem);
                }
            }
            // Change events are switched off during loading so that no event is raised per row.
            // They are only switched back on when the loop finishes.
            RaiseListChangedEvents = true;
        }

        internal void Update(SqlConnection cn, TenderPosition parent, Tender tender)
        {
            // ReSharper disable once RedundantAssignment
            RaiseListChangedEvents = false;

            // Removed entries are dropped from the deleted list instead of being deleted one by
            // one. Each remaining entry is then written with Insert.
            DeletedList.Clear();

            foreach (var betterment in this)
            {
                // Every entry is inserted, whether it is new or loaded, under the given
                // connection, parent position and tender.
                betterment.Insert(cn, parent, tender);
            }
            RaiseListChangedEvents = true;
        }

        #endregion

        [Obsolete("Bitte SellingPrice benutzen")]
        public decimal GetPrice { get { return SellingPrice; } }

        internal void Add(TenderBetterment tenderBetterment)
        {
            // The number comes from the current count. For example, a list holding 3 items gives
            // the new item SortNumber 4, so the numbers stay 1..n only while items are added at
            // the end.
            tenderBetterment.SortNumber = Count + 1;
            base.Add(tenderBetterment);
        }

        internal void AddWithOutSortNumberSet(TenderBetterment tenderBetterment)
        {
            // Appends the item unchanged, so the caller controls SortNumber.
            base.Add(tenderBetterment);
        }

        internal void Add(IndentBetterment indentBetterment)
        {
            var tenderBetterment = TenderBetterment.NewObject();
            // Builds a fresh TenderBetterment from the indent entry. It copies the content,
            // creates its lists, and records the indent id with reference type Indent. Only then
            // is the item appended with the next sort number.
            tenderBetterment.CopyContent(indentBetterment, tenderBetterment);
            tenderBetterment.CreateLists();
            tenderBetterment.SetConvertData(indentBetterment.IndentBettermentId, PrimaryReferenceType.Indent);
            Add(tenderBetterment);
        }

        internal TenderPosition GetPosition(long tenderPositionId)
        {
            TenderPosition rightPosition = null;
            // Only items that are TenderPosition instances are asked. The first one that finds the
            // id ends the search, and the result is null when none does.
            foreach (var position in System.Linq.Enumerable.OfType<TenderPosition>(this))
            {
                rightPosition = position.GetPositionByPosition(tenderPositionId);
                if (rightPosition != null)
                {
                    break;
                }
            }
            return rightPosition;
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Each item is cast to IDisposable, and an item that does not implement it
                    // makes the cast throw.
                    foreach (IDisposable item in this)
                    {
                        item.Dispose();
                    }
                }
            }
            _disposedValue = true;
        }

        /// <summary>
        /// Liefert die Enthaltenseins Prüfung von allen drei Kriterien zusammen.
        /// </summary>
        /// <param name="linkArticleColorSizeId">Teil 1</param>
        /// <param name="bettermentPositionId">Teil 2</param>
        /// <param name="bettermentDetailId">Teil 3</param>
        /// <returns>Ob das Element in der Liste ist.</returns>
        public bool Contains(long linkArticleColorSizeId, long bettermentPositionId, long bettermentDetailId)
        {
            foreach (var betterment in this)
            {
                // All three ids must match on the same item. The scan is linear, and an empty list
                // gives false.
                if ((betterment.LinkArticleColorSizeId == linkArticleColorSizeId) &&
                    (betterment.BettermentPositionId == bettermentPositionId) &&
                    (betterment.BettermentDetailsId == bettermentDetailId))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
