/*
 * Builds and queries the color and size combinations an article offers, either from its enabled
 * ArticleColorSize records via PossibleColorSize.Create or by copying another set item by item.
 * Every lookup scans the list linearly and returns the first match. The filter methods return new
 * lists that keep only the first entry for each color or size, optionally limited to one fixed
 * size or color. Later entries with the same key are dropped, so list order decides which entry
 * represents a color or size.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.SelectionLists;

namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    [Serializable]
    public class PossibleColorSizeList : Csla.BusinessBindingListBase<PossibleColorSizeList, PossibleColorSize>
    {
        /// <summary>
        /// Entries whose Enabled is not true are skipped. The shared arguments, including the
        /// special price cache, are passed unchanged to each PossibleColorSize.Create call.
        /// </summary>
        public void Create(IEnumerable<ArticleColorSize> articleColorSizes, long? customerId, Quantity sellingPriceBaseQuantity, Quantity buyingPriceBaseQuantity, List<long> priceGroupSignIdList, DateTime insertDateForPriceCalculation, ColorSelectionList colorList, SizeSelectionList sizeList, Dictionary<long, SpecialPriceList> specialPriceListCache)
        {
            foreach (var articleColorSize in articleColorSizes)
                if (articleColorSize.Enabled == true)
                    Add(PossibleColorSize.Create(articleColorSize, customerId, sellingPriceBaseQuantity, buyingPriceBaseQuantity, priceGroupSignIdList, insertDateForPriceCalculation, colorList, sizeList, specialPriceListCache));
        }
        /// <summary>
        /// Unlike the other lookups, which return null when nothing matches, this one throws
        /// InvalidDataException, so callers must only pass an id known to be in the list.
        /// </summary>
        public PossibleColorSize GetByLacsId(long linkArticleColorSizeId)
        {
            foreach (var possibleColorSize in this)
                if (possibleColorSize.LinkArticleColorSizeId == linkArticleColorSizeId)
                    return possibleColorSize;
            throw new System.IO.InvalidDataException();
        }

        /// <summary>
        /// Each source entry gets a new PossibleColorSize built from its customer, price group and
        /// date values, then has its ids and names copied across.
        /// </summary>
        internal void CopyFrom(IEnumerable<PossibleColorSize> possibleColorSizes)
        {
            foreach (var possibleColorSize in possibleColorSizes)
            {
                var possibleColorSizeClone = new PossibleColorSize(possibleColorSize.CustomerId, possibleColorSize.PriceGroupSignIdList, possibleColorSize.InsertDateForPriceCalculation);
                possibleColorSizeClone.LinkArticleColorSizeId = possibleColorSize.LinkArticleColorSizeId;
                possibleColorSizeClone.ColorId = possibleColorSize.ColorId;
                possibleColorSizeClone.ColorName = possibleColorSize.ColorName;
                possibleColorSizeClone.SizeId = possibleColorSize.SizeId;
                possibleColorSizeClone.SizeName = possibleColorSize.SizeName;
                // The clone gets its own RelayList, so changes to that list do not touch the
                // source's list, although the relay entries added to it are the source's own
                // entries.
                possibleColorSizeClone.ArticleSellingRelays = RelayList.NewRelayList();
                foreach (var possibleColorSizeRelay in possibleColorSize.ArticleSellingRelays)
                    possibleColorSizeClone.ArticleSellingRelays.Add(possibleColorSizeRelay);
                // Child entries are copied through the child list's own CopyFrom before the clone
                // is added.
                possibleColorSizeClone.Childs.CopyFrom(possibleColorSize.Childs);
                Add(possibleColorSizeClone);
            }
        }

        /// <summary>
        /// Returns the first entry matching both ids, or null when that pair is absent.
        /// </summary>
        public PossibleColorSize GetByColorAndSizeId(long colorId, long sizeId)
        {
            foreach (var possibleColorSize in this)
            {
                if (possibleColorSize.ColorId == colorId && possibleColorSize.SizeId == sizeId)
                    return possibleColorSize;
            }
            return null;
        }
        /// <summary>
        /// Keeps entries with the given size, at most one per color. For example, (red,M),
        /// (blue,M), (red,L) with size M gives (red,M), (blue,M).
        /// </summary>
        public PossibleColorSizeList GetColorFilteredAndSizeRestricted(long sizeId)
        {
            PossibleColorSizeList result = new PossibleColorSizeList();
            foreach (var possibleColorSize in this)
                if (possibleColorSize.SizeId == sizeId && !result.ContainsColorId(possibleColorSize.ColorId))
                    result.Add(possibleColorSize);
            return result;
        }
        /// <summary>
        /// Keeps the first entry per color across all sizes. For example, (red,M), (blue,M),
        /// (red,L) gives (red,M), (blue,M).
        /// </summary>
        public PossibleColorSizeList GetColorFiltered()
        {
            PossibleColorSizeList result = new PossibleColorSizeList();
            foreach (var possibleColorSize in this)
                if (!result.ContainsColorId(possibleColorSize.ColorId))
                    result.Add(possibleColorSize);
            return result;
        }
        /// <summary>
        /// Searches the list it is called on. The filters call it on the result being built, so it
        /// checks only the entries already kept.
        /// </summary>
        private bool ContainsColorId(long colorId)
        {
            foreach (var possibleColorSize in this)
                if (possibleColorSize.ColorId == colorId)
                    return true;
            return false;
        }
        /// <summary>
        /// Keeps entries with the given color, at most one per size, in first-seen order.
        /// </summary>
        public PossibleColorSizeList GetSizeFilteredAndColorRestricted(long colorId)
        {
            PossibleColorSizeList result = new PossibleColorSizeList();
            foreach (var possibleColorSize in this)
                if (possibleColorSize.ColorId == colorId && !result.ContainsSizeId(possibleColorSize.SizeId))
                    result.Add(possibleColorSize);
            return result;
        }

        /// <summary>
        /// Keeps the first entry per size across all colors.
        /// </summary>
        public PossibleColorSizeList GetSizeFiltered()
        {
            PossibleColorSizeList result = new PossibleColorSizeList();
            foreach (var possibleColorSize in this)
                if (!result.ContainsSizeId(possibleColorSize.SizeId))
                    result.Add(possibleColorSize);
            return result;
        }
        private bool ContainsSizeId(long sizeId)
        {
            foreach (var possibleColorSize in this)
                if (possibleColorSize.SizeId == sizeId)
                    return true;
            return false;
        }

        /// <summary>
        /// Returns the first entry of that color, with whatever size it has, or null.
        /// </summary>
        public PossibleColorSize GetByColorId(long colorId)
        {
            foreach (var possibleColorSize in this)
                if (possibleColorSize.ColorId == colorId)
                    return possibleColorSize;
            return null;
        }

        /// <summary>
        /// Returns the first entry of that size, with whatever color it has, or null.
        /// </summary>
        public PossibleColorSize GetBySizeId(long sizeId)
        {
            foreach (var possibleColorSize in this)
                if (possibleColorSize.SizeId == sizeId)
                    return possibleColorSize;
            return null;
        }

        internal void AddFast(IEnumerable<ArticleColorSize> articleColorSizes, ArticleCombinationColorList selectedColors, ArticleCombinationSizeList selectedSizes, long? customerId, Quantity sellingPriceBaseQuantity, Quantity buyingPriceBaseQuantity, List<long> priceGroupSignIdList, DateTime insertDateForPriceCalculation, ColorSelectionList colorList, SizeSelectionList sizeList, Dictionary<long, SpecialPriceList> specialPriceListCache)
        {
            // List change notifications are switched off while adding in bulk and switched back on
            // afterwards.
            this.RaiseListChangedEvents = false;
            foreach (var articleColorSize in articleColorSizes)
                if (articleColorSize.Enabled == true)
                    if (selectedColors.Count == 0 || selectedColors.ContainsColorId(articleColorSize.ColorId))
                        if (selectedSizes.Count == 0 || selectedSizes.ContainsSizeId(articleColorSize.SizeId))
                            Add(PossibleColorSize.Create(articleColorSize, customerId, sellingPriceBaseQuantity, buyingPriceBaseQuantity, priceGroupSignIdList, insertDateForPriceCalculation, colorList, sizeList, specialPriceListCache));
            this.RaiseListChangedEvents = true;
        }
    }
}
