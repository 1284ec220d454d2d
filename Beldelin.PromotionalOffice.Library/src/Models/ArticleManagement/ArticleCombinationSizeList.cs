/*
 * Holds the sizes of one article combination and checks whether a size is already present.
 */
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [System.Serializable]
    public class ArticleCombinationSizeList : BusinessBindingListBase<ArticleCombinationSizeList, ArticleCombinationSizeItem>
    {
        /// <summary>
        /// Null when the list is not owned by an ArticleCombinationItem.
        /// </summary>
        internal ArticleCombinationItem MyParent => Parent as ArticleCombinationItem;

        public bool ContainsSizeId(long sizeId)
        {
            foreach (ArticleCombinationSizeItem item in this)
                if (item.SizeId == sizeId)
                    return true;

            return false;
        }
    }
}
