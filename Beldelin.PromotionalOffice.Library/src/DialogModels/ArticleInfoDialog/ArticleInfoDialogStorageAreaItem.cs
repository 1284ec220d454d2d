/*
 * One storage area inside a storage location, identified by StorageAreaId. Name and notice start
 * empty, and both quantities stay null until set. StorageLocationItem sums TotalAmount and
 * AmountInUse over all its areas.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    using Common;
    using Models;
    using System;

    [Serializable()]
    public class ArticleInfoDialogStorageAreaItem : DisposableBusinessBase<ArticleInfoDialogStorageAreaItem>
    {
        public ArticleInfoDialogStorageAreaItem()
        {
            this.StorageAreaName = String.Empty;
            this.StorageAreaNotice = String.Empty;
        }

        protected override object GetIdValue()
        {
            return this.StorageAreaId;
        }

        public string StorageAreaName { get; internal set; }
        public Quantity TotalAmount { get; internal set; }
        public long StorageAreaId { get; internal set; }
        public Quantity AmountInUse { get; internal set; }
        public string StorageAreaNotice { get; internal set; }
    }
}
