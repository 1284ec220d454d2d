/*
 * Duplicates a selection list by building a fresh child item for each source item, copying its
 * combination fields one by one, filling its color/size list from the source's list, then
 * appending it. Existing items stay, so on a non-empty list the copies follow them.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Transactions;
using System.Xml.Serialization;
using Csla;


using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
///<file_properties isNew="False" version="1301" />
namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    public partial class PossableSelectionItemList
    {
        #region Operational Methods



        /// <summary>
        /// This is a Subroutine method.
        /// </summary>
        /// <param name="possableSelections" type="PossableSelectionItemList">possableSelections parameter.</param>
        internal void CopyFrom(PossableSelectionItemList possableSelections)
        {
            foreach (PossableSelectionItem orgItem in possableSelections)
            {
                // The constructor marks the item as a child of a list; Use, ForceColorId and
                // ForceSizeId are not copied and keep their defaults.
                PossableSelectionItem item = new PossableSelectionItem();
                item.ArticleCombinationId = orgItem.ArticleCombinationId;
                item.CombinationType = orgItem.CombinationType;
                item.CombinationNumber = orgItem.CombinationNumber;
                item.QuantityDenominator = orgItem.QuantityDenominator;
                item.QuantityNumerator = orgItem.QuantityNumerator;
                item.ResultRoundDigits = orgItem.ResultRoundDigits;
                item.QuantityType = orgItem.QuantityType;
                item.TargetArticleId = orgItem.TargetArticleId;
                item.UseColorsFromArticleCombinationId = orgItem.UseColorsFromArticleCombinationId;
                item.UseSizesFromArticleCombinationId = orgItem.UseSizesFromArticleCombinationId;
                item.ArticleName = orgItem.ArticleName;
                item.ArticleType = orgItem.ArticleType;
                item.SelectedColorSize = orgItem.SelectedColorSize;
                item.ArticleGroupString = orgItem.ArticleGroupString;
                // The getter creates an empty list on first access, so this fills a list owned by
                // the new item.
                item.PossibleColorSizes.CopyFrom(orgItem.PossibleColorSizes);

                this.Add(item);
            }
        }
        #endregion

    }
}
