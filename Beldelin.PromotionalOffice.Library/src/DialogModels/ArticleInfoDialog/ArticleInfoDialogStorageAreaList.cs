/*
 * Collection of the storage area items of one storage location, the source of its total and in-use
 * sums.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    using Models;
    using System;

    [Serializable]
    public class ArticleInfoDialogStorageAreaList : DisposableBusinessListBase<ArticleInfoDialogStorageAreaList, ArticleInfoDialogStorageAreaItem >
    {
        public ArticleInfoDialogStorageAreaList()
        { }
    }
}
