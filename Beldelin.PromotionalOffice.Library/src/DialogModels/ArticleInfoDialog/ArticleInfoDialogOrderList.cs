/*
 * Collection of the purchase order items of one storage location, whose totals StorageLocationItem
 * adds up.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    using Models;
    using System;

    [Serializable]
    public class ArticleInfoDialogOrderList : DisposableBusinessListBase<ArticleInfoDialogOrderList, ArticleInfoDialogOrderItem >
    {
        public ArticleInfoDialogOrderList()
        { }
    }
}
