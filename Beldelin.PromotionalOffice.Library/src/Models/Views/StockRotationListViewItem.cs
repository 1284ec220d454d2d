/*
 * Holds one stock movement row from the StockRotationListView view. Create fills it by column
 * position, so the view's columns must stay in the order it reads; empty dates become null, and
 * the last column becomes a three-state flag.
 */
using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.Views {
    [Serializable]
    public class StockRotationListViewItem {
        public long StockRotationId { get; private set; }
        public Quantity ChangedQuantity { get; private set; }
        public Quantity NewStockQuantity { get; private set; }
        public string Notice { get; private set; }
        public long LinkArticleColorSizeId { get; private set; }
        public string DeliveryNoteNumber { get; private set; }
        public DateTime? DucumentDate { get; private set; }
        public string TargetName { get; private set; }
        public string TargetNumber { get; private set; }
        public int StorageAreaId { get; private set; }
        public int StorageLocationId { get; private set; }
        public DateTime? UpdateTime { get; private set; }
        public PrimaryReferenceType PrimaryReferenceType { get; private set; }
        public long HandleLacs { get; private set; }
        /// <summary>
        /// Derived, not stored: a HandleLacs of 0 gives false, and any other value, such as 42,
        /// gives true.
        /// </summary>
        public bool HasBetterment { get { return HandleLacs != 0; } }

        /// <summary>
        /// Unlike the other properties, Calculated and StorageAreaName have public setters, so
        /// callers may overwrite them after loading.
        /// </summary>
        public bool? Calculated { get; set; } 

        public string StorageAreaName { get; set; }

        /// <summary>
        /// Reads columns 0 to 17 strictly by position; adding or reordering columns in the view
        /// shifts every value after the change.
        /// </summary>
        public static StockRotationListViewItem Create(Csla.Data.SafeDataReader safeDataReader) {
            StockRotationListViewItem stockRotationListViewItem = new StockRotationListViewItem();
            stockRotationListViewItem.StockRotationId = safeDataReader.GetInt64(0);
            stockRotationListViewItem.LinkArticleColorSizeId = safeDataReader.GetInt64(1);
            stockRotationListViewItem.HandleLacs = safeDataReader.GetInt64(2);
            // The cast to the enum does not check that the stored number is a defined member.
            stockRotationListViewItem.PrimaryReferenceType = (PrimaryReferenceType) safeDataReader.GetInt32(3);
            stockRotationListViewItem.ChangedQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(safeDataReader, 4, 5);
            stockRotationListViewItem.NewStockQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(safeDataReader, 6, 7);
            var updateTime = safeDataReader.GetSmartDate(8);
            // An empty SmartDate becomes null instead of a placeholder date; the same applies to
            // the document date below.
            stockRotationListViewItem.UpdateTime = !updateTime.IsEmpty ? (DateTime?)updateTime.Date : null;
            stockRotationListViewItem.StorageLocationId = safeDataReader.GetInt32(9);
            stockRotationListViewItem.StorageAreaId = safeDataReader.GetInt32(10);
            stockRotationListViewItem.TargetNumber = safeDataReader.GetString(11);
            stockRotationListViewItem.TargetName = safeDataReader.GetString(12);
            stockRotationListViewItem.Notice = safeDataReader.GetString(13);
            var documentDate = safeDataReader.GetSmartDate(14);
            stockRotationListViewItem.DucumentDate = !documentDate.IsEmpty ? (DateTime?)documentDate.Date : null;
            stockRotationListViewItem.DeliveryNoteNumber = safeDataReader.GetString(15);
            stockRotationListViewItem.StorageAreaName = safeDataReader.GetString(16);
            // Unboxing to long? only works if the column comes back as a 64-bit integer or null;
            // then 0 gives false, any other number true, and null stays null.
            var calculated = (long?) safeDataReader.GetValue(17);
            stockRotationListViewItem.Calculated = calculated != null ? (bool?) (calculated != 0) : null;
            return stockRotationListViewItem;
        }
    }
}
