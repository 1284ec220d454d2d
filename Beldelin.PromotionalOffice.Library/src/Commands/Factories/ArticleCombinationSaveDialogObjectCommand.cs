/*
 * Writes an edited combination dialog model back to its article's stored combinations and saves
 * them all in one Save at the end. Stored combinations that the model no longer lists are removed
 * first. Then each link in every row and group either updates the stored combination it names or
 * adds a new one, copies its fields, and brings the stored colors and sizes in line with the
 * ticked ordinary entries. Two last passes clear UseColorsFrom/UseSizesFrom where no linked entry
 * is ticked, then set them from ticked special entries. Both passes depend on the stored id
 * written back onto each link during the update loop.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    using System;
    using System.Collections.Generic;
    using Csla;
    using Models.Base;
    using DialogModels.ArticleCombination;
    using Models.ArticleManagement;
    using Pluginbase = Common.Pluginbase;

    [Serializable]
    class ArticleCombinationSaveDialogObjectCommand : POCommandBase<ArticleCombinationSaveDialogObjectCommand>
    {
        /// <summary>
        /// This is the model being saved. DataPortal_Execute also writes stored ids back into its
        /// links.
        /// </summary>
        private readonly ArticleCombinationDialogItem articleCombinationDialogItem;

        private ArticleCombinationSaveDialogObjectCommand(ArticleCombinationDialogItem articleCombinationDialogItem)
        {
            this.articleCombinationDialogItem = articleCombinationDialogItem;
        }

        protected override void DataPortal_Execute()
        {
            // The object is loaded fresh by the model's ArticleId. All changes collect on it until
            // the single Save.
            var articleCombinationObject = ArticleCombinationObject.GetObject(articleCombinationDialogItem.ArticleId);
            // Removals are gathered first and applied after the loop, because removing from
            // ArticleCombinations while enumerating it is not allowed.
            var toDeleteArticleCombinationItemList = new List<ArticleCombinationItem>();
            foreach (var articleCombinationItem in articleCombinationObject.ArticleCombinations)
            {
                var dialogModelItem = articleCombinationDialogItem.GetItemByArticleCombinationId(articleCombinationItem.PrimaryId);
                if (dialogModelItem == null)
                {
                    // Dialogmodelitem ist nicht mehr aufgelistet => muss gelöscht werden
                    toDeleteArticleCombinationItemList.Add(articleCombinationItem);
                }
            }

            foreach (var articleCombinationItemToDelete in toDeleteArticleCombinationItemList)
            {
                articleCombinationObject.ArticleCombinations.Remove(articleCombinationItemToDelete);
            }

            foreach (var articleCombinationDialogColorSizeItem in articleCombinationDialogItem.ColorSizes)
            {
                foreach (var articleCombinationDialogCombinationGroupItem in articleCombinationDialogColorSizeItem.CombinationGroups)
                {
                    foreach (var articleCombinationDialogCombinationItem in articleCombinationDialogCombinationGroupItem.Links)
                    {
                        ArticleCombinationItem articleCombinationItem;
                        // A link with an ArticleCombinationId updates that stored combination. A
                        // link without one gets a new combination, with the source variant taken
                        // from the row and the target article from the link. Source and target are
                        // set only on new combinations, so an existing combination keeps its own.
                        if (articleCombinationDialogCombinationItem.ArticleCombinationId.HasValue)
                        {
                            articleCombinationItem = articleCombinationObject.ArticleCombinations.GetByPrimaryId(articleCombinationDialogCombinationItem.ArticleCombinationId.Value);
                        }
                        else
                        {
                            articleCombinationItem = articleCombinationObject.ArticleCombinations.AddNew();
                            articleCombinationItem.SourceLinkArticleColorSizeId = articleCombinationDialogColorSizeItem.LinkArticleColorSizeId;
                            articleCombinationItem.TargetArticleId = articleCombinationDialogCombinationItem.ArticleId;
                        }

                        // Daten aus dem Dialogmodel an die item übertragen
                        articleCombinationItem.CombinationType = articleCombinationDialogCombinationGroupItem.CombinationType;
                        // Type and number come from the group rather than the link, so a link
                        // moved to another group takes that group's values on save.
                        articleCombinationItem.CombinationNumber = articleCombinationDialogCombinationGroupItem.CombinationNumber;
                        articleCombinationItem.QuantityDenominator = articleCombinationDialogCombinationItem.QuantityDenominator;
                        articleCombinationItem.QuantityNumerator = articleCombinationDialogCombinationItem.QuantityNumerator;
                        articleCombinationItem.ResultRoundDigits = articleCombinationDialogCombinationItem.ResultRoundDigits;
                        articleCombinationItem.QuantityType = articleCombinationDialogCombinationItem.QuantityType;
                        articleCombinationItem.SortNumber = articleCombinationDialogCombinationItem.SortNumber;
                        // The write-back matters in two places. The later passes skip links
                        // without an ArticleCombinationId, and special entries that point at this
                        // link resolve through it when UseColorsFrom/UseSizesFrom are set.
                        articleCombinationDialogCombinationItem.ArticleCombinationId = articleCombinationItem.PrimaryId;
                        // Farben/Größen verarbeiten => soll es die an der Combinationitem geben
                        var toDeleteArticleCombinationColorItemList = new List<ArticleCombinationColorItem>();
                        // A stored color is dropped when its id is not offered in the link's
                        // colors or its entry is unticked. These removals are also collected first
                        // and applied after the loop.
                        foreach (var articleCombinationColorItem in articleCombinationItem.SelectedColors)
                        {
                            var dialogModelColor = articleCombinationDialogCombinationItem.PossibleColors.GetByColorOrSizeId(articleCombinationColorItem.ColorId);
                            if (dialogModelColor == null || dialogModelColor.Checked == false)
                            {
                                toDeleteArticleCombinationColorItemList.Add(articleCombinationColorItem);
                            }
                        }

                        foreach (var articleCombinationColorItem in toDeleteArticleCombinationColorItemList)
                        {
                            articleCombinationItem.SelectedColors.Remove(articleCombinationColorItem);
                        }

                        // Next, every ticked ordinary entry that has an id is added if missing, so
                        // no id is stored twice. For example, stored {3,5} with ticked {5,8}
                        // leaves {5,8}: 3 is removed, 5 is kept and 8 is added. Special entries
                        // are skipped here; they feed UseColorsFromArticleCombinationId in the
                        // last pass.
                        foreach (var articleCombinationDialogColorOrSizeItem in articleCombinationDialogCombinationItem.PossibleColors)
                        {
                            if (articleCombinationDialogColorOrSizeItem.Checked && articleCombinationDialogColorOrSizeItem.IsSpecialItem == false)
                            {
                                if (articleCombinationDialogColorOrSizeItem.ColorOrSizeId != null)
                                {
                                    if (articleCombinationItem.SelectedColors.ContainsColorId(articleCombinationDialogColorOrSizeItem.ColorOrSizeId.Value) == false)
                                    {
                                        var newItem = articleCombinationItem.SelectedColors.AddNew();
                                        newItem.ColorId = articleCombinationDialogColorOrSizeItem.ColorOrSizeId.Value;
                                    }
                                }
                            }
                        }

                        // Sizes go through the same remove-then-add steps against PossibleSizes
                        // and SelectedSizes.
                        var toDeleteArticleCombinationSizeItemList = new List<ArticleCombinationSizeItem>();
                        foreach (var articleCombinationSizeItem in articleCombinationItem.SelectedSizes)
                        {
                            var dialogModelSize = articleCombinationDialogCombinationItem.PossibleSizes.GetByColorOrSizeId(articleCombinationSizeItem.SizeId);
                            if (dialogModelSize == null || dialogModelSize.Checked == false)
                            {
                                toDeleteArticleCombinationSizeItemList.Add(articleCombinationSizeItem);
                            }
                        }

                        foreach (var articleCombinationSizeItem in toDeleteArticleCombinationSizeItemList)
                        {
                            articleCombinationItem.SelectedSizes.Remove(articleCombinationSizeItem);
                        }

                        foreach (var articleCombinationDialogColorOrSizeItem in articleCombinationDialogCombinationItem.PossibleSizes)
                        {
                            if (articleCombinationDialogColorOrSizeItem.Checked && articleCombinationDialogColorOrSizeItem.IsSpecialItem == false)
                            {
                                if (articleCombinationDialogColorOrSizeItem.ColorOrSizeId != null)
                                {
                                    if (articleCombinationItem.SelectedSizes.ContainsSizeId(articleCombinationDialogColorOrSizeItem.ColorOrSizeId.Value) == false)
                                    {
                                        var newItem = articleCombinationItem.SelectedSizes.AddNew();
                                        newItem.SizeId = articleCombinationDialogColorOrSizeItem.ColorOrSizeId.Value;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //UseColors/Sizes UndSonderfarben/Größen einstellungen setzen
            // 1. lösche alle
            foreach (var articleCombinationDialogColorSizeItem in articleCombinationDialogItem.ColorSizes)
            {
                // For each link with a stored id, a UseColorsFrom value survives only while the
                // link's colors still hold a ticked entry linked to another dialog item; otherwise
                // it is cleared. UseSizesFrom is checked the same way against the sizes. This
                // clearing runs before the setting pass, so an unticked reuse does not outlive the
                // save.
                foreach (var articleCombinationDialogCombinationGroupItem in articleCombinationDialogColorSizeItem.CombinationGroups)
                {
                    foreach (var articleCombinationDialogCombinationItem in articleCombinationDialogCombinationGroupItem.Links)
                    {
                        if (articleCombinationDialogCombinationItem.ArticleCombinationId.HasValue)
                        {
                            // The id here comes from the write-back in the update loop, so the
                            // lookup targets a combination held by articleCombinationObject.
                            var colorSizeItem = articleCombinationObject.ArticleCombinations.GetByPrimaryId(articleCombinationDialogCombinationItem.ArticleCombinationId.Value);

                            // Colors
                            if (colorSizeItem.UseColorsFromArticleCombinationId.HasValue)
                            {
                                // The search stops at the first ticked linked entry. For example,
                                // if only the second of three entries is linked and ticked, the
                                // value stays.
                                var foundPossibleColor = false;
                                foreach (var articleCombinationDialogColorOrSizeItem in articleCombinationDialogCombinationItem.PossibleColors)
                                {
                                    if (articleCombinationDialogColorOrSizeItem.LinkedWithArticleCombinationDialogCombinationItemId != null && articleCombinationDialogColorOrSizeItem.Checked)
                                    {
                                        foundPossibleColor = true;
                                        break;
                                    }
                                }

                                if (!foundPossibleColor)
                                {
                                    colorSizeItem.UseColorsFromArticleCombinationId = null;
                                }
                            }

                            // Sizes
                            if (colorSizeItem.UseSizesFromArticleCombinationId.HasValue)
                            {
                                var foundPossibleSize = false;
                                foreach (var articleCombinationDialogColorOrSizeItem in articleCombinationDialogCombinationItem.PossibleSizes)
                                {
                                    if (articleCombinationDialogColorOrSizeItem.LinkedWithArticleCombinationDialogCombinationItemId != null && articleCombinationDialogColorOrSizeItem.Checked)
                                    {
                                        foundPossibleSize = true;
                                        break;
                                    }
                                }

                                if (!foundPossibleSize)
                                {
                                    colorSizeItem.UseSizesFromArticleCombinationId = null;
                                }
                            }
                        }
                    }
                }
            }

            //UseColors/Sizes Und Sonderfarben/Größen einstellungen setzen
            // 2. setzen
            foreach (var articleCombinationDialogColorSizeItem in articleCombinationDialogItem.ColorSizes)
            {
                // For each ticked special entry linked to another dialog item, the link's stored
                // combination takes that item's ArticleCombinationId. If several such entries are
                // ticked, the last one in the list wins, since each one overwrites the value.
                foreach (var articleCombinationDialogCombinationGroupItem in articleCombinationDialogColorSizeItem.CombinationGroups)
                {
                    foreach (var articleCombinationDialogCombinationItem in articleCombinationDialogCombinationGroupItem.Links)
                    {
                        if (articleCombinationDialogCombinationItem.ArticleCombinationId.HasValue)
                        {
                            var lacsItem = articleCombinationObject.ArticleCombinations.GetByPrimaryId(articleCombinationDialogCombinationItem.ArticleCombinationId.Value);

                            // Colors
                            foreach (var articleCombinationDialogColorOrSizeItem in articleCombinationDialogCombinationItem.PossibleColors)
                            {
                                if (articleCombinationDialogColorOrSizeItem.Checked && articleCombinationDialogColorOrSizeItem.IsSpecialItem)
                                {
                                    if (articleCombinationDialogColorOrSizeItem.LinkedWithArticleCombinationDialogCombinationItemId != null)
                                    {
                                        // If the linked dialog item is not found, the stored value
                                        // stays as the clearing pass left it.
                                        var linkedDialogItem = articleCombinationDialogItem.GetItemByArticleCombinationDialogCombinationItemId(articleCombinationDialogColorOrSizeItem.LinkedWithArticleCombinationDialogCombinationItemId.Value);
                                        if (linkedDialogItem != null)
                                        {
                                            lacsItem.UseColorsFromArticleCombinationId = linkedDialogItem.ArticleCombinationId;
                                        }
                                    }
                                }
                            }

                            // Sizes
                            foreach (var articleCombinationDialogColorOrSizeItem in articleCombinationDialogCombinationItem.PossibleSizes)
                            {
                                if (articleCombinationDialogColorOrSizeItem.Checked && articleCombinationDialogColorOrSizeItem.IsSpecialItem)
                                {
                                    if (articleCombinationDialogColorOrSizeItem.LinkedWithArticleCombinationDialogCombinationItemId != null)
                                    {
                                        var linkedDialogItem = articleCombinationDialogItem.GetItemByArticleCombinationDialogCombinationItemId(articleCombinationDialogColorOrSizeItem.LinkedWithArticleCombinationDialogCombinationItemId.Value);
                                        if (linkedDialogItem != null)
                                        {
                                            lacsItem.UseSizesFromArticleCombinationId = linkedDialogItem.ArticleCombinationId;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // fertig
            articleCombinationObject.Save();
        }

        /// <summary>
        /// This uses the same dispatch as the create command: through DataPortal.Execute on the
        /// client, and in place elsewhere. No result is handed back.
        /// </summary>
        public static void Execute(ArticleCombinationDialogItem articleCombinationDialogItem)
        {
            var cmd = new ArticleCombinationSaveDialogObjectCommand(articleCombinationDialogItem);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                cmd = DataPortal.Execute(cmd);
            }
            else
            {
                cmd.DataPortal_Execute();
            }
        }
    }
}
