/*
 * An editable child list of storage corrections. It can be created empty, or filled from a data
 * reader with one item per row.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class StockReceiptStorageCorrectionList : BusinessBindingListBase<StockReceiptStorageCorrectionList, StockReceiptStorageCorrectionItem>
    {
        #region constructor

        /// <summary>
        /// Blocks the binding list's add-new path, so bound controls cannot add blank items; items
        /// are built with StockReceiptStorageCorrectionItem.NewObject and then added.
        /// </summary>
        protected override object AddNewCore()
        {
            throw new NotSupportedException("use Add() with new object instead");
        }

        #endregion

        #region factory Methods

        public static StockReceiptStorageCorrectionList CreateNew()
        {
            return DataPortal.CreateChild<StockReceiptStorageCorrectionList>();
        }

        #endregion

        #region data access

        internal static StockReceiptStorageCorrectionList GetList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<StockReceiptStorageCorrectionList>(dr);
        }

        private void Child_Fetch(SafeDataReader dr)
        {
            // List-changed events are turned off while the reader is consumed, so binding does not
            // react to each row, and are turned back on afterwards.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(StockReceiptStorageCorrectionItem.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }

        #endregion
    }
}
