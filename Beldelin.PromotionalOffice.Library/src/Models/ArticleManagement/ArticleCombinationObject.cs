/*
 * Root editable object that loads every combination defined for one source article, together with
 * the colors and sizes chosen for each combination. A single command runs three SELECTs filtered
 * by the article id; the reader walks the combination rows, then the color rows, then the size
 * rows. Colors and sizes are buffered and attached to their parent combination by
 * ArticleCombinationId only after all rows are read. Saving delegates entirely to the child
 * objects through the field manager.
 */
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using Csla;
    using Csla.Data;
    using Beldelin.PromotionalOffice.DataLayer;

    [Serializable]
    public class ArticleCombinationObject : BusinessBase<ArticleCombinationObject>
    {
        #region Field-Declaration

        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);
        private static readonly PropertyInfo<ArticleCombinationList> ArticleCombinationsProperty = RegisterProperty<ArticleCombinationList>(p => p.ArticleCombinations);

        #endregion Field-Declaration

        #region Properties

        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        /// <summary>
        /// Lazily creates an empty list on first access, so the property never returns null and the
        /// fetch can add to it directly.
        /// </summary>
        public ArticleCombinationList ArticleCombinations
        {
            get
            {
                if (!FieldManager.FieldExists(ArticleCombinationsProperty))
                {
                    LoadProperty(ArticleCombinationsProperty, new ArticleCombinationList());
                }
                return GetProperty(ArticleCombinationsProperty);
            }
        }

        #endregion Properties

        #region Factory Methods
        /// <summary>
        /// Goes through the data portal, which calls DataPortal_Fetch with the article id as
        /// criteria.
        /// </summary>
        public static ArticleCombinationObject GetObject(long articleId)
        {
            return DataPortal.Fetch<ArticleCombinationObject>(articleId);
        }
        #endregion Factory Methods

        #region Data Access

        protected void DataPortal_Fetch(long articleId)
        {
            ArticleId = articleId;
            // Buffers so the child rows can be attached after the reader is finished and every
            // combination is in the list.
            var colorItems = new List<ArticleCombinationColorItem>();
            var sizesItems = new List<ArticleCombinationSizeItem>();
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // The three SELECTs must stay in this order, because the loops below advance
                    // with NextResult and assume combinations, then colors, then sizes. The color
                    // and size queries select by a subquery on the same SourceArticleId, so they
                    // only return rows belonging to the combinations loaded first.
                    cmd.CommandText = "\r\nSELECT \r\n\t[ArticleCombination].[ArticleCombinationId] ,\r\n\t[ArticleCombination].[SourceArticleId] ,\r\n\t[ArticleCombination].[SourceLinkArticleColorSizeId] ,\r\n\t[ArticleCombination].[TargetArticleId] ,\r\n\t[ArticleCombination].[CombinationType] ,\r\n\t[ArticleCombination].[CombinationNumber] ,\r\n\t[ArticleCombination].[QuantityNumeratorAmount],\r\n\t[ArticleCombination].[QuantityNumeratorUnit],\r\n\t[ArticleCombination].[QuantityDenominatorAmount],\r\n\t[ArticleCombination].[QuantityDenominatorUnit],\r\n\t[ArticleCombination].[QuantityTypeName],\r\n\t[ArticleCombination].[ResultRoundDigits],\r\n\t[ArticleCombination].[UseSizesFromArticleCombinationId] ,\r\n\t[ArticleCombination].[UseColorsFromArticleCombinationId] ,\r\n    [ArticleCombination].[SortNumber] ,\r\n\t[ArticleCombination].[TIMESTAMP] \r\nFROM \r\n\t[ArticleCombination] \r\nWHERE \r\n\t[ArticleCombination].[SourceArticleId] = @articleId\r\n\t\r\nSELECT \r\n\t[ArticleCombinationColor].[ArticleCombinationColorId] ,\r\n\t[ArticleCombinationColor].[ArticleCombinationId] ,\r\n\t[ArticleCombinationColor].[ColorId] ,\r\n\t[ArticleCombinationColor].[TIMESTAMP]\r\nFROM \r\n\t[ArticleCombinationColor] \r\nWHERE \r\n\t[ArticleCombinationColor].[ArticleCombinationId] IN \r\n\t\t(\r\n\t\t\tSELECT \r\n\t\t\t\t[ArticleCombination].[ArticleCombinationId] \r\n\t\t\tFROM \r\n\t\t\t\t[ArticleCombination] \r\n\t\t\tWHERE \r\n\t\t\t\t[ArticleCombination].[SourceArticleId] = @articleId\r\n\t\t)\r\nSELECT \r\n\t[ArticleCombinationSize].[ArticleCombinationSizeId] ,\r\n\t[ArticleCombinationSize].[ArticleCombinationId] ,\r\n\t[ArticleCombinationSize].[SizeId] ,\r\n\t[ArticleCombinationSize].[TIMESTAMP]\r\nFROM \r\n\t[ArticleCombinationSize]\r\nWHERE \r\n\t[ArticleCombinationSize].[ArticleCombinationId] IN \r\n\t\t(\r\n\t\t\tSELECT \r\n\t\t\t\t[ArticleCombination].[ArticleCombinationId] \r\n\t\t\tFROM \r\n\t\t\t\t[ArticleCombination] \r\n\t\t\tWHERE \r\n\t\t\t\t[ArticleCombination].[SourceArticleId] = @articleId\r\n\t\t)";
                    cmd.Parameters.AddWithValue("articleId", articleId);
                    using (SafeDataReader dr = cmd.ExecuteSafeReader())
                    {
                        while (dr.Read())
                        {
                            ArticleCombinations.Add(ArticleCombinationItem.FetchItem(dr));
                        }
                        dr.NextResult();
                        while (dr.Read())
                        {
                            colorItems.Add(ArticleCombinationColorItem.FetchItem(dr));
                        }
                        dr.NextResult();
                        while (dr.Read())
                        {
                            sizesItems.Add(ArticleCombinationSizeItem.FetchItem(dr));
                        }

                    }
                }
            }
            // Each color and size row is looked up by its ArticleCombinationId and appended to
            // that combination's selected colors or sizes.
            foreach (var item in colorItems)
            {
                var combiItem = this.ArticleCombinations.GetByPrimaryId(item.ArticleCombinationId);
                combiItem.SelectedColors.Add(item);
            }
            foreach (var item in sizesItems)
            {
                var combiItem = this.ArticleCombinations.GetByPrimaryId(item.ArticleCombinationId);
                combiItem.SelectedSizes.Add(item);
            }
        }

        /// <summary>
        /// Insert and update both just save the child combinations; this object writes no row of
        /// its own.
        /// </summary>
        protected override void DataPortal_Update()
        {
            FieldManager.UpdateChildren(this);
        }

        protected override void DataPortal_Insert()
        {
            FieldManager.UpdateChildren(this);
        }
        #endregion Data Access
    }
}
