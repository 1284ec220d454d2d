/*
 * Settable snapshot of one position or betterment in an article combination: its article, its
 * LinkArticleColorSizeId, and the quantity ratio, type and rounding that tie it to the item it
 * belongs to. Childs holds the entries nested below it.
 */
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination
{
    public class PreSelectionChildObject
    {
        public long ArticleId { get; set; }
        public Quantity BelongsToQuantityDenominator { get; set; }
        public Quantity BelongsToQuantityNumerator { get; set; }
        public QuantityTypeEnum? BelongsToQuantityType { get; set; }
        public int? BelongsToResultRoundDigits { get; set; }
        public long LinkArticleColorSizeId { get; set; }
        public List<PreSelectionChildObject> Childs { get; set; }

        /// <summary>
        /// Childs starts as an empty list so callers can add to it at once; neither Create overload
        /// fills it, because the caller builds the tree.
        /// </summary>
        public PreSelectionChildObject()
        {
            Childs = new List<PreSelectionChildObject>();
        }

        /// <summary>
        /// A position's BelongsToQuantity fields and rounding are copied one to one, along with its
        /// article and LinkArticleColorSizeId.
        /// </summary>
        public static PreSelectionChildObject Create<T>(POPositionBase<T> position) where T : POPositionBase<T>
        {
            return new PreSelectionChildObject
            {
                ArticleId = position.ArticleId,
                BelongsToQuantityDenominator = position.BelongsToQuantityDenominator,
                BelongsToQuantityNumerator = position.BelongsToQuantityNumerator,
                BelongsToQuantityType = position.BelongsToQuantityType,
                BelongsToResultRoundDigits = position.BelongsToResultRoundDigits,
                LinkArticleColorSizeId = position.LinkArticleColorSizeId
            };
        }

        /// <summary>
        /// Betterments keep their ratio in RatioToPosition, so its Numerator and Denominator fill
        /// the same two BelongsToQuantity fields that a position fills directly, and both kinds can
        /// be read alike.
        /// </summary>
        public static PreSelectionChildObject Create<T>(POBettermentBase<T> position) where T : POBettermentBase<T>
        {
            return new PreSelectionChildObject
            {
                ArticleId = position.ArticleId,
                BelongsToQuantityDenominator = position.RatioToPosition.Denominator,
                BelongsToQuantityNumerator = position.RatioToPosition.Numerator,
                BelongsToQuantityType = position.BelongsToQuantityType,
                BelongsToResultRoundDigits = position.BelongsToResultRoundDigits,
                LinkArticleColorSizeId = position.LinkArticleColorSizeId
            };
        }
    }
}
