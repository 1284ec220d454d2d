/*
 * Creates a new combination dialog item for an article selected from a search result. It loads the
 * article and fills the item with the article's name, id and color-size owner type, plus a
 * starting quantity of 1 in the base unit. The possible colors and sizes first get an id-0
 * "AllAvailable" entry, then the colors and sizes of the article's enabled color-sizes, and the
 * id-0 entries are checked. Execute sends the command through the data portal on the client and
 * runs it in place elsewhere.
 */
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using System;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Command-Object to create ArticleCombinationDialogCombinationItem (<see cref="ArticleCombinationDialogCombinationItem"/>)
    /// </summary>
    [Serializable]
    internal class ArticleCombinationCreateCombinationItemCommand : POCommandBase<ArticleCombinationCreateCombinationItemCommand>
    {
        private readonly ArticleSearchResultItem _articleOverviewItem;

        private ArticleCombinationDialogCombinationItem _result;

        #region Constructor

        private ArticleCombinationCreateCombinationItemCommand(ArticleSearchResultItem articleOverviewItem)
        {
            _articleOverviewItem = articleOverviewItem;
        }

        #endregion

        #region Mobx

        /// <summary>
        /// Only the article id is taken from the search result; every other value comes from the
        /// freshly loaded article.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            var article = Models.ArticleManagement.Article.GetArticle(_articleOverviewItem.ArticleId);

            _result = new ArticleCombinationDialogCombinationItem();
            var articleName = article.ArticleTexts.GetArticleText(Models.ArticleManagement.ArticleTextType.ArticleName,
                PromotionalOfficePrincipalBase.User.Language);

            _result.ArticleName = $"{articleName}({article.MyArticleNumber})";
            _result.ArticleId = article.ArticleId;
            _result.ArticleType = article.ColorSizeOwnerType;
            _result.QuantityNumerator = new Quantity(1, article.ArticleBaseUnit);


            // The translated "AllAvailable" text labels the id-0 entry, which is added before any
            // real color or size.
            var translatorModule = DefaultApplicationContext.Current.GetService<ITranslatorModule>();

            _result.PossibleColors.AddIfNotExist(0, translatorModule.GetLanguageString("AllAvailable"));
            _result.PossibleSizes.AddIfNotExist(0, translatorModule.GetLanguageString("AllAvailable"));

            // Disabled color-sizes add neither their color nor their size.
            foreach (var colorSize in article.ArticleColorSizes)
            {
                if (!colorSize.Enabled)
                    continue;

                _result.
                    PossibleColors.AddIfNotExist(colorSize.ColorId, colorSize.ColorName());

                _result.PossibleSizes.AddIfNotExist(colorSize.SizeId, colorSize.SizeName());
            }

            // The id-0 entries are checked, so the new item starts with "all available" colors and
            // sizes selected. Each is checked only if found.
            var possibleDialog = _result.PossibleColors.GetByColorOrSizeId(0);
            if (possibleDialog != null)
                possibleDialog.Checked = true;
            possibleDialog = _result.PossibleSizes.GetByColorOrSizeId(0);
            if (possibleDialog != null)
                possibleDialog.Checked = true;
        }

        /// <summary>
        /// Create ArticleCombinationDialogCombinationItem
        /// </summary>
        public static ArticleCombinationDialogCombinationItem Execute(ArticleSearchResultItem articleOverviewItem)
        {
            var
                cmd =
                    new ArticleCombinationCreateCombinationItemCommand(articleOverviewItem);

            if (ApplicationContext.LogicalExecutionLocation ==
                ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The data portal returns a new command instance, so cmd must be reassigned
                    // before its result is read.
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException exception)
                {
                    // Callers receive the business exception from the server instead of the data
                    // portal wrapper.
                    throw exception.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            return cmd._result;
        }
        #endregion
    }
}
