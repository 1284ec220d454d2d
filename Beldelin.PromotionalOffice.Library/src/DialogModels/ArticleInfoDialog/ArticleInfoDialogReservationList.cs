/*
 * Collection of the reservation items of one storage location; StorageLocationItem adds up their
 * reserved amounts.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    using Models;
    using System;

    [Serializable]
    public class ArticleInfoDialogReservationList : DisposableBusinessListBase<ArticleInfoDialogReservationList, ArticleInfoDialogReservationItem >
    {
        public ArticleInfoDialogReservationList()
        { }
    }
}
