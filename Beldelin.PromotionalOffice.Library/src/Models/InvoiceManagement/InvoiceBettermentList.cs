/*
 * Holds an invoice's betterment children as a CSLA list. It is filled row by row from a data
 * reader or created empty. It grows either with existing InvoiceBetterment items or with new ones
 * copied from indent betterments, and it disposes every item it holds when it is disposed.
 * GetPosition searches the items in list order for a tender position by its id.
 */
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    [Serializable]
    public class InvoiceBettermentList : Base.POBettermentListBase<InvoiceBettermentList, InvoiceBetterment>
    {
        #region Overrides

        /// <summary>
        /// Gibt ein neues Item in der Liste zurück
        /// </summary>
        protected override object AddNewCore()
        {
            // Runs when AddNew is called, as in Add(IndentBetterment); the item is added before it
            // is returned, so callers receive an item that is already in the list.
            InvoiceBetterment item = InvoiceBetterment.NewObject();
            base.Add(item);
            return item;
        }

        #endregion

        #region Constructors

        #region Constructor

        private InvoiceBettermentList()
        {

        }

        private InvoiceBettermentList(SafeDataReader dr)
        {
            Fetch(dr);
        }
        #endregion

        #region Factory Methodes

        internal static InvoiceBettermentList GetNewList()
        {
            return new InvoiceBettermentList();
        }

        internal static InvoiceBettermentList GetList(SafeDataReader dr)
        {
            return new InvoiceBettermentList(dr);
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Die Dateninformationen aus dem DataReader laden
        /// </summary>
        protected override void Fetch(SafeDataReader dr)
        {
            // List-changed events are off while rows are read, so bound listeners are not notified
            // once per row; they are turned back on after the last row.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(InvoiceBetterment.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }

        [Obsolete("Bitte SellingPrice benutzen")]
        public decimal GetPrice
        {
            get { return this.SellingPrice; }
        }

        internal void Add(InvoiceBetterment invoiceBetterment)
        {
            base.Add(invoiceBetterment);
        }

        /// <summary>
        /// Adds an indent betterment to this list.
        /// </summary>
        /// <param name="indentBetterment"></param>
        internal void Add(IndentBetterment indentBetterment)
        {
            // AddNew goes through AddNewCore, so the item is already in the list when the indent
            // values are copied into it and its lists are created.
            InvoiceBetterment betterment = base.AddNew();
            betterment.CopyContent(indentBetterment, betterment);
            betterment.CreateLists();
        }

        /// <summary>
        /// gibt die TenderPosition anhand der TenderPositionId zurück
        /// </summary>
        /// <param name="tenderPositionId"></param>
        internal TenderPosition GetPosition(long tenderPositionId)
        {
            TenderPosition position = null;
            // Items are taken in list order and the first non-null match ends the loop; null is
            // returned for an empty list or when no item knows the id.
            foreach (TenderPosition betterment in (System.Collections.IEnumerable)this)
            {
                position = betterment.GetPositionByPosition(tenderPositionId);
                if (position != null)
                {
                    break;
                }
            }
            return position;
        }

        private bool _disposedValue = false;
        protected override void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call do nothing; items are disposed only when the
            // call has disposing set to true.
            if (!this._disposedValue)
            {
                if (disposing)
                {
                    foreach (InvoiceBetterment item in this)
                    {
                        item.Dispose();
                    }
                }
            }

            this._disposedValue = true;
        }
        #endregion


    }
}
