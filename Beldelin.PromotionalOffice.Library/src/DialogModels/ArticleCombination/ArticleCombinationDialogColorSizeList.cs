// Common
using System;

// Common

// Internal
using Beldelin.PromotionalOffice.Library.Properties;

// External
using Csla;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination {
    [Serializable]
    public class ArticleCombinationDialogColorSizeList : BusinessBindingListBase<ArticleCombinationDialogColorSizeList, ArticleCombinationDialogColorSizeItem> {
        /// <summary>
        /// Linear search that returns the first item with an equal id, or null if none matches.
        /// Because nullable equality treats null == null as true, a null argument returns the first
        /// item whose LinkArticleColorSizeId is null.
        /// </summary>
        public ArticleCombinationDialogColorSizeItem GetByLacsId(long? linkArticleColorSizeId) {
            foreach (ArticleCombinationDialogColorSizeItem colorSize in this) {
                if (colorSize.LinkArticleColorSizeId == linkArticleColorSizeId) {
                    return colorSize;
                }
            }
            return null;
        }
    }
}
