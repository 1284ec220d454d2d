/*
 * Builds the data behind a dialog that moves stock of one article variant from one storage area to
 * another. CreateObject copies the source location, area and article fields from a selected stock
 * overview row, and the dialog fills in the target area later.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Views;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    public class RebookArticleDialogObject
    {
        public long LinkArticleColorSizeId { get; set; }
        public int StorageLocationId { get; set; }
        public string StorageLocationName { get; set; }
        public int StorageAreaIdFrom { get; set; }
        public string StorageAreaNameFrom { get; set; }
        public string ArticleName { get; set; }
        public long HandleLacs { get; set; }

        public int StorageAreaIdTarget { get; set; }
        public Quantity Quantity { get; set; }
        public Quantity QuantityMaximum { get; set; }

        /// <summary>
        /// Quantity starts at the free stock, which is total minus the amount in use, and the same
        /// value becomes the upper limit. For example, 10 in stock with 3 in use gives 7 for both.
        /// StorageAreaIdTarget stays 0 until it is set.
        /// </summary>
        public static RebookArticleDialogObject CreateObject(StockOverviewItem selectedRow)
        {
            return new RebookArticleDialogObject
                       {
                           LinkArticleColorSizeId = selectedRow.LinkArticleColorSizeId,
                           StorageLocationId = selectedRow.StorageLocationId,
                           StorageLocationName = selectedRow.StorageLocationName,
                           StorageAreaIdFrom = selectedRow.StorageAreaId,
                           StorageAreaNameFrom = selectedRow.StorageAreaName,
                           ArticleName = selectedRow.ArticleName,
                           HandleLacs = selectedRow.HandleLacs,
                           Quantity = selectedRow.StockAmountTotal - selectedRow.AmountInUse,
                           QuantityMaximum = selectedRow.StockAmountTotal - selectedRow.AmountInUse
                       };
        }
    }
}
