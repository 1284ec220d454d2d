/*
 * Holds the offset items of one stock receipt. Fetching creates one item per reader row until the
 * reader is exhausted. Both AddNew paths are blocked, so callers add items built with
 * StockReceiptToOffsetItem.NewObject. GetByIndentManagerIds looks up an item by its pair of indent
 * manager ids and throws DataNotFoundException when none matches.
 */
using System;
using System.Data.SqlClient;

using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Security;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    /// <summary>
    /// StockReceiptToOffsetList (editable child list).<br/>
    /// This is a generated base class of <see cref="StockReceiptToOffsetList"/> business object.
    /// This class is child of <see cref="StockReceipt"/> editable root object.<br/>
    /// The items of the collection are <see cref="StockReceiptToOffsetItem"/> objects.
    /// </summary>
    [Serializable]
    public class StockReceiptToOffsetList : BusinessBindingListBase<StockReceiptToOffsetList, StockReceiptToOffsetItem>
    {
        #region Collection Business Methods

        /// <summary>
        /// Adds a new <see cref="StockReceiptToOffsetItem"/> item to the collection.
        /// </summary>
        /// <returns>The new <see cref="StockReceiptToOffsetItem"/> item.</returns>
        protected override object AddNewCore()
        {
            // Binding-driven creation is refused because a new item needs a unit, which only
            // NewObject can supply.
            throw new System.NotSupportedException("use Add() with new object instead");
        }

        #endregion
    
        #region Factory Methods
    
        private void Child_Fetch(SafeDataReader dr)
        {
            // Change events stay off while loading so bindings are not notified once per row, and
            // are switched back on after the last row.
            this.RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(StockReceiptToOffsetItem.GetObject(dr));
            }
            this.RaiseListChangedEvents = true;
        }
        #endregion


        /// <summary>
        /// The error flag of Obsolete turns any call to this method into a compile error.
        /// </summary>
        [Obsolete("use Add() with new object instead", true)]
        public new StockReceiptToOffsetItem AddNew()
        {
            return base.AddNew();
        }

        public static StockReceiptToOffsetList CreateNew()
        {
            return  DataPortal.CreateChild<StockReceiptToOffsetList>();
        }

        internal static StockReceiptToOffsetList GetList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<StockReceiptToOffsetList>(dr);
        }

        public StockReceiptToOffsetItem GetByIndentManagerIds(Guid? indentManagerPositionDataId, Guid? indentManagerBettermentDataId)
        {
            foreach (var item in this)
            {
                // Nullable comparison treats null as equal to null, so passing a position id with
                // a null betterment id matches only position-linked items; the first match is
                // returned.
                if(item.IndentManagerPositionDataId == indentManagerPositionDataId
                && item.IndentManagerBettermentDataId == indentManagerBettermentDataId)
                {
                    return item;
                }
            }
            // Thrown when no item has exactly this pair of ids.
            throw new Beldelin.PromotionalOffice.DataLayer.DataNotFoundException(String.Format("OffsetItem not found for IndentManagerPositionDataId='{0}' IndentManagerBettermentDataId='{1}'", indentManagerPositionDataId, indentManagerBettermentDataId));
        }
    }
}
