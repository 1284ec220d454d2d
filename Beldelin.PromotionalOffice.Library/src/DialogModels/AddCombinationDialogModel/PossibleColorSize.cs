/*
 * Represents one color/size combination of an article as a CSLA child object for the
 * add-combination dialog. Create copies ids and buying relays from an ArticleColorSize, looks up
 * color and size names in the selection lists, and replaces the selling relays with date-dependent
 * special prices when the company right allows it and a customer is given. Special price lists are
 * fetched once per link id into a dictionary owned by the caller. CreateChilds then builds child
 * elements from an ArticleCombinationObject, each holding PossableSelectionItems filled through
 * AddFast with the same price context and cache. OnChildChanged copies a selected color or size
 * from one selection to the selections that take their colors or sizes from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.SelectionLists;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    [Serializable]
    public class PossibleColorSize : BusinessBase<PossibleColorSize>
    {
        /// <summary>
        /// Gets the Size name
        /// </summary>
        public String SizeName
        {
            get { return GetProperty(SizeNameProperty); }
            set {  SetProperty(SizeNameProperty, value);}
        }

        /// <summary>
        /// The value is held in CSLA's field manager under this registered PropertyInfo, not in a
        /// backing field, so the getter and setter above go through GetProperty and SetProperty.
        /// </summary>
        static readonly PropertyInfo<string> SizeNameProperty = RegisterProperty<string>(p => p.SizeName);

        /// <summary>
        /// Gets the size Id
        /// </summary>
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);

        /// <summary>
        /// Gets the color Name 
        /// </summary>
        public String ColorName
        {
            get { return GetProperty(ColorNameProperty); }
            set { SetProperty(ColorNameProperty, value); }
        }

        static readonly PropertyInfo<string> ColorNameProperty = RegisterProperty<string>(p => p.ColorName);

        /// <summary>
        /// Gets the color Id
        /// </summary>
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);

        /// <summary>
        /// Gets the link article color size id
        /// </summary>
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);

        /// <summary>
        /// Gets the "color / size" String
        /// </summary>
        public string ColorSizeName
        {
            get
            {
                // An id of 1 is left out of the text. Examples: ColorId 5 "Red" with SizeId 1
                // gives "Red"; ColorId 1 with SizeId 3 "XL" gives "XL"; both set gives "Red / XL";
                // both 1 gives the translated "NoColorSize" string.
                if (ColorId == 1 && SizeId == 1)
                {
                    return TranslatorClass.GetLanguageString("NoColorSize");
                }
                
                string returnValue = null;
                if (ColorId != 1)
                {
                    returnValue = ColorName;
                }

                if (SizeId != 1)
                {
                    // The separator is only added after a color was written, so a text made only
                    // of a size never starts with " / ".
                    if (returnValue != null)
                    {
                        returnValue += " / ";
                    }
                    returnValue += SizeName;
                }

                return returnValue;
            }
        }
        /// <summary>
        /// Gets the childs
        /// </summary>
        public ChildElementList Childs
        {
            get
            {
                // The list is created lazily on first read; LoadProperty stores it without running
                // rules or marking the object dirty, so merely reading Childs does not change the
                // dirty state.
                if (!FieldManager.FieldExists(ChildsProperty))
                {
                    LoadProperty(ChildsProperty, new ChildElementList());
                }
                return GetProperty(ChildsProperty);
            }
        }

        static readonly PropertyInfo<ChildElementList> ChildsProperty = RegisterProperty<ChildElementList>(p => p.Childs);

        /// <summary>
        /// Plain auto property outside the field manager; only CreateChilds sets it, after all
        /// combinations were processed, and CreateChilds does not read it, so a second call adds
        /// further entries to Childs.
        /// </summary>
        public bool ChildsLoaded { get; set; }

        /// <summary>
        /// Gets the selling Relays
        /// </summary>
        public RelayList ArticleSellingRelays
        {
            get { return GetProperty(ArticleSellingRelaysProperty); }
            set { SetProperty(ArticleSellingRelaysProperty, value); }
        }

        static readonly PropertyInfo<RelayList> ArticleSellingRelaysProperty = RegisterProperty<RelayList>(p => p.ArticleSellingRelays);

        /// <summary>
        /// Gets the Buying Relays
        /// </summary>
        public RelayList ArticleBuyingRelays
        {
            get { return GetProperty(ArticleBuyingRelaysProperty); }
            set { SetProperty(ArticleBuyingRelaysProperty, value); }
        }

        static readonly PropertyInfo<RelayList> ArticleBuyingRelaysProperty = RegisterProperty<RelayList>(p => p.ArticleBuyingRelays);

        /// <summary>
        /// Gets the Id of the Customer
        /// </summary>
        /// <remarks>
        /// Required for special price calculation
        /// </remarks>
        public Int64? CustomerId { get; private set; }

        /// <summary>
        /// Gets the priceGroup Id List
        /// </summary>
        /// <remarks>
        /// Required for special price calculation
        /// </remarks>
        public List<long> PriceGroupSignIdList { get; private set; }
        /// <summary>
        /// Gets the date for the specialPriceCalculation
        /// </summary>
        public DateTime InsertDateForPriceCalculation { get; set; }

        /// <summary>
        /// Gets the Quantity object for which the selling price should be calculated
        /// </summary>
        public Quantity SellingPriceBaseQuantity { get; set; }

        /// <summary>
        /// Gets the Quantity object for which the buying price should be calculated
        /// </summary>
        public Quantity BuyingPriceBaseQuantity { get; set; }

        /// <summary>
        /// Stores the customer, price group and date context that CreateChilds later hands to every
        /// PossableSelectionItem it builds; MarkAsChild makes CSLA treat the object as a child that
        /// is saved through its parent instead of on its own.
        /// </summary>
        public PossibleColorSize(Int64? customerId, List<long> priceGroupSignIdList, DateTime insertDateForPriceCalculation)
        {
            CustomerId = customerId;
            PriceGroupSignIdList = priceGroupSignIdList;
            InsertDateForPriceCalculation = insertDateForPriceCalculation;
            MarkAsChild();
        }

        
        /// <summary>
        /// Creates a possible combination
        /// </summary>
        /// <param name="articleColorSize"></param>
        /// <param name="customerId"></param>
        /// <param name="sellingPriceBaseQuantity"></param>
        /// <param name="buyingPriceBaseQuantity"></param>
        /// <param name="priceGroupSignIdList"></param>
        /// <param name="insertDateForPriceCalculation"></param>
        /// <param name="colorList"></param>
        /// <param name="sizeList"></param>
        /// <param name="specialPriceListCache"></param>
        /// <returns></returns>
        public static PossibleColorSize Create(ArticleColorSize articleColorSize, Int64? customerId, Quantity sellingPriceBaseQuantity, Quantity buyingPriceBaseQuantity, List<long> priceGroupSignIdList, DateTime insertDateForPriceCalculation, ColorSelectionList colorList, SizeSelectionList sizeList, Dictionary<Int64, SpecialPriceList> specialPriceListCache)
        {
            PossibleColorSize returnValue = new PossibleColorSize(customerId, priceGroupSignIdList, insertDateForPriceCalculation);

            // BypassPropertyChecks turns off authorization and rule checks for the setters inside
            // the block and restores them when the using block disposes it.
            using (returnValue.BypassPropertyChecks)
            {
                returnValue.LinkArticleColorSizeId = articleColorSize.LinkArticleColorSizeId;
                returnValue.ColorId = articleColorSize.ColorId;
                returnValue.SizeId = articleColorSize.SizeId;
                // Buying relays always come from the article color size; only the selling relays
                // can be replaced by special prices below.
                returnValue.ArticleBuyingRelays = articleColorSize.BuyingRelays;
                returnValue.SellingPriceBaseQuantity = sellingPriceBaseQuantity;
                returnValue.BuyingPriceBaseQuantity = buyingPriceBaseQuantity;
                // When GetItem returns null the name stays unset, and ColorSizeName then has no
                // text for that part.
                ColorSelectionItem colorItem = colorList.GetItem(articleColorSize.ColorId);
                if (colorItem != null)
                {
                    returnValue.ColorName = colorItem.Text;
                }
                SizeSelectionItem sizeItem = sizeList.GetItem(articleColorSize.SizeId);
                if (sizeItem != null)
                {
                    returnValue.SizeName = sizeItem.Text;
                }

                bool loadedFromCache = false;

                // Special prices are only looked at when the company has the SpecialPrice right
                // and a customer is given; otherwise loadedFromCache stays false and the article's
                // own selling relays are used.
                if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.SpecialPrice) && customerId != null)
                {
                    // The cache key is only the link id, not the customer or price groups, so one
                    // dictionary must only be shared among calls with the same customer and price
                    // group list; each link id is then fetched once however many combinations use
                    // it.
                    if (!specialPriceListCache.ContainsKey(articleColorSize.LinkArticleColorSizeId))
                    {
                        specialPriceListCache.Add(articleColorSize.LinkArticleColorSizeId, SpecialPriceList.GetForCalculation(articleColorSize.LinkArticleColorSizeId, customerId.Value, priceGroupSignIdList));
                    }

                    SpecialPriceList specialPrices = specialPriceListCache[articleColorSize.LinkArticleColorSizeId];
                    // The date filter runs on every call and is not stored in the cache, so calls
                    // with different dates can share one cached list.
                    SpecialPriceList dateDependentSpecialPrices = specialPrices.GetDateDependentList(insertDateForPriceCalculation);

                    // Only if the date-filtered list holds special prices do they replace the
                    // selling relays; an empty result falls back to the standard relays.
                    if (dateDependentSpecialPrices.HasSpeacialPrices)
                    {
                        loadedFromCache = true;
                        // A new relay list is built with one relay per special price item,
                        // carrying its quantity, price and complete-price flag.
                        returnValue.ArticleSellingRelays = RelayList.Create(true);

                        foreach (SpecialPriceItem specialPrice in dateDependentSpecialPrices)
                        {
                            Relay specialRelay = returnValue.ArticleSellingRelays.AddNew();

                            // A null result from AddNew is skipped, so that special price gets no
                            // relay.
                            if (specialRelay != null)
                            {
                                specialRelay.AmountOfUnits = specialPrice.Quantity;
                                specialRelay.Price = specialPrice.Price;
                                specialRelay.IsCompletePrice = specialPrice.IsCompletePrice;
                            }
                        }
                    }
                }

                if (!loadedFromCache)
                {
                    returnValue.ArticleSellingRelays = articleColorSize.SellingRelays;
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Create the childs for this possible colorSize
        /// </summary>
        /// <param name="combinationObject"></param>
        /// <param name="colorList"></param>
        /// <param name="sizeList"></param>
        /// <param name="specialPriceListCache"></param>
        public void CreateChilds(ArticleCombinationObject combinationObject, ColorSelectionList colorList, SizeSelectionList sizeList, Dictionary<Int64, SpecialPriceList> specialPriceListCache)
        {
            // While this flag is set OnChildChanged ignores every event, so adding children and
            // selections does not start the color/size propagation.
            _childCreationRunning = true;

            foreach (ArticleCombinationItem combination in combinationObject.ArticleCombinations)
            {
                // Each AddEach combination gets its own child element; all other
                // combination types are grouped into a shared element through GetOrCreateChild.
                if (combination.CombinationType == DialogModels.ArticleCombination.CombinationTypeEnum.AddEach)
                {
                    // A combination with a source link id applies only to the possible color size
                    // with that link id; one without a source applies to every possible color
                    // size.
                    if (combination.SourceLinkArticleColorSizeId != null && LinkArticleColorSizeId != combination.SourceLinkArticleColorSizeId)
                    {
                        continue;
                    }
                    ChildElement childElement = ChildElement.Create(combination);
                    PossableSelectionItem possableCombinationSelection = CreatePossableSelectionItem(combination, CustomerId, PriceGroupSignIdList, InsertDateForPriceCalculation, colorList, sizeList, specialPriceListCache);
                    childElement.PossableSelections.Add(possableCombinationSelection);
                    Childs.Add(childElement);
                }
                else
                {
                    if (combination.SourceLinkArticleColorSizeId != null && LinkArticleColorSizeId != combination.SourceLinkArticleColorSizeId)
                    {
                        continue;
                    }
                    // The selection is added to whatever element GetOrCreateChild returns for this
                    // combination, unlike the AddEach branch, which always adds a new element.
                    ChildElement childElement = Childs.GetOrCreateChild(combination);
                    PossableSelectionItem possableCombinationSelection = CreatePossableSelectionItem(combination, CustomerId, PriceGroupSignIdList, InsertDateForPriceCalculation, colorList, sizeList, specialPriceListCache);
                    childElement.PossableSelections.Add(possableCombinationSelection);
                }
            }

            // The flags are set only after the loop, so children added in the loop do not reach
            // OnChildChanged.
            ChildsLoaded = true;
            _childCreationRunning = false;
        }

        /// <summary>
        /// Create possable selction item
        /// </summary>
        /// <param name="combination"></param>
        /// <param name="customerId"></param>
        /// <param name="priceGroupSignIdList"></param>
        /// <param name="insertDateForPriceCalculation"></param>
        /// <param name="colorList"></param>
        /// <param name="sizeList"></param>
        /// <param name="specialPriceListCache"></param>
        /// <returns></returns>
        static PossableSelectionItem CreatePossableSelectionItem(ArticleCombinationItem combination, Int64? customerId, List<long> priceGroupSignIdList, DateTime insertDateForPriceCalculation, ColorSelectionList colorList, SizeSelectionList sizeList, Dictionary<Int64, SpecialPriceList> specialPriceListCache)
        {
            // The target article is loaded anew for each combination; nothing here caches it.
            Article targetArticle = Article.GetArticle(combination.TargetArticleId);
            String articleName =
                targetArticle.ArticleTexts.GetArticleText(ArticleTextType.ArticleName,
                    PromotionalOfficePrincipalBase.User.Language);

            String internText =
                targetArticle.ArticleTexts.GetArticleText(ArticleTextType.InternText,
                    PromotionalOfficePrincipalBase.User.Language);

            // The label joins the article name and number without a space, for example "Pen" and
            // "4711" give "Pen(4711)".
            String bezeichnung = String.Format("{0}({1})", articleName, targetArticle.MyArticleNumber);

            PrimaryReferenceType colorSizeOwnerType = targetArticle.ColorSizeOwnerType;

            PossableSelectionItem possableCombinationSelection =
                PossableSelectionItem.Create(
                    combination
                    , colorSizeOwnerType
                    , internText
                    , bezeichnung
                    );

            // The target article's color sizes are added together with the chosen colors and
            // sizes, its own base quantities and the caller's price context, so special price
            // lists of target articles land in the same shared cache.
            possableCombinationSelection.PossibleColorSizes.AddFast(
                targetArticle.ArticleColorSizes
                , combination.SelectedColors
                , combination.SelectedSizes
                , customerId
                , targetArticle.SellingPriceBaseQuantity
                , targetArticle.BuyingPriceBaseQuantity
                , priceGroupSignIdList
                , insertDateForPriceCalculation
                , colorList
                , sizeList
                , specialPriceListCache);
            return possableCombinationSelection;
        }

        /// <summary>
        /// Set only for the duration of CreateChilds.
        /// </summary>
        private bool _childCreationRunning;

        /// <summary>
        /// Re-entry guard for OnChildChanged, set while it updates the forced ids of other
        /// selections.
        /// </summary>
        private bool _childChangedRunning;

        /// <summary>
        /// Runs on change of a child
        /// </summary>
        /// <param name="e"></param>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            // Status notifications such as IsDirty or IsValid are dropped before any other check,
            // so they are neither forwarded by the base handler nor treated as a selection change.
            if (e.PropertyChangedArgs != null)
            {
                List<String> saveableParameter = new List<string>{"IsSelfValid", "IsValid", "IsSavable", "IsNew", "IsSelfDirty", "IsDirty"};
                if (saveableParameter.Contains(e.PropertyChangedArgs.PropertyName))
                {
                    return;
                }
            }
            if (_childCreationRunning)
            {
                return;
            }
            // Changes raised while this handler is updating other selections come back here and
            // are ignored, which keeps one selection change from looping through its dependents.
            if (_childChangedRunning)
            {
                return;
            }

            _childChangedRunning = true;
            // The base handler is reached only after the filters above, so filtered events are not
            // passed on as ChildChanged from this object.
            base.OnChildChanged(e);


            if (e.PropertyChangedArgs != null)
            {
                // Only a changed SelectedColorSize on a PossableSelectionItem is propagated; all
                // other child changes end after the base handler.
                if (e.PropertyChangedArgs.PropertyName == "SelectedColorSize")
                {
                    if (e.ChildObject is PossableSelectionItem)
                    {
                        var currentItem = e.ChildObject as PossableSelectionItem;
                        foreach (var childElement in Childs)
                        {
                            foreach (var possableSelection in childElement.PossableSelections)
                            {
                                // The changed selection itself is skipped. Example: selection A
                                // with combination id 10 picks color 7 and size 3; a selection
                                // whose UseColorsFromArticleCombinationId is 10 gets ForceColorId
                                // 7, one whose UseSizesFromArticleCombinationId is 10 gets
                                // ForceSizeId 3, and clearing A's selection sets both back to
                                // null.
                                if (possableSelection.ArticleCombinationId != currentItem.ArticleCombinationId)
                                {
                                    if (possableSelection.UseColorsFromArticleCombinationId ==
                                        currentItem.ArticleCombinationId)
                                    {
                                        if (currentItem.SelectedColorSize != null)
                                        {
                                            possableSelection.ForceColorId = currentItem.SelectedColorSize.ColorId;
                                        }
                                        else
                                        {
                                            possableSelection.ForceColorId = null;
                                        }
                                    }
                                    if (possableSelection.UseSizesFromArticleCombinationId ==
                                        currentItem.ArticleCombinationId)
                                    {
                                        if (currentItem.SelectedColorSize != null)
                                        {
                                            possableSelection.ForceSizeId = currentItem.SelectedColorSize.SizeId;
                                        }
                                        else
                                        {
                                            possableSelection.ForceSizeId = null;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            // Reset only here at the end, so further child changes are handled again once this
            // propagation is done.
            _childChangedRunning = false;
        }



    }
}
