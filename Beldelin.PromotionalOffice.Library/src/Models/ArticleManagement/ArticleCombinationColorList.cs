/*
 * Holds the colors of one article combination. MyParent is null unless the list's parent is an
 * ArticleCombinationItem, and ContainsColorId scans the current items for a color id.
 */
using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleCombinationColorList : BusinessBindingListBase<ArticleCombinationColorList, ArticleCombinationColorItem>
    {
        internal ArticleCombinationItem MyParent { get { return Parent as ArticleCombinationItem; } }

        public bool ContainsColorId(long colorId)
        {
            foreach (var item in this)
            {
                if (item.ColorId == colorId) return true;
            }
            return false;
        }
    }
}
