/*
 * Builds the data object for an article detail selection dialog from the article's info item.
 * DataPortal_Execute copies the article's header values and starts the quantity at zero in the
 * selling price base unit. It then adds one entry per enabled color-size combination and decides
 * which entry is preselected. The static method always goes through the data portal and returns
 * the result of the instance it gets back.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.DialogModels.SelectArticleDetailModel;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Create a Select Article Detail Dialog object which is given to the SelectArticleDetailDialog
    /// </summary>
    [Serializable]
    public class CreateSelectArticleDetailDialogObjectCommand : POCommandBase<CreateSelectArticleDetailDialogObjectCommand>
    {
        #region Private Member Variables
        /// <summary> Member variable for the articleId  </summary>
        private readonly long _articleId;
        /// <summary> The result (SelectArticleDetailDialogObject)  </summary>
        private SelectArticleDetailDialogObject _result;
        #endregion

        #region private constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateSelectArticleDetailDialogObjectCommand"/> class
        /// </summary>
        /// <param name="articleId">The article id.</param>
        private CreateSelectArticleDetailDialogObjectCommand(long articleId)
        {
            _articleId = articleId;
        }
        #endregion

        #region DataPortal_Execute

        /// <summary>
        /// Builds the data
        /// </summary>
        protected override void DataPortal_Execute()
        {
            ArticleInfoDialogItem articleInfoDialogItem = ArticleInfoDialogItem.GetByArticleId(_articleId, false);
            _result = new SelectArticleDetailDialogObject();
            _result.ArticleId = _articleId;
            _result.ArticleName = articleInfoDialogItem.ArticleName;
            _result.ArticleNumber = articleInfoDialogItem.ArticleNumber;
            _result.ArticleOrderNumber = articleInfoDialogItem.ArticleOrderNumber;
            _result.ArticleType = articleInfoDialogItem.ArticleType;
            // CreateZero keeps the unit of the selling price base quantity while the amount starts
            // at zero.
            _result.Quantity = articleInfoDialogItem.SellingPriceBaseQuantity.CreateZero();
            foreach (ArticleInfoDialogColorSizeItem item in articleInfoDialogItem.ColorSizeList)
            {
                // Disabled combinations are neither listed nor counted by the selection rules
                // below, so an article with none enabled ends with an empty list and no selection
                // set here.
                if (!item.Enabled) continue;

                SelectArticleDetailDialogColorSizeItem newEntry = new SelectArticleDetailDialogColorSizeItem();
                newEntry.ColorSizename = item.ColorSizeName;
                newEntry.LinkArticleColorSizeId = item.LinkArticleColorSizeId;
                newEntry.AmountFreeToUse = item.AmountFreeToUse;

                // Selects the entry whose color id and size id are both 1; if several such entries
                // exist, the last one wins.
                if ((item.ColorId == 1) && (item.SizeId == 1))
                {
                    _result.SelectedLinkArticleColorSizeId = item.LinkArticleColorSizeId;
                }

                _result.ColorSizes.Add(newEntry);
            }
            // With exactly one enabled entry, that entry is selected regardless of its ids.
            if (_result.ColorSizes.Count == 1)
            {
                _result.SelectedLinkArticleColorSizeId = _result.ColorSizes[0].LinkArticleColorSizeId;
            }
            // With several entries, the first entry whose id differs from the current selection
            // replaces it; e.g. ids 10 (color 1, size 1), 11 and 12 give 10 from the loop above
            // and 11 here, and without a 1/1 entry the first listed entry is taken unless its id
            // equals the prior value.
            if (_result.ColorSizes.Count > 1)
            {
                foreach (SelectArticleDetailDialogColorSizeItem selectArticleDetailDialogColorSizeItem in _result.ColorSizes)
                {
                    if (selectArticleDetailDialogColorSizeItem.LinkArticleColorSizeId == _result.SelectedLinkArticleColorSizeId)
                        continue;

                    _result.SelectedLinkArticleColorSizeId = selectArticleDetailDialogColorSizeItem.LinkArticleColorSizeId;
                    break;
                }
            }

        }
        #endregion

        #region public static CreateSelectArticleDetailDialogObject
        /// <summary>
        /// Gets the select article detail dialog object by the given article id.
        /// </summary>
        /// <param name="articleId">The article id.</param>
        public static SelectArticleDetailDialogObject CreateSelectArticleDetailDialogObject(long articleId)
        {
            try
            {
                // DataPortal.Execute returns a new command instance, so _result is read from the
                // returned object; a DataPortalException is replaced by its business exception.
                return DataPortal.Execute<CreateSelectArticleDetailDialogObjectCommand>(new CreateSelectArticleDetailDialogObjectCommand(articleId))._result;
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
        #endregion
    }
}
