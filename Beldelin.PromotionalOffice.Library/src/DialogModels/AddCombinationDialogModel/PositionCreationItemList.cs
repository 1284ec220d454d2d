/*
 * Holds the child items of a PositionCreationItem or PositionCreationObject, so items can nest,
 * and keeps its own article link id apart from the items.
 */
using System;

using Csla;

namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    [Serializable]
    public class PositionCreationItemList : BusinessBindingListBase<PositionCreationItemList, PositionCreationItem>
    {
        /// <summary>
        /// Gets or sets the ArticleId for references
        /// </summary>
        public long LinkArticleColorSizeId { get; set; }

        #region Constructors

        /// <summary>
        /// Starts empty, and each item marks itself as a child when constructed.
        /// </summary>
        public PositionCreationItemList()
        { }

        #endregion

    }


}
