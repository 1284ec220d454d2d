/*
 * Loads an article's child collections from a reader that carries several result sets, one per
 * collection and in a fixed order, then marks the article as loaded. Minimum amounts and links are
 * not kept on the article itself but attached to matching color/size entries, so the color/size
 * list must be read before them.
 */
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    partial class Article
    {
        /// <summary>
        /// Fetches the children.
        /// </summary>
        /// <param name="dr">The dr.</param>
        // ReSharper disable PossibleNullReferenceException
// ReSharper disable PossibleInvalidOperationException
        private void FetchChildren(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                // Each NextResult advances the reader, so the first call moves past the set
                // current on entry, and every later load depends on its position in this sequence.
                dr.NextResult();
                LoadProperty(ArticleTextsProperty, ArticleTextList.GetArticleTextList(dr));
                dr.NextResult();
                LoadProperty(PrintGroupsProperty, PrintGroupList.GetPrintGroupList(dr));
                dr.NextResult();
                LoadProperty(IdeasProperty, IdeaList.GetIdeaList(dr));
                dr.NextResult();
                LoadProperty(ArticleGroupsProperty, ArticleGroupRelationCollection.Load(dr));
                dr.NextResult();
                LoadProperty(ArticleColorSizesProperty, ArticleColorSizeList.GetArticleColorSizeList(dr, ColorSizeOwnerType));
                dr.NextResult();
                LoadProperty(SubArticlesProperty, SubArticleList.GetSubArticleList(dr));
                // IsComposite is only switched on here and is never reset to false when no
                // sub-articles come back.
                if (SubArticles.Count >= 1) IsComposite = true;
                dr.NextResult();
                LoadProperty(AlternateSuppliersProperty, AlternateSupplierList.GetAlternateSupplierList(dr));
                SupplierName = MainSupplier.SupplierName;
                ArticleNumber = MainSupplier.ArticleNumber;

                dr.NextResult();
                var list = ArticleMinimumAmountList.GetList(dr);
                foreach (var item in list)
                {
                    // A minimum amount whose LinkArticleColorSizeId matches no loaded color/size
                    // is dropped; links are matched by OwnerId below under the same rule.
                    var articleColorSize = ArticleColorSizes.GetItem(item.LinkArticleColorSizeId);
                    if (articleColorSize != null)
                    {
                        articleColorSize.ArticleMinimumAmounts.Add(item);
                    }
                }
                // This needs at least one alternate supplier, and the first one's currency is
                // applied to the whole color/size list.
                ArticleColorSizes.CurrencyId = AlternateSuppliers[0].CurrencyId;

                dr.NextResult();
                LoadProperty(WebshopRelationsProperty, ArticleWebshopCollection.Load(dr));
                dr.NextResult();
                var linkList = LinkList.GetList(dr);
                foreach (var link in linkList)
                {
                    var articleColorSize = ArticleColorSizes.GetItem(link.OwnerId);
                    if (articleColorSize != null)
                    {
                        articleColorSize.Links.Add(link);
                    }
                }


            }
            // MarkOld leaves the article flagged as existing and unchanged, so the child loads
            // above do not count as edits.
            MarkOld();
        }


    }
}
