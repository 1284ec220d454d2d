/*
 * One reservation on the stock of a storage location: the number and name of its target, plus the
 * reserved amount. The amount stays null until set and is summed by
 * StorageLocationItem.ReservatedAmount.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    using Common;
    using Models;
    using System;

    [Serializable()]
    public class ArticleInfoDialogReservationItem : DisposableBusinessBase<ArticleInfoDialogReservationItem>
    {
        public ArticleInfoDialogReservationItem()
        {
            this.ReservationTargetNumber = String.Empty;
            this.ReservationTargetName = String.Empty;
        }

        public string ReservationTargetNumber { get; internal set; }
        public string ReservationTargetName { get; internal set; }
        public Quantity ReservatedAmount { get; internal set; }
    }
}
