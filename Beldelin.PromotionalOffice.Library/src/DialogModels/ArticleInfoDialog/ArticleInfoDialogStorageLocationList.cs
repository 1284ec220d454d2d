/*
 * Collection of the storage locations of one color/size item.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    using Models;
    using System;

    [Serializable]
    public class ArticleInfoDialogStorageLocationList : DisposableBusinessListBase<ArticleInfoDialogStorageLocationList, ArticleInfoDialogStorageLocationItem >
    {
        public ArticleInfoDialogStorageLocationList()
        { }

        /// <summary>
        /// Linear scan that returns the first location whose id equals the int argument widened to
        /// long, or null when none matches.
        /// </summary>
        public ArticleInfoDialogStorageLocationItem GetItem(int storageLocationId)
        {
            foreach (var item in this)
            {
                if (item.StorageLocationId == storageLocationId)
                    return item;
            }
            return null;
        }
    }
}
