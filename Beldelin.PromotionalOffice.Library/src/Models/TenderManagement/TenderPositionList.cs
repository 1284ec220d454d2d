/*
 * Holds the positions of one tender and keeps their parent/child tree intact. Fetch reads a reader
 * with several result sets: positions first, then optional sub-positions and betterments, which it
 * hangs on their parents through GetPosition. Update inserts every position and relinks children
 * to the ids their parents receive. RemoveItem carries a removal on to the positions that depend
 * on the removed one. The tax flag is pushed down to positions and their betterments, and the
 * taxed total is summed from the positions. List-changed events are off while loading and saving
 * in bulk.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla.Core;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// This is a list of <see cref="TenderPosition"/> items.
    /// </summary>
    [Serializable]
    public class TenderPositionList : POPositionListBase<TenderPositionList, TenderPosition>
    {
        /// <summary>
        /// Set after the first Dispose call, so a second call does not dispose the positions again.
        /// </summary>
        private bool disposedValue;

        #region Overrides

        /// <summary>
        /// Adds a new object to the collection.
        /// </summary>
        protected override object AddNewCore()
        {
            // The new position is added to the list here, so a caller of AddNew gets an item that
            // is already in the list.
            TenderPosition position = TenderPosition.NewObject();
            Add(position);
            return position;
        }

        #endregion
        #region Price

        /// <summary>
        /// Gets the price.
        /// </summary>
        /// <value>The price.</value>
        [Obsolete("Bitte SellingPrice benutzen")]
        // ReSharper disable once ConvertToAutoProperty
        public decimal GetPrice
        {
            // Returns exactly the same value as SellingPrice.
            get { return SellingPrice; }
        }

        /// <summary>
        /// Gets the selling price with tax.
        /// </summary>
        /// <value>The selling price with tax.</value>
        public decimal SellingPriceWithTax
        {
            // Recomputed from the positions on every read, so it reflects the current list
            // contents.
            get { return CalculateSellingPriceWithTax(); }
        }

        #endregion

        #region SaleTaxIsActiv

        /// <summary>
        /// Write-only. Setting it copies the flag to every top-level position and to every
        /// betterment of each one; this loop does not walk TenderSubArticles itself.
        /// </summary>
        internal bool SaleTaxIsActiv
        {
            set
            {
                foreach (TenderPosition tender in this)
                {
                    tender.SaleTaxIsActiv = value;
                    foreach (TenderBetterment tenderBetterment in tender.TenderBetterments)
                    {
                        tenderBetterment.SaleTaxIsActiv = value;    
                    }
                }
            }
        }

        #endregion

        #region Constructors and Factory Methods

        private TenderPositionList()
        {
        }

        private TenderPositionList(SafeDataReader dr, bool includeChilds)
        {
            Fetch(dr, includeChilds);
        }

        internal static TenderPositionList GetNewList()
        {
            return new TenderPositionList();
        }


        /// <summary>
        /// Fetch calls this with includeChilds false to read the sub-position result set as a flat
        /// list with no further result sets.
        /// </summary>
        internal static TenderPositionList GetList(SafeDataReader dr, bool includeChilds)
        {
            return new TenderPositionList(dr, includeChilds);
        }

        #endregion
        #region Data Access

        /// <summary>
        /// Loads all <see cref="TenderPosition"/> objects from the database.
        /// </summary>
        /// <param name="dr">The data reader providing the data.</param>
        protected override void Fetch(SafeDataReader dr)
        {
            // Blocks the one-argument load, so every caller must say whether child result sets
            // follow on the reader.
            throw new Exception("Please use Fetch(SafeDataReader dr, Boolean includeChilds).");
        }

        private void Fetch(SafeDataReader dr, bool includeChilds)
        {
            // Stops per-item notifications while the list fills; they are switched back on at the
            // end of the method.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(TenderPosition.GetObject(dr));
            }
            // With includeChilds the reader must hold exactly two more result sets, in this order:
            // sub-positions, then betterments.
            if (includeChilds)
            {
                #region SubArticles
                dr.NextResult();
                var subPositions = GetList(dr, false);
                for (int i = 0; i < subPositions.Count; i++)
                {
                    var subPosition = subPositions[i];
                    // Each ParentPositionId must match a position already loaded from the first
                    // result set or found below one. Otherwise GetPosition returns null and the
                    // Add on the next line fails.
                    var parentPosition = GetPosition(subPosition.ParentPositionId);
                    parentPosition.TenderSubArticles.Add(subPosition);
                    
                }
                #endregion

                #region Bettermets
                dr.NextResult();
                var betterments = TenderBettermentList.GetListWithoutSortnumberCorrection(dr);
                for (int i = 0; i < betterments.Count; i++)
                {
                    var betterment = betterments[i];
                    var position = GetPosition(betterment.ParentPositionId);
                    position.TenderBetterments.Add(betterment);
                    // The betterment and its position are marked old only after the attach, so the
                    // attach does not leave these loaded objects flagged as new or changed.
                    betterment.MarkAsOld();
                    position.MarkAsOld();
                }
                #endregion
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Inserts each item in the list and returns a table mapping old ids to new ids.
        /// </summary>
        /// <param name="cn">The open connection to use.</param>
        internal Dictionary<long, long> Update(SqlConnection cn, Tender tender, TenderPosition parent)
        {
            RaiseListChangedEvents = false;
            // Positions removed from the list are only forgotten here; no rows are deleted,
            // because this method only inserts.
            DeletedList.Clear();

            // Maps each position's id before its insert to its id after. For example, a position
            // with id -3 that is inserted as 1042 gives the entry -3 → 1042.
            Dictionary<long, long> conversionTable = new Dictionary<long, long>();

            foreach (TenderPosition item in this)
            {
                long oldId = item.PrimaryId;
                // A child is relinked only when its parent was inserted earlier in this loop, so
                // parents must come before their children in list order. Continuing the example,
                // BelongsToPosition -3 becomes 1042; ids not in the table stay unchanged.
                if (item.BelongsToPosition != 0 && conversionTable.ContainsKey(item.BelongsToPosition))
                {
                    item.BelongsToPosition = conversionTable[item.BelongsToPosition];
                }
                // Every item is inserted whatever its state, and PrimaryId is read again
                // afterwards to get the new id for the table.
                item.Insert(cn, tender, parent);
                // When two items share an old id, the first mapping is kept.
                if (!conversionTable.ContainsKey(oldId))
                {
                    conversionTable.Add(oldId, item.PrimaryId);
                }
            }

            RaiseListChangedEvents = true;
            return conversionTable;
        }

        #endregion

        /// <summary>
        /// Turns an indent position into a new tender position. AddNew creates it and appends it
        /// through AddNewCore. CreateLists must run before the sub-articles and betterments are
        /// copied into the child lists. SetConvertData records the source indent position id and
        /// its reference type.
        /// </summary>
        internal TenderPosition Add(Beldelin.PromotionalOffice.Library.Models.IndentManagement.IndentPosition indentPosition)
        {
            var tenderPosition = AddNew();
            tenderPosition.CopyContent(indentPosition, tenderPosition);
            tenderPosition.CreateLists();
            tenderPosition.SetConvertData(indentPosition.IndentPositionId, Beldelin.PromotionalOffice.Common.PrimaryReferenceType.IndentPosition);

            foreach (Beldelin.PromotionalOffice.Library.Models.IndentManagement.IndentPosition subPosition in indentPosition.IndentSubArticles)
            {
                tenderPosition.TenderSubArticles.Add(subPosition);
            }
            foreach (Beldelin.PromotionalOffice.Library.Models.IndentManagement.IndentBetterment betterment in indentPosition.IndentBetterments)
            {
                tenderPosition.TenderBetterments.Add(betterment);
            }

            // Copied without change, so the value is still the id used on the indent side.
            tenderPosition.BelongsToPosition = indentPosition.BelongsToPosition;
            return tenderPosition;
        }
        /// <summary>
        /// Asks each top-level position in turn to search itself through GetPositionByPosition and
        /// returns the first hit. On an empty list or when nothing matches, it returns null.
        /// </summary>
        internal TenderPosition GetPosition(long tenderPositionId)
        {
            TenderPosition position = null;
            foreach (var tenderPosition in this)
            {
                position = tenderPosition.GetPositionByPosition(tenderPositionId);
                if (position != null) break;
            }
            return position;
        }


        /// <summary>
        /// The dispose method.
        /// </summary>
        /// <param name="disposing">True to release the contained positions.</param>
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (TenderPosition tenderPosition in this)
                    {
                        tenderPosition.Dispose();
                    }
                }
            }
            disposedValue = true;
        }

        #region CalculateSellingPriceWithTax
        /// <summary>
        /// Calculates the selling price with tax.
        /// </summary>
        protected decimal CalculateSellingPriceWithTax()
        {
            // An empty list gives 0.
            decimal newSellingPriceWithTax = 0;
            foreach (TenderPosition pos in this)
            {
                newSellingPriceWithTax += pos.SellingPriceWithTax;
            }
            return newSellingPriceWithTax;
        }
        #endregion

        /// <summary>
        /// The removal spreads to dependent positions. Every remaining position whose
        /// BelongsToPosition equals the removed id is removed as well, and because Remove calls
        /// back into this method, deeper levels follow. For production-article parts, the matching
        /// production article and its root can go too.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            // Set only when the removed position is itself a production article; used below to
            // remove every position rooted at it.
            long? productionArticleId = null;
            var posToDelete = this[index];
            if (posToDelete.IsProductionArticle)
            {
                productionArticleId = posToDelete.PrimaryId;
            }
            var id = posToDelete.PrimaryId;
            // Root of the removed position. If nothing left in the list still belongs to it, that
            // root is removed at the end.
            var belongsToPosition = posToDelete.RootId;
            base.RemoveItem(index);
            for (var i = Count - 1; i >= 0; i--)
            {
                var pos = this[i];
                if (pos.BelongsToPosition != id) continue;
                Remove(pos); //subPosition
            }

            // The remaining steps run only for positions that belong to a production article.
            if (!posToDelete.BelongsToProductionArticle) return;
            if (productionArticleId.HasValue)
            {
                for (var i = Count - 1; i >= 0; i--)
                {
                    var pos = this[i];
                    if (pos.RootId != productionArticleId) continue;
                    Remove(pos);
                }
            }

            // Looks for any remaining position that still belongs to the same root. Example:
            // removing the last part under root 7 leaves no BelongsToPosition of 7, so the
            // position with PrimaryId 7 is removed next.
            var testPos = false;
            for (var i = Count - 1; i >= 0; i--)
            {
                if (this[i].BelongsToPosition != belongsToPosition) continue;
                testPos = true;
                break;
            }
            if (testPos) return;

            for (var i = Count - 1; i >= 0; i--)
            {
                var pos = this[i];
                if (pos.PrimaryId != belongsToPosition) continue;
                Remove(pos);
                break;
            }
        }
    }
}
