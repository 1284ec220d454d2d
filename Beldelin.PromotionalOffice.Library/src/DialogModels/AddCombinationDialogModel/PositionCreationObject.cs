using System;

using Csla;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    /// <summary>
    /// Root of the item tree: unlike PositionCreationItem it is not marked as a child, and its
    /// price tiers use the caller's base quantity.
    /// </summary>
    [Serializable]
    public class PositionCreationObject : BusinessBase<PositionCreationObject>
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="priceBaseQuantity"></param>
        public PositionCreationObject(Quantity priceBaseQuantity)
        {

            // Selling and buying tiers get the same price base quantity passed in.
            this.SellingRelays = new SmallRelayList(priceBaseQuantity);
            this.BuyingRelays = new SmallRelayList(priceBaseQuantity);
            // Created here so ChildItems is not null after construction, even when there are no
            // children.
            this.ChildItems = new PositionCreationItemList();
        }

        /// <summary>
        /// Gets or sets the ArticleId for references
        /// </summary>
        public long LinkArticleColorSizeId { get; set; }

        /// <summary>
        /// Gets or sets Quantity for min quantity calculation
        /// </summary>
        public Quantity MinimumQuantity { get; set; }

        /// <summary>
        /// Gets or sets IsProductionArticle
        /// </summary>
        public bool IsProductionArticle { get; set; }

        /// <summary>
        /// Gets or sets ChildItems
        /// </summary>
        public PositionCreationItemList ChildItems { get; set; }

        /// <summary>
        /// Gets or sets SellingRelays
        /// </summary>
        public SmallRelayList SellingRelays { get; set; }

        /// <summary>
        /// Gets or sets BuyingRelays
        /// </summary>

        public SmallRelayList BuyingRelays { get; set; }

        /// <summary>
        /// Gets or sets ArticleId
        /// </summary>
        public long ArticleId { get; set; }
    }
}
