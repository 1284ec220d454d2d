using System;

using Csla;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    /// <summary>
    /// One node of the combination tree; its ChildItems can hold further items, so nesting can go
    /// to any depth.
    /// </summary>
    [Serializable]
    public class PositionCreationItem : BusinessBase<PositionCreationItem>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PositionCreationItem()
        {
            // All three lists are created up front so they are not null on a fresh item, even when
            // empty.
            this.ChildItems = new PositionCreationItemList();
            // Item tiers always start with a price base quantity of 1, unlike the root object,
            // which takes it from the caller.
            this.SellingRelays = new SmallRelayList(new Quantity(1));
            this.BuyingRelays = new SmallRelayList(new Quantity(1));

            // mark object as a child
            this.MarkAsChild();
        }

        /// <summary>
        /// Gets or sets the ArticleId for references
        /// </summary>
        public long LinkArticleColorSizeId { get; set; }

        /// <summary>
        /// Gets or sets ArticleType
        /// </summary>
        public PrimaryReferenceType ArticleType { get; set; }

        /// <summary>
        /// Gets or sets QuantityType
        /// </summary>
        public DialogModels.ArticleCombination.QuantityTypeEnum QuantityType { get; set; }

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
        /// Gets or sets QuantityNumerator
        /// </summary>
        public Quantity QuantityNumerator { get; set; }

        /// <summary>
        /// Gets or sets QuantityDenominator
        /// </summary>
        public Quantity QuantityDenominator { get; set; }

        /// <summary>
        /// Sets the number of fractional digits (digits after the comma)
        /// </summary>
        public int ResultRoundDigits { get; set; }

        /// <summary>
        /// Gives the possibility to select a different QuantityIndent to the one that is configured on the position type
        /// </summary>
        public Quantity QuantityForIndent { get; set; }
    }
}
