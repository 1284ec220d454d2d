/*
 * Holds the positions of an invoice as a CSLA child list, loads them from a data reader and writes
 * them back by inserting each position. Fetch reads the top-level positions from the current
 * result set and, when child data is requested, reads two more result sets in order: sub-articles,
 * then betterments, each attached to its parent through GetPosition. Update inserts positions in
 * list order and rewrites BelongsToPosition from pre-insert ids to the ids the inserts produced,
 * so a position must come after the one it refers to. Tax-inclusive selling price is summed over
 * the positions.
 */
using System;
using Csla.Data;
using System.Collections.Generic;
using s = Devart.Data.SqlServer;
using Csla.Core;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    [Serializable()]
    public class InvoicePositionList : POPositionListBase<InvoicePositionList, InvoicePosition>
    {
        #region Base
        /// <summary>
        /// Called by data binding's AddNew: builds a fresh position through the factory, appends it
        /// and hands it back to the caller.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = InvoicePosition.NewPosition();
            Add(item);
            return item;
        }
        private InvoicePositionList() { }

        /// <summary>
        /// The reader must sit on the result set of top-level positions; with includeChilds it also
        /// consumes the next two result sets.
        /// </summary>
        private InvoicePositionList(SafeDataReader dr, bool includeChilds)
        {
            Fetch(dr, includeChilds);
        }

        internal static InvoicePositionList GetNewList()
        {
            return new InvoicePositionList();
        }

        internal static InvoicePositionList GetList(SafeDataReader dr, bool includeChilds)
        {
            return new InvoicePositionList(dr, includeChilds);
        }

        /// <summary>
        /// Blocked because loading needs the includeChilds flag, so the base overload always
        /// throws.
        /// </summary>
        protected override void Fetch(SafeDataReader dr)
        {
            throw new Exception("Please use Fetch(SafeDataReader dr, Boolean includeChilds).");
        }

        private void Fetch(SafeDataReader dr, bool includeChilds)
        {
            // List-changed events are switched off so bound controls are not notified once per
            // row; they are switched back on at the end.
            this.RaiseListChangedEvents = false;

            while (dr.Read())
            {
                this.Add(InvoicePosition.GetPosition(dr));
            }

            if (includeChilds)
            {
                // Sub-article rows come in the second result set and are read without children, so
                // this nested read does not advance the reader past them.
                dr.NextResult();
                var subArticles = InvoicePositionList.GetList(dr, false);
                for (int i = 0; i < subArticles.Count; i++)
                {
                    var subArticle = subArticles[i];
                    // Each sub-article is placed under the position whose id matches
                    // ParentPositionId, found by searching all top-level positions.
                    GetPosition(subArticle.ParentPositionId).InvoiceSubArticles.Add(subArticle);
                }

                // Betterment rows come in the third result set, after the sub-articles.
                dr.NextResult();
                var betterments = InvoiceBettermentList.GetList(dr);
                for (int i = 0; i < betterments.Count; i++)
                {
                    var betterment = betterments[i];
                    GetPosition(betterment.ParentPositionId).InvoiceBetterments.Add(betterment);
                }
            }

            this.RaiseListChangedEvents = true;
        }

        internal void Update(s.SqlConnection cn,Invoice invoice, InvoicePosition parent)
        {
            this.RaiseListChangedEvents = false;

            // Maps each position's id before insert to its PrimaryId after insert. Example: a
            // position with id 7 is inserted and then reads 120, so a later position whose
            // BelongsToPosition is 7 is changed to 120 before its own insert.
            var idMapping = new Dictionary<long, long>();
            foreach (InvoicePosition child in this)
            {
                long tempId = child.PrimaryId;
                // Zero means no reference, and only references to positions inserted earlier in
                // this loop are rewritten; any other value is left as it is.
                if (child.BelongsToPosition != 0 && idMapping.ContainsKey(child.BelongsToPosition))
                    child.BelongsToPosition = idMapping[child.BelongsToPosition];

                child.Insert(cn, invoice, parent);
                // The first mapping for an id is kept; a repeated id is not added again, because
                // Dictionary.Add would throw on it.
                if (!idMapping.ContainsKey(tempId))
                    idMapping.Add(tempId, child.PrimaryId);
            }

            this.RaiseListChangedEvents = true;
        }
        #endregion
        #region GetValues
        [Obsolete("Bitte SellingPrice benutzen")]
        public decimal GetPrice => this.SellingPrice;

        /// <summary>
        /// Sum of each position's SellingPriceWithTax; 0 for an empty list.
        /// </summary>
        public decimal SellingPriceWithTax => this.CalculateSellingPriceWithTax();

        /// <summary>
        /// Asks each top-level position in order through GetPositionByPosition and returns the
        /// first non-null result, or null when nothing matches or the list is empty.
        /// </summary>
        internal InvoicePosition GetPosition(long invoicePositionId)
        {
            InvoicePosition retVal = null;

            foreach (InvoicePosition position in this)
            {
                retVal = position.GetPositionByPosition(invoicePositionId);

                if (retVal != null)
                {
                    break;
                }
            }

            return retVal;
        }

        #endregion

        #region Members
        bool _disposedValue;

        /// <summary>
        /// Disposes each position only when disposing is true, and sets the flag in every case, so
        /// a repeated call does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this._disposedValue)
            {
                if (disposing)
                {
                    foreach (InvoicePosition ip in this)
                        ip.Dispose();
                }
            }
            this._disposedValue = true;
        }

        protected decimal CalculateSellingPriceWithTax()
        {
            decimal retVal = 0;

            foreach (InvoicePosition ip in this)
            {
                retVal += ip.SellingPriceWithTax;
            }

            return retVal;
        }

        #endregion
    }

}
