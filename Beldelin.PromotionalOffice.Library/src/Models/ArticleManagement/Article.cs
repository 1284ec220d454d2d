/*
 * Holds an article's data as CSLA managed properties on a class derived from Person<Article>. Each
 * value is registered once as a static PropertyInfo, so CSLA tracks changes, undo levels and rules
 * for it. Most accessors pass straight through. A few setters add rules.
 * GenerateMyArticleNumberOnSave writes a pattern into MyArticleNumber and then freezes it, so
 * ArticleGroups must hold exactly one relation when the flag is switched on. IsStockArticle
 * silently refuses some flag combinations. ArticleNumber forwards to MainSupplier and seeds
 * MyArticleNumber on new articles. ArticlePictures loads itself on first read. The
 * collecting-carton measures are stored as scaled longs behind decimal accessors.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;
using Beldelin.PromotionalOffice.Branding;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    public partial class Article : Person<Article>, IOwnerReference, ITreeNodeOwner, IArticlePictureContainer, IHasProductGroups
    {

        #region PropertyInfos

     

        /// <summary>
        /// Turning this flag on fills MyArticleNumber with a pattern and then blocks every later
        /// write to MyArticleNumber until the flag is turned off again.
        /// </summary>
        private static readonly PropertyInfo<bool> GenerateMyArticleNumberOnSaveProperty = RegisterProperty<bool>(c => c.GenerateMyArticleNumberOnSave);
        public bool GenerateMyArticleNumberOnSave
        {
            get { return GetProperty(GenerateMyArticleNumberOnSaveProperty); }
            set
            {
                // Only switching on needs a precondition; switching off is stored unconditionally
                // and leaves MyArticleNumber as it was.
                if (value)
                {
                    // With zero or several group relations there is no single prefix to use, so
                    // the request is dropped. No exception is thrown, and the flag keeps its old
                    // value.
                    if (ArticleGroups.Count != 1) return;
                    // This runs before the flag is stored, so the MyArticleNumber setter still
                    // accepts it. The doubled braces are C# escapes for literal braces: a group
                    // whose Show is "AB" yields "AB.{XXXX}". If the flag is already true, that
                    // setter returns early and the existing pattern stays.
                    MyArticleNumber = $"{ArticleGroups[0].ProductGroup.Show}.{{XXXX}}";
                }
                SetProperty(GenerateMyArticleNumberOnSaveProperty, value);
            }

        }


        /// <summary>
        /// The picture collection is created lazily in the getter rather than at construction, so
        /// articles that never touch pictures don't load them.
        /// </summary>
        private static readonly PropertyInfo<ArticlePictureCollection> ArticlePicturesProperty = RegisterProperty<ArticlePictureCollection>(c => c.ArticlePictures);
        public ArticlePictureCollection ArticlePictures
        {
            get
            {
                // FieldExists is false only until the first successful load, so this branch runs
                // at most once per instance unless the field is cleared.
                if (!FieldManager.FieldExists(ArticlePicturesProperty))
                {
                    if (IsNew)
                    {
                        // LoadProperty, not SetProperty, so creating the empty collection doesn't
                        // mark the article dirty or run its rules.
                        LoadProperty(ArticlePicturesProperty, ArticlePictureCollection.CreateNew());
                    }
                    else
                    {
                        // An existing article fetches its pictures through the factory method,
                        // which is passed this article.
                        LoadProperty(ArticlePicturesProperty, ArticlePictureCollection.LoadArticlePictures(this));
                    }
                }

                // Every read of this getter calls ApplyEdit, CSLA's commit of a BeginEdit
                // snapshot, while the loop bound re-reads EditLevel on each pass. A plain read
                // therefore commits open edits as a side effect. With EditLevel 0 the loop body
                // never runs.
                for (var i = 0; i <= EditLevel - 1; i++)
                {
                    ApplyEdit();
                }






                return GetProperty(ArticlePicturesProperty);
            }
        }

        private static readonly PropertyInfo<ArticleFileSystem> FileSystemProperty = RegisterProperty<ArticleFileSystem>(c => c.FileSystem);
        /// <summary>
        /// The stored type is ArticleFileSystem, but callers see it only through IDirectoryInfo.
        /// The setter is internal, so only this assembly can replace it.
        /// </summary>
        public IDirectoryInfo FileSystem
        {
            get { return GetProperty(FileSystemProperty); }
            internal set { SetProperty<IDirectoryInfo>(FileSystemProperty, value); }
        }

        private static readonly PropertyInfo<ArticleWebshopCollection> WebshopRelationsProperty = RegisterProperty<ArticleWebshopCollection>(c => c.WebshopRelations);
        /// <summary>
        /// There is no setter and no lazy load here, so this getter returns whatever was loaded
        /// into the field, or the type's default if nothing was.
        /// </summary>
        public ArticleWebshopCollection WebshopRelations
        {
            get { return GetProperty(WebshopRelationsProperty); }
        }


     


        private static readonly PropertyInfo<bool> IsStockArticleProperty = RegisterProperty<bool>(c => c.IsStockArticle);
        /// <summary>
        /// The rules are checked only when this flag is written. Later changes to IsExpense,
        /// IsBetterment, IsProductionArticle or IsComposite do not revisit it.
        /// </summary>
        public bool IsStockArticle
        {
            get { return GetProperty(IsStockArticleProperty); }
            set
            {
                if (value)
                {

                    // An expense, betterment or production article cannot become a stock article.
                    // The write is ignored silently, so callers must read the property back to
                    // know whether it was accepted.
                    if (IsExpense || IsBetterment || IsProductionArticle) return;
                }
                else
                {
                    // A composite article must stay a stock article, so clearing the flag is
                    // refused. Setting IsComposite itself does not force this flag on, so the two
                    // are only consistent if IsComposite is set after IsStockArticle is true.
                    if (IsComposite)
                    {
                        return;
                    }
                }


                // Reached only when no rule above rejected the value. SetProperty marks the object
                // dirty and raises the change notification.
                SetProperty(IsStockArticleProperty, value);
            }
        }

        private static PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(c => c.ArticleId);
        /// <summary>
        /// DataObjectField(true) marks this as the primary key for System.ComponentModel data
        /// binding. The setter is private, so the id can only be assigned from inside the class.
        /// </summary>
        [System.ComponentModel.DataObjectField(true)]
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            private set { SetProperty(ArticleIdProperty, value); }
        }

        private static readonly PropertyInfo<string> MyArticleNumberProperty = RegisterProperty<string>(c => c.MyArticleNumber);
        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            set
            {
                // While automatic numbering is on, every outside write is ignored, including the
                // one the ArticleNumber setter attempts.
                if (GenerateMyArticleNumberOnSave) return;
                // Also the path used by the GenerateMyArticleNumberOnSave setter, which calls this
                // before its own flag is stored.
                SetProperty(MyArticleNumberProperty, value);
            }
        }


        private static readonly PropertyInfo<bool> IsBettermentProperty = RegisterProperty<bool>(c => c.IsBetterment);
        public bool IsBetterment
        {
            get { return GetProperty(IsBettermentProperty); }
            set { SetProperty(IsBettermentProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsProductionArticleProperty = RegisterProperty<bool>(c => c.IsProductionArticle);
        public bool IsProductionArticle
        {
            get { return GetProperty(IsProductionArticleProperty); }
            set { SetProperty(IsProductionArticleProperty, value); }

        }

        private static readonly PropertyInfo<bool> ShowBettermentProperty = RegisterProperty<bool>(c => c.ShowBetterment);
        public bool ShowBetterment
        {
            get { return GetProperty(ShowBettermentProperty); }
            set { SetProperty(ShowBettermentProperty, value); }
        }
        private static readonly PropertyInfo<bool> IsActiveProperty = RegisterProperty<bool>(c => c.IsActive);
        public bool IsActive
        {
            get { return GetProperty(IsActiveProperty); }
            set { SetProperty(IsActiveProperty, value); }
        }
        private static readonly PropertyInfo<SmartDate> DateInsertInternalProperty = RegisterProperty<SmartDate>(c => c.DateInsertInternal);
        public SmartDate DateInsertInternal
        {
            get { return GetProperty(DateInsertInternalProperty); }
            set { SetProperty(DateInsertInternalProperty, value); }
        }
        private static readonly PropertyInfo<int> CatalogPageProperty = RegisterProperty<int>(c => c.CatalogPage);
        public int CatalogPage
        {
            get { return GetProperty(CatalogPageProperty); }
            set { SetProperty(CatalogPageProperty, value); }
        }
        private static readonly PropertyInfo<decimal> WeightValueProperty = RegisterProperty<decimal>(c => c.WeightValue);
        public decimal WeightValue
        {
            get { return GetProperty(WeightValueProperty); }
            set { SetProperty(WeightValueProperty, value); }
        }
        private static readonly PropertyInfo<int> WeightUnitIdProperty = RegisterProperty<int>(c => c.WeightUnitId);
        public int WeightUnitId
        {
            get { return GetProperty(WeightUnitIdProperty); }
            set { SetProperty(WeightUnitIdProperty, value); }
        }
        private static readonly PropertyInfo<string> SelfDefined1Property = RegisterProperty<string>(c => c.SelfDefined1);
        public string SelfDefined1
        {
            get { return GetProperty(SelfDefined1Property); }
            set { SetProperty(SelfDefined1Property, value); }
        }
        private static readonly PropertyInfo<string> SelfDefined2Property = RegisterProperty<string>(c => c.SelfDefined2);
        public string SelfDefined2
        {
            get { return GetProperty(SelfDefined2Property); }
            set { SetProperty(SelfDefined2Property, value); }
        }
        private static readonly PropertyInfo<string> SelfDefined3Property = RegisterProperty<string>(c => c.SelfDefined3);
        public string SelfDefined3
        {
            get { return GetProperty(SelfDefined3Property); }
            set { SetProperty(SelfDefined3Property, value); }
        }
        private static readonly PropertyInfo<string> SelfDefined4Property = RegisterProperty<string>(c => c.SelfDefined4);
        public string SelfDefined4
        {
            get { return GetProperty(SelfDefined4Property); }
            set { SetProperty(SelfDefined4Property, value); }
        }
        private static readonly PropertyInfo<string> SelfDefined5Property = RegisterProperty<string>(c => c.SelfDefined5);
        public string SelfDefined5
        {
            get { return GetProperty(SelfDefined5Property); }
            set { SetProperty(SelfDefined5Property, value); }
        }
        private static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(c => c.Notice);
        public string Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }
        private static readonly PropertyInfo<string> WarningProperty = RegisterProperty<string>(c => c.Warning);
        public string Warning
        {
            get { return GetProperty(WarningProperty); }
            set { SetProperty(WarningProperty, value); }
        }
        private static readonly PropertyInfo<bool> PremiumAllowedProperty = RegisterProperty<bool>(c => c.PremiumAllowed);
        public bool PremiumAllowed
        {
            get { return GetProperty(PremiumAllowedProperty); }
            set { SetProperty(PremiumAllowedProperty, value); }
        }
        private static readonly PropertyInfo<bool> DiscountArticleProperty = RegisterProperty<bool>(c => c.DiscountArticle);
        public bool DiscountArticle
        {
            get { return GetProperty(DiscountArticleProperty); }
            set { SetProperty(DiscountArticleProperty, value); }
        }
        private static readonly PropertyInfo<SmartDate> UpdateTimeInternalProperty = RegisterProperty<SmartDate>(c => c.UpdateTimeInternal);
        public SmartDate UpdateTimeInternal
        {
            get { return GetProperty(UpdateTimeInternalProperty); }
            set { SetProperty(UpdateTimeInternalProperty, value); }
        }
        private static readonly PropertyInfo<bool> IsTempProperty = RegisterProperty<bool>(c => c.IsTemp);
        /// <summary>
        /// A plain flag without side effects in the shown accessors.
        /// </summary>
        public bool IsTemp
        {
            get { return GetProperty(IsTempProperty); }
            set { SetProperty(IsTempProperty, value); }
        }
        private static readonly PropertyInfo<long> SaleTaxIdProperty = RegisterProperty<long>(c => c.SaleTaxId);

        public long SaleTaxId
        {
            get { return GetProperty(SaleTaxIdProperty); }
            set { SetProperty(SaleTaxIdProperty, value); }
        }
        private static readonly PropertyInfo<bool> IsInUseProperty = RegisterProperty<bool>(c => c.IsInUse);
        public bool IsInUse
        {
            get { return GetProperty(IsInUseProperty); }
            set { SetProperty(IsInUseProperty, value); }
        }
        private static readonly PropertyInfo<bool> IsCompositeProperty = RegisterProperty<bool>(c => c.IsComposite);
        /// <summary>
        /// Setting this has no side effect of its own. Its only effect shown here is as a guard in
        /// the IsStockArticle setter.
        /// </summary>
        public bool IsComposite
        {
            get { return GetProperty(IsCompositeProperty); }
            set
            {
                SetProperty(IsCompositeProperty, value);
            }
        }
        private static readonly PropertyInfo<bool> PrintPositionProperty = RegisterProperty<bool>(c => c.PrintPosition);
        public bool PrintPosition
        {
            get { return GetProperty(PrintPositionProperty); }
            set { SetProperty(PrintPositionProperty, value); }
        }
        private static readonly PropertyInfo<bool> PrintPositionOnlyPriceProperty = RegisterProperty<bool>(c => c.PrintPositionOnlyPrice);
        public bool PrintPositionOnlyPrice
        {
            get { return GetProperty(PrintPositionOnlyPriceProperty); }
            set { SetProperty(PrintPositionOnlyPriceProperty, value); }
        }

        #endregion
        #region PropertyInfos
        private static readonly PropertyInfo<PrintGroupList> PrintGroupsProperty = RegisterProperty<PrintGroupList>(c => c.PrintGroups);
        /// <summary>
        /// Read-only, like the other child lists below. The list object itself is not replaceable
        /// through this accessor, only its contents.
        /// </summary>
        public PrintGroupList PrintGroups
        {
            get { return GetProperty(PrintGroupsProperty); }
        }

        private static readonly PropertyInfo<bool> IsExpenseProperty = RegisterProperty<bool>(c => c.IsExpense);
        public bool IsExpense
        {
            get { return GetProperty(IsExpenseProperty); }
            // Private setter: only code inside this class can mark an article as an expense, and
            // once set it blocks IsStockArticle from being switched on.
            private set { SetProperty(IsExpenseProperty, value); }
        }

        private static readonly PropertyInfo<bool> UseNoDetailsOnDefaultProperty = RegisterProperty<bool>(c => c.UseNoDetailsOnDefault);
        public bool UseNoDetailsOnDefault
        {
            get { return GetProperty(UseNoDetailsOnDefaultProperty); }
            set { SetProperty(UseNoDetailsOnDefaultProperty, value); }
        }
        private static readonly PropertyInfo<bool> HadToBeSavedProperty = RegisterProperty<bool>(c => c.HadToBeSaved);
        public bool HadToBeSaved
        {
            get { return GetProperty(HadToBeSavedProperty); }
            set { SetProperty(HadToBeSavedProperty, value); }
        }

        private static readonly PropertyInfo<bool> UseMarginCalculationProperty = RegisterProperty<bool>(c => c.UseMarginCalculation);
        public bool UseMarginCalculation
        {
            get { return GetProperty(UseMarginCalculationProperty); }
            set { SetProperty(UseMarginCalculationProperty, value); }
        }

        private byte[] timestamp;

        private Guid fileSystemId = Guid.Empty;

        #endregion

        private static readonly PropertyInfo<IdeaList> IdeasProperty = RegisterProperty<IdeaList>(c => c.Ideas);
        public IdeaList Ideas
        {
            get { return GetProperty(IdeasProperty); }
        }


        #region Received with the structure like the new model

        /// <summary>
        /// Public and registered like the other fields, but it has no accessor in this part of the
        /// class.
        /// </summary>
        public static PropertyInfo<ImportInformation> ImportSourceProperty = RegisterProperty<ImportInformation>(c => c.ImportSource);

        #endregion




        /// <summary>
        /// Its element count gates GenerateMyArticleNumberOnSave, and its first element's
        /// ProductGroup.Show supplies the prefix of the generated number.
        /// </summary>
        private static readonly PropertyInfo<ArticleGroupRelationCollection> ArticleGroupsProperty = RegisterProperty<ArticleGroupRelationCollection>(c => c.ArticleGroups);
        public ArticleGroupRelationCollection ArticleGroups
        {
            // If the field was never loaded, this returns null, and the
            // GenerateMyArticleNumberOnSave setter would then throw on Count.
            get { return GetProperty(ArticleGroupsProperty); }
        }

        /// <summary>
        /// Public static and not readonly, unlike most property infos here, so other code can reach
        /// the field info directly.
        /// </summary>
        public static PropertyInfo<ArticleColorSizeList> ArticleColorSizesProperty = RegisterProperty<ArticleColorSizeList>(c => c.ArticleColorSizes);
        public ArticleColorSizeList ArticleColorSizes
        {
            get { return GetProperty(ArticleColorSizesProperty); }
        }


        private static readonly PropertyInfo<SubArticleList> SubArticlesProperty = RegisterProperty<SubArticleList>(c => c.SubArticles);
        public SubArticleList SubArticles
        {
            get { return GetProperty(SubArticlesProperty); }
        }



        public static PropertyInfo<AlternateSupplierList> AlternateSuppliersProperty = RegisterProperty<AlternateSupplierList>(c => c.AlternateSuppliers);
        public AlternateSupplierList AlternateSuppliers
        {
            get { return GetProperty(AlternateSuppliersProperty); }
        }


        /// <summary>
        /// These carton infos are internal so other types in the assembly can use them with CSLA's
        /// field methods. The matching public accessors appear further down.
        /// </summary>
        internal static readonly PropertyInfo<long> ArticleSingleCartonHeightProperty = RegisterProperty<long>(c => c.ArticleSingleCartonHeight);
        internal static readonly PropertyInfo<long> ArticleSingleCartonWidthProperty = RegisterProperty<long>(c => c.ArticleSingleCartonWidth);
        internal static readonly PropertyInfo<long> ArticleSingleCartonDepthProperty = RegisterProperty<long>(c => c.ArticleSingleCartonDepth);



        /// <summary>
        /// The collecting-carton dimensions are stored as longs in tenths. The accessors further
        /// down divide and multiply by 10.
        /// </summary>
        internal static readonly PropertyInfo<long> ArticleCollectingCartonHeightProperty = RegisterProperty<long>(c => c.ArticleCollectingCartonHeight);
        internal static readonly PropertyInfo<long> ArticleCollectingCartonWidthProperty = RegisterProperty<long>(c => c.ArticleCollectingCartonWidth);
        internal static readonly PropertyInfo<long> ArticleCollectingCartonDepthProperty = RegisterProperty<long>(c => c.ArticleCollectingCartonDepth);

        /// <summary>
        /// The single-carton weight is exposed unscaled, but the collecting-carton weight is stored
        /// in thousandths of the accessor's unit.
        /// </summary>
        internal static readonly PropertyInfo<long> ArticleSingleCartonWeightProperty = RegisterProperty<long>(c => c.ArticleSingleCartonWeight);
        internal static readonly PropertyInfo<long> ArticleCollectingCartonWeightProperty = RegisterProperty<long>(c => c.ArticleCollectingCartonWeight);
        internal static readonly PropertyInfo<long> ArticleSinglePackagingUnitProperty = RegisterProperty<long>(c => c.ArticleSinglePackagingUnit);
        /// <summary>
        /// Unlike the other packaging values, this is a Quantity rather than a number, so it
        /// carries its own unit.
        /// </summary>
        internal static readonly PropertyInfo<Quantity> ArticleCollectingPackagingUnitProperty = RegisterProperty<Quantity>(c => c.ArticleCollectingPackagingUnit);

        /// <summary>
        /// Nullable, so "no country of origin" is null rather than zero.
        /// </summary>
        internal static readonly PropertyInfo<int?> ArticleCountryOfOriginIdProperty = RegisterProperty<int?>(c => c.ArticleCountryOfOriginId);

        /// <summary>
        /// Field 30 is registered ahead of fields 01 to 29. Each field is still looked up through
        /// its own info, so the order changes no lookups in this class.
        /// </summary>
        internal static readonly PropertyInfo<string> ArticleUserDefindedField30Property = RegisterProperty<string>(c => c.ArticleUserDefindedField30);

        internal static readonly PropertyInfo<string> ArticleUserDefindedField01Property = RegisterProperty<string>(c => c.ArticleUserDefindedField01);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField02Property = RegisterProperty<string>(c => c.ArticleUserDefindedField02);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField03Property = RegisterProperty<string>(c => c.ArticleUserDefindedField03);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField04Property = RegisterProperty<string>(c => c.ArticleUserDefindedField04);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField05Property = RegisterProperty<string>(c => c.ArticleUserDefindedField05);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField06Property = RegisterProperty<string>(c => c.ArticleUserDefindedField06);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField07Property = RegisterProperty<string>(c => c.ArticleUserDefindedField07);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField08Property = RegisterProperty<string>(c => c.ArticleUserDefindedField08);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField09Property = RegisterProperty<string>(c => c.ArticleUserDefindedField09);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField10Property = RegisterProperty<string>(c => c.ArticleUserDefindedField10);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField11Property = RegisterProperty<string>(c => c.ArticleUserDefindedField11);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField12Property = RegisterProperty<string>(c => c.ArticleUserDefindedField12);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField13Property = RegisterProperty<string>(c => c.ArticleUserDefindedField13);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField14Property = RegisterProperty<string>(c => c.ArticleUserDefindedField14);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField15Property = RegisterProperty<string>(c => c.ArticleUserDefindedField15);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField16Property = RegisterProperty<string>(c => c.ArticleUserDefindedField16);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField17Property = RegisterProperty<string>(c => c.ArticleUserDefindedField17);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField18Property = RegisterProperty<string>(c => c.ArticleUserDefindedField18);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField19Property = RegisterProperty<string>(c => c.ArticleUserDefindedField19);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField20Property = RegisterProperty<string>(c => c.ArticleUserDefindedField20);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField21Property = RegisterProperty<string>(c => c.ArticleUserDefindedField21);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField22Property = RegisterProperty<string>(c => c.ArticleUserDefindedField22);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField23Property = RegisterProperty<string>(c => c.ArticleUserDefindedField23);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField24Property = RegisterProperty<string>(c => c.ArticleUserDefindedField24);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField25Property = RegisterProperty<string>(c => c.ArticleUserDefindedField25);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField26Property = RegisterProperty<string>(c => c.ArticleUserDefindedField26);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField27Property = RegisterProperty<string>(c => c.ArticleUserDefindedField27);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField28Property = RegisterProperty<string>(c => c.ArticleUserDefindedField28);
        internal static readonly PropertyInfo<string> ArticleUserDefindedField29Property = RegisterProperty<string>(c => c.ArticleUserDefindedField29);

        private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(c => c.ArticleNumber);

        private static PropertyInfo<ArticleTextList> ArticleTextsProperty = RegisterProperty<ArticleTextList>(c => c.ArticleTexts);
    

        private static readonly PropertyInfo<long?> DutyIdProperty = RegisterProperty<long?>(c => c.DutyId);

        private static readonly PropertyInfo<int> DeliveryDateCalculationDaysAwayProperty = RegisterProperty<int>(c => c.DeliveryDateCalculationDaysAway);

        private static readonly PropertyInfo<int> DeliveryDateCalculationDaysOffProperty = RegisterProperty<int>(c => c.DeliveryDateCalculationDaysOff);

        /// <summary>
        /// Setting the article number has two effects beyond storing it: it copies the value to
        /// MainSupplier, and on new articles it can seed MyArticleNumber.
        /// </summary>
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            set {
                SetProperty(ArticleNumberProperty, value);
                // This runs on every set, so MainSupplier must be non-null at the time of the
                // assignment or the setter throws after the value is already stored.
                MainSupplier.ArticleNumber = value;
                // Seeding happens only once per new article. Example: a new article with empty
                // MyArticleNumber and ArticleNumber set to "A-1" gets MyArticleNumber "A-1". A
                // later set to "A-2" leaves it at "A-1", because it is no longer empty. When
                // automatic numbering is on, the MyArticleNumber setter ignores the copy.
                if (IsNew && !string.IsNullOrEmpty(value) && string.IsNullOrEmpty(MyArticleNumber))
                {
                    MyArticleNumber = value;
                }

            }
        }

        public Quantity BuyingPriceBaseQuantity
        {
            get
            {
                return GetProperty(BuyingPriceBaseQuantityProperty);
            }
            set
            {
                SetProperty(BuyingPriceBaseQuantityProperty, value);
              
            }
        }
        /// <summary>
        /// Declared after the property that uses it. That is fine, because static initializers run
        /// before any instance getter can execute.
        /// </summary>
        private static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty = RegisterProperty<Quantity>(c => c.BuyingPriceBaseQuantity);

        public Quantity SellingPriceBaseQuantity
        {
            get
            {
                return GetProperty(SellingPriceBaseQuantityProperty);
            }
            set
            {
                SetProperty(SellingPriceBaseQuantityProperty, value);
            }
        }
        private static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty = RegisterProperty<Quantity>(c => c.SellingPriceBaseQuantity);

        public Quantity PurchaseOrderBaseQuantity
        {
            get
            {
              
                return GetProperty(PurchaseOrderBaseQuantityProperty);
            }
            set
            {
                SetProperty(PurchaseOrderBaseQuantityProperty, value);
            }
        }
        private static readonly PropertyInfo<Quantity> PurchaseOrderBaseQuantityProperty = RegisterProperty<Quantity>(c => c.PurchaseOrderBaseQuantity);

        /// <summary>
        /// Read-only from outside: the private setter means only this class can change the base
        /// unit.
        /// </summary>
        public Unit ArticleBaseUnit
        {
            get
            {
                return GetProperty(ArticleBaseUnitProperty);
            }
            private set { SetProperty(ArticleBaseUnitProperty, value); }
        }
        private static readonly PropertyInfo<Unit> ArticleBaseUnitProperty = RegisterProperty<Unit>(c => c.ArticleBaseUnit);


        private static readonly PropertyInfo<Quantity> PackageExpenseUnitProperty = RegisterProperty<Quantity>(c => c.PackageExpenseUnit);
        public Quantity PackageExpenseUnit
        {
            get
            {
                return GetProperty(PackageExpenseUnitProperty);
            }
            set { SetProperty(PackageExpenseUnitProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierNameProperty = RegisterProperty<string>(c => c.SupplierName);
        
        /// <summary>
        /// Exposed read-only. The name can be set only from inside the class.
        /// </summary>
        public string SupplierName
        {
            get
            {
                return GetProperty(SupplierNameProperty);
            }
            private set { SetProperty(SupplierNameProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> MinimumPurchaseOrderQuantityProperty = RegisterProperty<Quantity>(c => c.MinimumPurchaseOrderQuantity);

        public Quantity MinimumPurchaseOrderQuantity
        {
            get
            {
                return GetProperty(MinimumPurchaseOrderQuantityProperty);
            }
            set
            {
                SetProperty(MinimumPurchaseOrderQuantityProperty, value);
            }
        }

        /// <summary>
        /// The single-carton dimensions are stored and returned as given, with no scaling, unlike
        /// the collecting-carton ones below.
        /// </summary>
        public long ArticleSingleCartonHeight
        {
            get { return GetProperty(ArticleSingleCartonHeightProperty); }
            set { SetProperty(ArticleSingleCartonHeightProperty, value); }
        }

        public long ArticleSingleCartonWidth
        {
            get { return GetProperty(ArticleSingleCartonWidthProperty); }
            set { SetProperty(ArticleSingleCartonWidthProperty, value); }
        }

        public long ArticleSingleCartonDepth
        {
            get { return GetProperty(ArticleSingleCartonDepthProperty); }
            set { SetProperty(ArticleSingleCartonDepthProperty, value); }
        }


      
        /// <summary>
        /// The stored long holds tenths. A stored 123 is read as 12.3.
        /// </summary>
        public decimal ArticleCollectingCartonHeight
        {
            get { return (GetProperty(ArticleCollectingCartonHeightProperty))/10M; }
            // The value is multiplied by 10 before storage in a long field, so one decimal place
            // survives a round trip: 12.3 becomes 123 and reads back as 12.3. A value like 12.34
            // becomes 123.4, which a long cannot hold exactly.
            set { SetProperty(ArticleCollectingCartonHeightProperty, value*10M); }
        }
        public decimal ArticleCollectingCartonWidth
        {
            // Same tenths scaling as the height: a stored 450 reads as 45.0.
            get { return (GetProperty(ArticleCollectingCartonWidthProperty))/10M; }
            set { SetProperty(ArticleCollectingCartonWidthProperty, value*10M); }
        }
        public decimal ArticleCollectingCartonDepth
        {
            get { return (GetProperty(ArticleCollectingCartonDepthProperty))/10M; }
            // The depth is scaled by 10 on write, the same as the height and width setters.
            set { SetProperty(ArticleCollectingCartonDepthProperty, value*10M); }
        }

        public long ArticleSingleCartonWeight
        {
            get { return GetProperty(ArticleSingleCartonWeightProperty); }
            set { SetProperty(ArticleSingleCartonWeightProperty, value); }
        }

        /// <summary>
        /// The weight is kept in thousandths: 2.5 is stored as 2500 and read back as 2.5. Precision
        /// below a thousandth cannot be held in the long field.
        /// </summary>
        public decimal ArticleCollectingCartonWeight
        {
            get { return (GetProperty(ArticleCollectingCartonWeightProperty)) / 1000M; }
            // Multiplying by the int literal 1000 still yields a decimal, so the conversion to the
            // long field happens inside SetProperty.
            set { SetProperty(ArticleCollectingCartonWeightProperty, value * 1000); }          
        }



        public long ArticleSinglePackagingUnit
        {
            get { return GetProperty(ArticleSinglePackagingUnitProperty); }
            set { SetProperty(ArticleSinglePackagingUnitProperty, value); }
        }

        /// <summary>
        /// Exposes the Quantity-typed info unscaled. Other packaging values in this class are plain
        /// numbers.
        /// </summary>
        public Quantity ArticleCollectingPackagingUnit
        {
            get { return GetProperty(ArticleCollectingPackagingUnitProperty); }
            set
            {
                SetProperty(ArticleCollectingPackagingUnitProperty, value);
            }
        }

        /// <summary>
        /// Null means no country is recorded. The setter passes null through unchanged.
        /// </summary>
        public int? ArticleCountryOfOriginId
        {
            get { return GetProperty(ArticleCountryOfOriginIdProperty); }
            set { SetProperty(ArticleCountryOfOriginIdProperty, value); }
        }

        /// <summary>
        /// Field 30 takes the same plain get and set as fields 01 to 26 below, with no validation
        /// or trimming.
        /// </summary>
        public string ArticleUserDefindedField30
        {
            get { return GetProperty(ArticleUserDefindedField30Property); }
            set { SetProperty(ArticleUserDefindedField30Property, value); }
        }


        public string ArticleUserDefindedField01
        {
            get { return GetProperty(ArticleUserDefindedField01Property); }
            set { SetProperty(ArticleUserDefindedField01Property, value); }
        }

        public string ArticleUserDefindedField02
        {
            get { return GetProperty(ArticleUserDefindedField02Property); }
            set { SetProperty(ArticleUserDefindedField02Property, value); }
        }

        public string ArticleUserDefindedField03
        {
            get { return GetProperty(ArticleUserDefindedField03Property); }
            set { SetProperty(ArticleUserDefindedField03Property, value); }
        }

        public string ArticleUserDefindedField04
        {
            get { return GetProperty(ArticleUserDefindedField04Property); }
            set { SetProperty(ArticleUserDefindedField04Property, value); }
        }

        public string ArticleUserDefindedField05
        {
            get { return GetProperty(ArticleUserDefindedField05Property); }
            set { SetProperty(ArticleUserDefindedField05Property, value); }
        }

        public string ArticleUserDefindedField06
        {
            get { return GetProperty(ArticleUserDefindedField06Property); }
            set { SetProperty(ArticleUserDefindedField06Property, value); }
        }

        public string ArticleUserDefindedField07
        {
            get { return GetProperty(ArticleUserDefindedField07Property); }
            set { SetProperty(ArticleUserDefindedField07Property, value); }
        }

        public string ArticleUserDefindedField08
        {
            get { return GetProperty(ArticleUserDefindedField08Property); }
            set { SetProperty(ArticleUserDefindedField08Property, value); }
        }

        public string ArticleUserDefindedField09
        {
            get { return GetProperty(ArticleUserDefindedField09Property); }
            set { SetProperty(ArticleUserDefindedField09Property, value); }
        }

        public string ArticleUserDefindedField10
        {
            get { return GetProperty(ArticleUserDefindedField10Property); }
            set { SetProperty(ArticleUserDefindedField10Property, value); }
        }


        public string ArticleUserDefindedField11
        {
            get { return GetProperty(ArticleUserDefindedField11Property); }
            set { SetProperty(ArticleUserDefindedField11Property, value); }
        }


        public string ArticleUserDefindedField12
        {
            get { return GetProperty(ArticleUserDefindedField12Property); }
            set { SetProperty(ArticleUserDefindedField12Property, value); }
        }


        public string ArticleUserDefindedField13
        {
            get { return GetProperty(ArticleUserDefindedField13Property); }
            set { SetProperty(ArticleUserDefindedField13Property, value); }
        }


        public string ArticleUserDefindedField14
        {
            get { return GetProperty(ArticleUserDefindedField14Property); }
            set { SetProperty(ArticleUserDefindedField14Property, value); }
        }


        public string ArticleUserDefindedField15
        {
            get { return GetProperty(ArticleUserDefindedField15Property); }
            set { SetProperty(ArticleUserDefindedField15Property, value); }
        }


        public string ArticleUserDefindedField16
        {
            get { return GetProperty(ArticleUserDefindedField16Property); }
            set { SetProperty(ArticleUserDefindedField16Property, value); }
        }


        public string ArticleUserDefindedField17
        {
            get { return GetProperty(ArticleUserDefindedField17Property); }
            set { SetProperty(ArticleUserDefindedField17Property, value); }
        }

        public string ArticleUserDefindedField18
        {
            get { return GetProperty(ArticleUserDefindedField18Property); }
            set { SetProperty(ArticleUserDefindedField18Property, value); }
        }

        public string ArticleUserDefindedField19
        {
            get { return GetProperty(ArticleUserDefindedField19Property); }
            set { SetProperty(ArticleUserDefindedField19Property, value); }
        }

        public string ArticleUserDefindedField20
        {
            get { return GetProperty(ArticleUserDefindedField20Property); }
            set { SetProperty(ArticleUserDefindedField20Property, value); }
        }

        public string ArticleUserDefindedField21
        {
            get { return GetProperty(ArticleUserDefindedField21Property); }
            set { SetProperty(ArticleUserDefindedField21Property, value); }
        }

        public string ArticleUserDefindedField22
        {
            get { return GetProperty(ArticleUserDefindedField22Property); }
            set { SetProperty(ArticleUserDefindedField22Property, value); }
        }

        public string ArticleUserDefindedField23
        {
            get { return GetProperty(ArticleUserDefindedField23Property); }
            set { SetProperty(ArticleUserDefindedField23Property, value); }
        }

        public string ArticleUserDefindedField24
        {
            get { return GetProperty(ArticleUserDefindedField24Property); }
            set { SetProperty(ArticleUserDefindedField24Property, value); }
        }

        public string ArticleUserDefindedField25
        {
            get { return GetProperty(ArticleUserDefindedField25Property); }
            set { SetProperty(ArticleUserDefindedField25Property, value); }
        }

        public string ArticleUserDefindedField26
        {
            get { return GetProperty(ArticleUserDefindedField26Property); }
            set { SetProperty(ArticleUserDefindedField26Property, value); }
        }


        #region Server

        /// <summary>
        /// Nullable, so an article with no duty assigned keeps null rather than an id of zero.
        /// </summary>
        public long? DutyId
        {
            get { return GetProperty(DutyIdProperty); }
            set { SetProperty(DutyIdProperty, value); }
        }

        /// <summary>
        /// Stored as given, with no range check in the setter, so negative day counts are accepted
        /// here.
        /// </summary>
        public int DeliveryDateCalculationDaysAway
        {
            get { return GetProperty(DeliveryDateCalculationDaysAwayProperty); }
            set { SetProperty(DeliveryDateCalculationDaysAwayProperty, value); }
        }

        /// <summary>
        /// Like DeliveryDateCalculationDaysAway, a plain int with no validation in this accessor.
        /// </summary>
        public int DeliveryDateCalculationDaysOff
        {
            get { return GetProperty(DeliveryDateCalculationDaysOffProperty); }
            set { SetProperty(DeliveryDateCalculationDaysOffProperty, value); }
        }
        #endregion

        private static long _newId;
        private static readonly PropertyInfo<Guid> ProductIdentifierProperty = RegisterProperty<Guid>(c => c.ProductIdentifier);
    }
}
