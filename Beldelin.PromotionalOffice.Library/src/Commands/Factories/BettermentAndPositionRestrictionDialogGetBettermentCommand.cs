/*
 * Builds the restriction-dialog item for one betterment article when run through the CSLA data
 * portal, exposing it afterwards as Result. It loads the article, rejects it unless its color-size
 * owner type is Betterment, and names the item in the current user's language. Each enabled
 * color-size becomes a child entry holding the available betterment positions, where a position
 * starts active when its name equals that color-size's color name or size name.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.BettermentAndPositionRestrictionDialog;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    class BettermentAndPositionRestrictionDialogGetBettermentCommand : POCommandBase<BettermentAndPositionRestrictionDialogGetBettermentCommand>
    {
        private readonly long _articleId;
        /// <summary>
        /// Stays null until DataPortal_Execute has run, so Result is null on a command that was
        /// never executed.
        /// </summary>
        private BettermentAndPositionRestrictionDialogBettermentItem _result;

        public BettermentAndPositionRestrictionDialogGetBettermentCommand(long articleId)
        {
            _articleId = articleId;
        }

        public BettermentAndPositionRestrictionDialogBettermentItem Result
        {
            get { return _result; }
        }

        protected override void DataPortal_Execute()
        {
            var article = Article.GetArticle(_articleId);

            if (article.ColorSizeOwnerType != PrimaryReferenceType.Betterment)
                throw new InvalidOperationException("TargetIsNotBetterment");

            // Fetched once before the loop and handed to CreateList for every color-size.
            var availablePositions = BettermentPositionList.GetList(false);

            _result = new BettermentAndPositionRestrictionDialogBettermentItem();
            _result.BettermentId = _articleId;
            _result.BettermentName = article.ArticleTexts.GetArticleText(ArticleTextType.ArticleName,
                Common.Security.PromotionalOfficePrincipalBase.User.Language);

            foreach (var cs in article.ArticleColorSizes)
            {
                // Disabled color-sizes get no entry, so their positions cannot be restricted in
                // this dialog.
                if (!cs.Enabled)
                    continue;

                var colorSizeItem = _result.ColorSizes.AddNew();
                colorSizeItem.LacsId = cs.LinkArticleColorSizeId;
                colorSizeItem.ColorSizeName = cs.ColorSizeName();
                colorSizeItem.LoadPositions(BettermentAndPositionRestrictionDialogPositionList.CreateList(availablePositions));

                foreach (var position in colorSizeItem.Positions)
                {
                    // Matching is by exact string equality against both names; a position whose
                    // name equals neither keeps whatever IsActive CreateList gave it.
                    if (position.PositionName == cs.ColorName() || position.PositionName == cs.SizeName())
                        position.IsActive = true;
                }
            }
        }
    }
}
