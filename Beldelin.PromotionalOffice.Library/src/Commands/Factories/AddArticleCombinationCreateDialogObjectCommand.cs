/*
 * Builds the data object for the dialog that adds an article together with its combined
 * sub-articles. Execute creates the command and runs DataPortal_Execute in the current process,
 * which reads the article's combination tree and the article itself. It checks production-article
 * rules and fills the result header and the article's possible color-sizes. CreateChilds then
 * attaches, to each color-size, child entries built from the article's combinations. Loaded
 * articles, colors, sizes and special price lists are cached in non-serialized fields so that each
 * is read once per run.
 */
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using System;
using System.Collections.Generic;
using System.IO;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Command-Object to create AddCombinationDialogObject (<see cref="AddCombinationDialogObject"/>)
    /// </summary>
    [Serializable]
    internal class AddArticleCombinationCreateDialogObjectCommand : POCommandBase<AddArticleCombinationCreateDialogObjectCommand>
    {
        /// <summary>
        /// Inputs copied from Execute; the customer id, price group ids and insert date are handed
        /// unchanged to every price-related Create and AddFast call.
        /// </summary>
        private readonly long _articleId;
        private readonly long? _customerId;
        private readonly DateTime _insertDateForPriceCalculation;
        private readonly List<long> _priceGroupSignIdList;

        /// <summary>
        /// Built inside DataPortal_Execute; Execute returns it afterwards.
        /// </summary>
        private AddCombinationDialogObject _result;

        //cache
        [NonSerialized]
        private Dictionary<long, Article> _articleCache;
        /// <summary>
        /// The caches are NonSerialized, so they never travel with the command. DataPortal_Execute
        /// creates each of them before it first uses them.
        /// </summary>
        [NonSerialized]
        private Dictionary<long, ArticleCombinationObject> _combinationCache;
        [NonSerialized]
        private Models.SelectionLists.ColorSelectionList _colorCache;
        [NonSerialized]
        private Models.SelectionLists.SizeSelectionList _sizeCache;
        [NonSerialized]
        private Dictionary<long, Models.ArticleManagement.SpecialPriceList> _specialPriceListCache;

        #region Constructor

        /// <summary>
        /// Private, so instances come only from Execute.
        /// </summary>
        private AddArticleCombinationCreateDialogObjectCommand(long articleId, long? customerId,
            List<long> priceGroupSignIdList, DateTime insertDateForPriceCalculation)
        {
            _articleId = articleId;
            _customerId = customerId;
            _priceGroupSignIdList = priceGroupSignIdList;
            _insertDateForPriceCalculation = insertDateForPriceCalculation;
        }

        #endregion

        #region Mobx

        protected override void DataPortal_Execute()
        {
            _combinationCache = new Dictionary<long, ArticleCombinationObject>();

            // The root combination object holds the combination items that CreateChilds walks
            // through.
            var root = ArticleCombinationObject.GetObject(_articleId);
            _combinationCache.Add(_articleId,root);

            _result = new AddCombinationDialogObject();
            
            _articleCache = new Dictionary<long, Article>();
            // The root article goes into the article cache first, so a combination that points
            // back to it does not load it a second time.
            var rootArticle= Article.GetArticle(_articleId);
            _articleCache.Add(rootArticle.ArticleId,rootArticle);

            // Color and size lists are loaded once and shared by every possible color-size built
            // in this run.
            _colorCache = Models.SelectionLists.ColorSelectionList.GetList();
            _sizeCache = Models.SelectionLists.SizeSelectionList.GetList();

            _specialPriceListCache = new Dictionary<long, Models.ArticleManagement.SpecialPriceList>();

            // A production article must have at least one combination and must be active;
            // otherwise the run stops with an InvalidDataException whose message is a key, and no
            // result is returned.
            if (rootArticle.IsProductionArticle)
            {
                if (root.ArticleCombinations.Count == 0)
                    throw new InvalidDataException("ProductionArticleHasNoChilds");

                if (!rootArticle.IsActive)
                    throw new InvalidDataException("ProductionIsNotActiv");
            }

            var articleName = rootArticle.ArticleTexts.GetArticleText(Models.ArticleManagement.ArticleTextType.ArticleName,
                (Language)PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName);

            // Name and article number with no space between, e.g. name "Mug" and number "A-100"
            // give "Mug(A-100)".
            _result.ArticleName = $"{articleName}({rootArticle.MyArticleNumber})";
            _result.IsProductionArticle = rootArticle.IsProductionArticle;
            _result.ArticleId = rootArticle.ArticleId;
            var group = rootArticle.ArticleTexts.GetArticleText(Models.ArticleManagement.ArticleTextType.InternText,
                PromotionalOfficePrincipalBase.User.Language);
            _result.ArticleGroupString = group;
            _result.SellingPriceBaseQuantity = rootArticle.SellingPriceBaseQuantity;
            _result.InitQuantityPriceList(rootArticle.ArticleBaseUnit);

            // The root's possible color-sizes must exist before CreateChilds, because children are
            // attached to these entries.
            _result.PossibleColorSizes.Create(rootArticle.ArticleColorSizes, _customerId, 
                rootArticle.SellingPriceBaseQuantity, rootArticle.BuyingPriceBaseQuantity, 
                _priceGroupSignIdList, _insertDateForPriceCalculation, _colorCache, _sizeCache, _specialPriceListCache);

            // Combination children are added only after the root's color-sizes are filled.
            CreateChilds(_result.PossibleColorSizes, root);

            // After the combinations, one quantity-price row for a quantity of 1 in the article's
            // base unit is added to the result.
            var quantityPriceitem = new QuantityPriceItem(rootArticle.ArticleBaseUnit);
            quantityPriceitem.Quantity = new Quantity(1,rootArticle.ArticleBaseUnit);

            _result.QuantityPriceList.Add(quantityPriceitem);

            //to aid in garbage collection
            _combinationCache = null;
            _articleCache = null;
        }

        /// <summary>
        /// For each combination item, walks every possible color-size. A null
        /// SourceLinkArticleColorSizeId applies the item to all of them; otherwise it applies only
        /// to the one color-size whose link id matches.
        /// </summary>
        private void CreateChilds(IEnumerable<PossibleColorSize> possibleColorSizeList, 
            ArticleCombinationObject combinationObject)
        {
            foreach (var combination in combinationObject.ArticleCombinations)
            {
                // AddEach gives every matching color-size its own new child per combination item;
                // any other type shares one child via GetOrCreateChild and adds a further
                // selection to it.
                if (combination.CombinationType == DialogModels.ArticleCombination.CombinationTypeEnum.AddEach)
                {
                    foreach (var colorSize in possibleColorSizeList)
                    {
                        //Auf Color-SizeId (und nicht Articlecolor..id kann geprüft werden, da schon vorher geprüft wird,
                        //ob nur ein Unterartikel am Feld hängt.
                        if(combination.SourceLinkArticleColorSizeId != null 
                            && colorSize.LinkArticleColorSizeId != combination.SourceLinkArticleColorSizeId)
                            continue;

                        //combination
                        var child = ChildElement.Create(combination);

                        //trait
                        var possableSelection = CreatePossableSelectionItem(combination);

                        //add
                        child.PossableSelections.Add(possableSelection);
                        colorSize.Childs.Add(child);
                    }
                }
                else
                {
                    foreach (var colorSize in possibleColorSizeList)
                    {
                        //Auf Color-SizeId (und nicht Articlecolor..id kann geprüft werden, da schon vorher geprüft wird,
                        //ob nur ein Unterartikel am Feld hängt.
                        if (combination.SourceLinkArticleColorSizeId != null
                            && colorSize.LinkArticleColorSizeId != combination.SourceLinkArticleColorSizeId)
                            continue;

                        // Several combination items can end up in the same child here, each adding
                        // one entry to its PossableSelections.
                        var child = colorSize.Childs.GetOrCreateChild(combination);

                        //trait
                        var possableSelection = CreatePossableSelectionItem(combination);

                        //add
                        child.PossableSelections.Add(possableSelection);
                    }
                }

                
            }
        }

        /// <summary>
        /// Builds one selectable target article for a combination item. The article is taken from
        /// the cache or loaded and cached, so a target that appears for many color-sizes is read
        /// only once per run.
        /// </summary>
        private PossableSelectionItem CreatePossableSelectionItem(ArticleCombinationItem combination)
        {
            Article possableArticle;
            if (!_articleCache.ContainsKey(combination.TargetArticleId))
            {
                possableArticle = Article.GetArticle(combination.TargetArticleId);
                _articleCache.Add(combination.TargetArticleId, possableArticle);
            }
            else
            {
                possableArticle = _articleCache[combination.TargetArticleId];
            }
            var possableArticleName = possableArticle.ArticleTexts.GetArticleText(Models.ArticleManagement.ArticleTextType.ArticleName,
                PromotionalOfficePrincipalBase.User.Language);
            var possableGroupName = possableArticle.ArticleTexts.GetArticleText(Models.ArticleManagement.ArticleTextType.InternText,
                PromotionalOfficePrincipalBase.User.Language);            

            // Same "Name(Number)" form as the root article's display name.
            var possableArticleString = $"{possableArticleName}({possableArticle.MyArticleNumber})";
            var possableOwnerType = possableArticle.ColorSizeOwnerType;

            var possableSelection = PossableSelectionItem.Create(combination, possableOwnerType, possableGroupName,
                possableArticleString);

            // Fills the selection's color-sizes from the target article, passing along the
            // combination's selected colors and sizes and the shared caches.
            possableSelection.PossibleColorSizes.AddFast(possableArticle.ArticleColorSizes,
                combination.SelectedColors, combination.SelectedSizes, _customerId,
                possableArticle.SellingPriceBaseQuantity, possableArticle.BuyingPriceBaseQuantity,
                _priceGroupSignIdList, _insertDateForPriceCalculation, _colorCache, _sizeCache, _specialPriceListCache);
            return possableSelection;
        }

        /// <summary>
        /// Create AddCombinationDialogModel.AddCombinationDialogObject
        /// </summary>
        public static AddCombinationDialogObject Execute(long articleId,              
            long? customerId, List<long> priceGroupSignIdList, DateTime insertDateForPriceCalculation)
        {
            var
                cmd =
                    new AddArticleCombinationCreateDialogObjectCommand(articleId,customerId, priceGroupSignIdList,
                        insertDateForPriceCalculation);

            // Runs in the calling process without the data portal, so the result is read straight
            // from this instance.
            cmd.DataPortal_Execute();
            
            return cmd._result;
        }
        #endregion
    }
}
