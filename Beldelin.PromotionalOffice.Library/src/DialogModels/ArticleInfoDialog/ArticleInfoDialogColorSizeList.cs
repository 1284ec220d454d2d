/*
 * Keeps the color/size items and finds one by a linear scan, which returns the first match, or
 * null when none matches.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    using Models;
    using System;

    [Serializable]
    public class ArticleInfoDialogColorSizeList : DisposableBusinessListBase<ArticleInfoDialogColorSizeList, ArticleInfoDialogColorSizeItem >
    {
        public ArticleInfoDialogColorSizeList()
        { }

        public ArticleInfoDialogColorSizeItem GetItem(long linkArticleColorSizeId)
        {
            foreach (var item in this)
            {
                if (item.LinkArticleColorSizeId == linkArticleColorSizeId)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Matches on both ids. The int arguments are widened to long for the comparison, and the
        /// order is size first, then color.
        /// </summary>
        public ArticleInfoDialogColorSizeItem GetItem(int sizeId, int colorId)
        {
            foreach (var item in this)
            {
                if (item.ColorId == colorId && item.SizeId == sizeId)
                    return item;
            }
            return null;
        }
    }
}
