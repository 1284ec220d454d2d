/*
 * Builds the dialog model for editing one article's combinations. It loads the article, its stored
 * combinations and the color and size lists in the current user's language. It then lays out one
 * row for the article as a whole plus one row per enabled color/size variant. Each stored
 * combination becomes a link in the group on its source variant's row, and the target article's
 * colors and sizes are offered there for selection. A final pass ticks the entries that reuse
 * another combination's colors or sizes, and it needs UpdateSpecialColorSizes to have run first.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    using System;
    using System.Collections.Generic;
    using Csla;
    using Models.Base;
    using Common;
    using Common.Pluginbase;
    using DialogModels.ArticleCombination;
    using Models.ArticleManagement;
    using Models;
    using Common.Security;
    using ITranslatorModule = Module.Translator.ITranslatorModule;

    /// <summary>
    /// The constructor is private, so callers go through Execute, which carries the article id in
    /// and the finished model out.
    /// </summary>
    [Serializable]
    class ArticleCombinationCreateDialogObjectCommand : POCommandBase<ArticleCombinationCreateDialogObjectCommand>
    {
        private readonly long _articleId;
        private ArticleCombinationDialogItem _result;

        #region Cached lists

        /// <summary>
        /// Holds the articles loaded during one run, keyed by ArticleId. It is seeded with the
        /// edited article, so a combination that points back at it, or repeats a target, reuses the
        /// loaded article instead of calling Article.GetArticle again.
        /// </summary>
        private Dictionary<long, Article> _articleCache;
        /// <summary>
        /// These turn a ColorId or SizeId into its display name through GetItemByKey(...).Value.
        /// </summary>
        private Colors _colorCache;
        private Sizes _sizeCache;

        #endregion

        private ArticleCombinationCreateDialogObjectCommand(long articleId)
        {
            _articleId = articleId;
        }

        protected override void DataPortal_Execute()
        {
            // The caches are rebuilt on each run, so nothing carries over between executions.
            _result = new ArticleCombinationDialogItem();
            _articleCache = new Dictionary<long, Article>();
            var article = Article.GetArticle(_articleId);
            _articleCache.Add(article.ArticleId, article);

            // The user's culture picks the list language, e.g. a de-DE culture gives "de" for both
            // Colors.GetList and Sizes.GetList.
            var language = (Language)PromotionalOfficePrincipalBase.User.Language;
            _colorCache = Colors.GetList(language.Culture.TwoLetterISOLanguageName);
            _sizeCache = Sizes.GetList(language.Culture.TwoLetterISOLanguageName);

            var articleCombinationObject = ArticleCombinationObject.GetObject(_articleId);

            _result.ArticleId = articleCombinationObject.ArticleId;
            _result.Name = article.ArticleTexts.GetArticleText(ArticleTextType.ArticleName, language);
            _result.ArticleType = article.ColorSizeOwnerType;
            _result.ArticleBaseUnit = article.ArticleBaseUnit;

            // Create Dialogs
            var artItem = new ArticleCombinationDialogColorSizeItem
            {
                SuppressUpdateSpecialColorSizesOnChildChange = true,
                ColorId = null,
                ColorName = string.Empty,
                SizeId = null,
                SizeName = string.Empty,
                LinkArticleColorSizeId = null
            };

            // CombinationGroup erzeugen oder die bestehende Zurückgeben
            artItem.CombinationGroups.GetOrCreateGroup(CombinationTypeEnum.AddEach, null);
            // The leading row stands for the article without any color or size, so its ids are
            // null and its names empty. Every row starts with one AddEach group without a number.
            // SuppressUpdateSpecialColorSizesOnChildChange stays raised while a row is filled and
            // is lowered once the row is complete. The special entries are built once, for the
            // whole model, by UpdateSpecialColorSizes further down.
            artItem.SuppressUpdateSpecialColorSizesOnChildChange = false;
            _result.ColorSizes.Add(artItem);

            // Only enabled variants get a row, so a combination whose source variant is disabled
            // finds no row below.
            foreach (var articleColorSize in article.ArticleColorSizes)
            {
                // Nur die LACS, die aktiviert ist nehmen
                if (articleColorSize.Enabled)
                {
                    var item = new ArticleCombinationDialogColorSizeItem
                    {
                        SuppressUpdateSpecialColorSizesOnChildChange = true,
                        ColorId = articleColorSize.ColorId,
                        ColorName = _colorCache.GetItemByKey(articleColorSize.ColorId).Value,
                        SizeId = articleColorSize.SizeId,
                        SizeName = _sizeCache.GetItemByKey(articleColorSize.SizeId).Value,
                        LinkArticleColorSizeId = articleColorSize.LinkArticleColorSizeId
                    };

                    // CombinationGroup erzeugen oder die bestehende Zurückgeben
                    item.CombinationGroups.GetOrCreateGroup(CombinationTypeEnum.AddEach, null);
                    item.SuppressUpdateSpecialColorSizesOnChildChange = false;
                    _result.ColorSizes.Add(item);
                }
            }

            // Zuweisung
            foreach (var articleCombinationItem in articleCombinationObject.ArticleCombinations)
            {
                Article targetArticle;
                // A target not yet in _articleCache is loaded once and added, so several
                // combinations to the same target cost one load.
                if (_articleCache.ContainsKey(articleCombinationItem.TargetArticleId))
                {
                    targetArticle = _articleCache[articleCombinationItem.TargetArticleId];
                }
                else
                {
                    targetArticle = Article.GetArticle(articleCombinationItem.TargetArticleId);
                    _articleCache.Add(targetArticle.ArticleId, targetArticle);
                }

                // When no row has the combination's source variant id, the combination is skipped
                // and nothing of it reaches the dialog.
                var colorSizeItem = _result.ColorSizes.GetByLacsId(articleCombinationItem.SourceLinkArticleColorSizeId);
                if (colorSizeItem != null)
                {

                    colorSizeItem.SuppressUpdateSpecialColorSizesOnChildChange = true;
                    var combinationGroup = colorSizeItem.CombinationGroups.GetOrCreateGroup(articleCombinationItem.CombinationType, articleCombinationItem.CombinationNumber);

                    // The display name joins the target's name and article number with no space,
                    // e.g. "Shirt" and "A100" give "Shirt(A100)". ArticleCombinationId keeps the
                    // stored PrimaryId, so the save command can match the link back to its stored
                    // combination.
                    var combinationItem = new ArticleCombinationDialogCombinationItem
                    {
                        CombinationType = articleCombinationItem.CombinationType,
                        LinkNumber = articleCombinationItem.CombinationNumber,
                        ArticleName = $"{targetArticle.ArticleTexts.GetArticleText(ArticleTextType.ArticleName, language)}({targetArticle.MyArticleNumber})",
                        QuantityDenominator = articleCombinationItem.QuantityDenominator,
                        QuantityNumerator = articleCombinationItem.QuantityNumerator,
                        ResultRoundDigits = articleCombinationItem.ResultRoundDigits,
                        ArticleId = articleCombinationItem.TargetArticleId,
                        ArticleType = targetArticle.ColorSizeOwnerType,
                        ArticleCombinationId = articleCombinationItem.PrimaryId,
                        SortNumber = articleCombinationItem.SortNumber,
                        QuantityType = articleCombinationItem.QuantityType
                    };
                    #region All possible colors and sizes

                    {
                        // Alle Möglichen Farben und Größen
                        var translatorModule = POServiceProvider.GetService<ITranslatorModule>();
                        // Id 0 is the "all available" entry, offered first in both lists.
                        // AddIfNotExist keeps each id once, so a color shared by several enabled
                        // variants of the target appears a single time.
                        combinationItem.PossibleColors.AddIfNotExist(0, translatorModule.GetLanguageString("AllAvailable"));
                        combinationItem.PossibleSizes.AddIfNotExist(0, translatorModule.GetLanguageString("AllAvailable"));
                        foreach (var item in targetArticle.ArticleColorSizes)
                        {
                            if (item.Enabled)
                            {
                                combinationItem.PossibleColors.AddIfNotExist(item.ColorId, _colorCache.GetItemByKey(item.ColorId).Value);
                                combinationItem.PossibleSizes.AddIfNotExist(item.SizeId, _sizeCache.GetItemByKey(item.SizeId).Value);
                            }
                        }
                    }
                    #endregion

                    #region Selected Colors anzeigen
                    // Stored selections tick the matching offered entries. A stored id the target
                    // no longer offers finds no entry and is passed over.
                    foreach (var selectedColorItem in articleCombinationItem.SelectedColors)
                    {
                        var combinationSelectedColorItem = combinationItem.PossibleColors.GetByColorOrSizeId(selectedColorItem.ColorId);
                        if (combinationSelectedColorItem != null)
                        {
                            combinationSelectedColorItem.Checked = true;
                        }
                    }

                    // With no stored colors and no reused colors, the link means every color,
                    // which is shown by ticking entry 0. When UseColorsFromArticleCombinationId is
                    // set, nothing is ticked here; the pass after UpdateSpecialColorSizes handles
                    // that case. Sizes follow the same rules.
                    if (articleCombinationItem.SelectedColors.Count == 0)
                    {
                        if (articleCombinationItem.UseColorsFromArticleCombinationId == null)
                        {
                            // Alle
                            var combinationSelectedColorItem = combinationItem.PossibleColors.GetByColorOrSizeId(0);
                            if (combinationSelectedColorItem != null)
                            {
                                combinationSelectedColorItem.Checked = true;
                            }
                        }
                    }
                    #endregion
                    #region Selected Sizes anzeigen

                    foreach (var selectedSizeItem in articleCombinationItem.SelectedSizes)
                    {
                        var combinationSelectedSizeItem = combinationItem.PossibleSizes.GetByColorOrSizeId(selectedSizeItem.SizeId);

                        if (combinationSelectedSizeItem != null)
                        {
                            combinationSelectedSizeItem.Checked = true;
                        }
                    }

                    if (articleCombinationItem.SelectedSizes.Count == 0)
                    {
                        if (articleCombinationItem.UseSizesFromArticleCombinationId == null)
                        {
                            // Alle
                            var combinationSelectedSizeItem = combinationItem.PossibleSizes.GetByColorOrSizeId(0);
                            if (combinationSelectedSizeItem != null)
                            {
                                combinationSelectedSizeItem.Checked = true;
                            }
                        }
                    }

                    #endregion
                    combinationGroup.Links.Add(combinationItem);
                    colorSizeItem.SuppressUpdateSpecialColorSizesOnChildChange = false;
                }
            }


            // This runs once, after all links exist. The loop above fills the possible lists only
            // through AddIfNotExist with an id and a name, so the lookups by dialog combination
            // item id below depend on the lists as UpdateSpecialColorSizes leaves them.
            _result.UpdateSpecialColorSizes();
            // Setzen der Sonderfarben/Größen
            foreach (var articleCombinationItem in articleCombinationObject.ArticleCombinations)
            {
                // Both ends of a reuse are found by stored id: the combination whose colors are
                // reused, and the one reusing them. If either was skipped above, nothing is
                // ticked.
                if (articleCombinationItem.UseColorsFromArticleCombinationId != null)
                {
                    var fromArticleCombinationDialogItem = _result
                        .GetItemByArticleCombinationId(articleCombinationItem.UseColorsFromArticleCombinationId.Value);

                    var dialogItem = _result
                        .GetItemByArticleCombinationId(articleCombinationItem.PrimaryId);

                    if (dialogItem != null && fromArticleCombinationDialogItem != null)
                    {
                        // The reusing link's entry tied to the source link's dialog id gets
                        // ticked. For example, a link reusing combination 7's colors ticks the
                        // entry linked to combination 7's dialog item. Sizes work the same way
                        // through PossibleSizes.
                        var checkThisItem = dialogItem.PossibleColors
                                .GetByArticleCombinationDialogCombinationItemId(
                                    fromArticleCombinationDialogItem.ArticleCombinationDialogCombinationItemId);

                        if (checkThisItem != null)
                        {
                            checkThisItem.Checked = true;
                        }
                    }
                }

                if (articleCombinationItem.UseSizesFromArticleCombinationId != null)
                {
                    var fromArticleCombinationDialogItem = _result
                        .GetItemByArticleCombinationId(articleCombinationItem.UseSizesFromArticleCombinationId.Value);

                    var dialogItem = _result
                        .GetItemByArticleCombinationId(articleCombinationItem.PrimaryId);

                    if (dialogItem != null && fromArticleCombinationDialogItem != null)
                    {
                        var checkThisItem = dialogItem.PossibleSizes
                                .GetByArticleCombinationDialogCombinationItemId(
                                    fromArticleCombinationDialogItem.ArticleCombinationDialogCombinationItemId);

                        if (checkThisItem != null)
                        {
                            checkThisItem.Checked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On the client, the command goes through DataPortal.Execute and the returned instance
        /// replaces cmd, because _result is read from the instance that ran. Elsewhere,
        /// DataPortal_Execute runs in place.
        /// </summary>
        public static ArticleCombinationDialogItem Execute(long articleId)
        {
            var cmd = new ArticleCombinationCreateDialogObjectCommand(articleId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                cmd = DataPortal.Execute(cmd);
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            return cmd._result;
        }
    }
}
