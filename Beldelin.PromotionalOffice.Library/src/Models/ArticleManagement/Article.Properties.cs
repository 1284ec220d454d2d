/*
 * Registers each managed property of the article with CSLA once, in a static constructor, and
 * stores each returned PropertyInfo in its matching static field. CSLA uses these objects as keys
 * to store, read and track changes to each value, and to run rules against it. Properties
 * registered with a RelationshipTypes.Child flag hold child objects whose state counts toward the
 * article's own. Properties registered without one are treated as plain values.
 */
using System;
using System.Linq.Expressions;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using static Beldelin.PromotionalOffice.Library.Models.PersonManagement.Discount;
using ArticleFileSystem = Beldelin.PromotionalOffice.Library.Models.PersonManagement.ArticleFileSystem;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    public partial class Article
    {
        /// <summary>
        /// The static constructor runs once, before the first instance is created or any static
        /// member is used, so every PropertyInfo field is assigned before an article reads or
        /// writes a value. Each lambda hands the property to CSLA as an expression, so the
        /// registered name comes from the property itself and follows it if it is renamed.
        /// </summary>
        static Article()
        {
            // The second argument is a friendly name. It equals the property name here, so any
            // text CSLA shows for this property reads the same as if no friendly name were given.
            GenerateMyArticleNumberOnSaveProperty = RegisterProperty<bool>(p => p.GenerateMyArticleNumberOnSave, "GenerateMyArticleNumberOnSave");
            // With the Child flag, the picture collection's changes and validity count toward the
            // article's IsDirty and IsValid, and it is saved along with the article. LazyLoad
            // marks the value as one that may stay unset until it is loaded on demand, rather than
            // being filled when the article is created.
            ArticlePicturesProperty = RegisterProperty<ArticlePictureCollection>(
                p => p.ArticlePictures, RelationshipTypes.Child | RelationshipTypes.LazyLoad);
            // The friendly name "File System", with its space, is the text CSLA shows for this
            // property, for example in broken-rule messages, instead of the property name.
            FileSystemProperty = RegisterProperty<ArticleFileSystem>(p => p.FileSystem, "File System");
            // Here the flag takes the place of a friendly name. It is Child without LazyLoad, so
            // the webshop relations take part in the article's dirty and valid state and are not
            // marked for on-demand loading.
            WebshopRelationsProperty = RegisterProperty<ArticleWebshopCollection>(
                p => p.WebshopRelations, RelationshipTypes.Child);
            // Declared as long?, so the value can be null to mean no duty is set. Compare
            // SaleTaxId below, which is a plain long and reads 0 until assigned.
            DutyIdProperty = RegisterProperty<long?>(p => p.DutyId);
            DeliveryDateCalculationDaysAwayProperty = RegisterProperty<int>(p => p.DeliveryDateCalculationDaysAway);
            DeliveryDateCalculationDaysOffProperty = RegisterProperty<int>(p => p.DeliveryDateCalculationDaysOff);
            BuyingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);
            SellingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.SellingPriceBaseQuantity);
            PurchaseOrderBaseQuantityProperty = RegisterProperty<Quantity>(p => p.PurchaseOrderBaseQuantity);
            ArticleBaseUnitProperty = RegisterProperty<Unit>(p => p.ArticleBaseUnit);
            PackageExpenseUnitProperty = RegisterProperty<Quantity>(p => p.PackageExpenseUnit);
            MinimumPurchaseOrderQuantityProperty = RegisterProperty<Quantity>(p => p.MinimumPurchaseOrderQuantity);
            // Value-type properties such as bool, int, long and decimal start at their default
            // (false or 0) until a value is loaded or set.
            IsStockArticleProperty = RegisterProperty<bool>(p => p.IsStockArticle);
            ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);
            MyArticleNumberProperty = RegisterProperty<string>(p => p.MyArticleNumber);
            IsBettermentProperty = RegisterProperty<bool>(p => p.IsBetterment);
            IsProductionArticleProperty = RegisterProperty<bool>(p => p.IsProductionArticle);
            ShowBettermentProperty = RegisterProperty<bool>(p => p.ShowBetterment);
            IsActiveProperty = RegisterProperty<bool>(p => p.IsActive);
            // SmartDate is CSLA's date type that can also hold an empty date, so an unset insert
            // time is kept as empty rather than as a fixed minimum date.
            DateInsertInternalProperty = RegisterProperty<SmartDate>(p => p.DateInsertInternal);
            CatalogPageProperty = RegisterProperty<int>(p => p.CatalogPage);
            WeightValueProperty = RegisterProperty<decimal>(p => p.WeightValue);
            WeightUnitIdProperty = RegisterProperty<int>(p => p.WeightUnitId);
            SelfDefined1Property = RegisterProperty<string>(p => p.SelfDefined1);
            SelfDefined2Property = RegisterProperty<string>(p => p.SelfDefined2);
            SelfDefined3Property = RegisterProperty<string>(p => p.SelfDefined3);
            SelfDefined4Property = RegisterProperty<string>(p => p.SelfDefined4);
            SelfDefined5Property = RegisterProperty<string>(p => p.SelfDefined5);
            NoticeProperty = RegisterProperty<string>(p => p.Notice);
            WarningProperty = RegisterProperty<string>(p => p.Warning);
            PremiumAllowedProperty = RegisterProperty<bool>(p => p.PremiumAllowed);
            DiscountArticleProperty = RegisterProperty<bool>(p => p.DiscountArticle);
            UpdateTimeInternalProperty = RegisterProperty<SmartDate>(p => p.UpdateTimeInternal);
            IsTempProperty = RegisterProperty<bool>(p => p.IsTemp);
            SaleTaxIdProperty = RegisterProperty<long>(p => p.SaleTaxId);
            IsInUseProperty = RegisterProperty<bool>(p => p.IsInUse);
            IsCompositeProperty = RegisterProperty<bool>(p => p.IsComposite);
            PrintPositionProperty = RegisterProperty<bool>(p => p.PrintPosition);
            PrintPositionOnlyPriceProperty = RegisterProperty<bool>(p => p.PrintPositionOnlyPrice);
            // Registered as a child, so edits inside the print group list mark the article as
            // changed and are saved with it.
            PrintGroupsProperty = RegisterProperty<PrintGroupList>(p => p.PrintGroups, RelationshipTypes.Child);
            IsExpenseProperty = RegisterProperty<bool>(p => p.IsExpense);
            UseNoDetailsOnDefaultProperty = RegisterProperty<bool>(p => p.UseNoDetailsOnDefault);
            HadToBeSavedProperty = RegisterProperty<bool>(p => p.HadToBeSaved);
            UseMarginCalculationProperty = RegisterProperty<bool>(p => p.UseMarginCalculation);
            // No relationship flag is passed, so CSLA does not count this list, the article groups
            // or the sub-articles as children when it works out the article's dirty or valid
            // state.
            IdeasProperty = RegisterProperty<IdeaList>(p => p.Ideas);
            ArticleGroupsProperty = RegisterProperty<ArticleGroupRelationCollection>(p => p.ArticleGroups);
            // The colour and size list and the alternate suppliers below are children, so their
            // edits and broken rules carry up to the article.
            ArticleColorSizesProperty = RegisterProperty<ArticleColorSizeList>(p => p.ArticleColorSizes, RelationshipTypes.Child);
            SubArticlesProperty = RegisterProperty<SubArticleList>(p => p.SubArticles);
            AlternateSuppliersProperty = RegisterProperty<AlternateSupplierList>(p => p.AlternateSuppliers, RelationshipTypes.Child);
            ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);
            SupplierNameProperty = RegisterProperty<string>(p => p.SupplierName);
            ArticleSingleCartonHeightProperty = RegisterProperty<long>(p => p.ArticleSingleCartonHeight);
            ArticleSingleCartonWidthProperty = RegisterProperty<long>(p => p.ArticleSingleCartonWidth);
            ArticleSingleCartonDepthProperty = RegisterProperty<long>(p => p.ArticleSingleCartonDepth);
            ArticleCollectingCartonHeightProperty = RegisterProperty<long>(p => p.ArticleCollectingCartonHeight);
            ArticleCollectingCartonWidthProperty = RegisterProperty<long>(p => p.ArticleCollectingCartonWidth);
            ArticleCollectingCartonDepthProperty = RegisterProperty<long>(p => p.ArticleCollectingCartonDepth);
            ArticleSingleCartonWeightProperty = RegisterProperty<long>(p => p.ArticleSingleCartonWeight);
            ArticleCollectingCartonWeightProperty = RegisterProperty<long>(p => p.ArticleCollectingCartonWeight);
            ArticleSinglePackagingUnitProperty = RegisterProperty<long>(p => p.ArticleSinglePackagingUnit);
            // Unlike the single packaging unit above, which is a long, the collecting packaging
            // unit is registered as a Quantity.
            ArticleCollectingPackagingUnitProperty = RegisterProperty<Quantity>(p => p.ArticleCollectingPackagingUnit);
            // As with DutyId, int? lets the country of origin stay null when none is chosen,
            // instead of defaulting to 0.
            ArticleCountryOfOriginIdProperty = RegisterProperty<int?>(p => p.ArticleCountryOfOriginId);
            // Field30 is registered ahead of 01, so the order of these calls does not follow the
            // field numbers. Like the other string properties, each user-defined field reads null
            // until it is set.
            ArticleUserDefindedField30Property = RegisterProperty<string>(p => p.ArticleUserDefindedField30);
            ArticleUserDefindedField01Property = RegisterProperty<string>(p => p.ArticleUserDefindedField01);
            ArticleUserDefindedField02Property = RegisterProperty<string>(p => p.ArticleUserDefindedField02);
            ArticleUserDefindedField03Property = RegisterProperty<string>(p => p.ArticleUserDefindedField03);
            ArticleUserDefindedField04Property = RegisterProperty<string>(p => p.ArticleUserDefindedField04);
            ArticleUserDefindedField05Property = RegisterProperty<string>(p => p.ArticleUserDefindedField05);
            ArticleUserDefindedField06Property = RegisterProperty<string>(p => p.ArticleUserDefindedField06);
            ArticleUserDefindedField07Property = RegisterProperty<string>(p => p.ArticleUserDefindedField07);
            ArticleUserDefindedField08Property = RegisterProperty<string>(p => p.ArticleUserDefindedField08);
            ArticleUserDefindedField09Property = RegisterProperty<string>(p => p.ArticleUserDefindedField09);
            ArticleUserDefindedField10Property = RegisterProperty<string>(p => p.ArticleUserDefindedField10);
            ArticleUserDefindedField11Property = RegisterProperty<string>(p => p.ArticleUserDefindedField11);
            ArticleUserDefindedField12Property = RegisterProperty<string>(p => p.ArticleUserDefindedField12);
            ArticleUserDefindedField13Property = RegisterProperty<string>(p => p.ArticleUserDefindedField13);
            ArticleUserDefindedField14Property = RegisterProperty<string>(p => p.ArticleUserDefindedField14);
            ArticleUserDefindedField15Property = RegisterProperty<string>(p => p.ArticleUserDefindedField15);
            ArticleUserDefindedField16Property = RegisterProperty<string>(p => p.ArticleUserDefindedField16);
            ArticleUserDefindedField17Property = RegisterProperty<string>(p => p.ArticleUserDefindedField17);
            ArticleUserDefindedField18Property = RegisterProperty<string>(p => p.ArticleUserDefindedField18);
            ArticleUserDefindedField19Property = RegisterProperty<string>(p => p.ArticleUserDefindedField19);
            ArticleUserDefindedField20Property = RegisterProperty<string>(p => p.ArticleUserDefindedField20);
            ArticleUserDefindedField21Property = RegisterProperty<string>(p => p.ArticleUserDefindedField21);
            ArticleUserDefindedField22Property = RegisterProperty<string>(p => p.ArticleUserDefindedField22);
            ArticleUserDefindedField23Property = RegisterProperty<string>(p => p.ArticleUserDefindedField23);
            ArticleUserDefindedField24Property = RegisterProperty<string>(p => p.ArticleUserDefindedField24);
            ArticleUserDefindedField25Property = RegisterProperty<string>(p => p.ArticleUserDefindedField25);
            ArticleUserDefindedField26Property = RegisterProperty<string>(p => p.ArticleUserDefindedField26);
            ArticleUserDefindedField27Property = RegisterProperty<string>(p => p.ArticleUserDefindedField27);
            ArticleUserDefindedField28Property = RegisterProperty<string>(p => p.ArticleUserDefindedField28);
            ArticleUserDefindedField29Property = RegisterProperty<string>(p => p.ArticleUserDefindedField29);
            // A Guid is a value type, so this identifier reads Guid.Empty until one is assigned.
            ProductIdentifierProperty = RegisterProperty<Guid>(p => p.ProductIdentifier);
            // The import source and the article text list are both children, so changes to either
            // mark the article dirty and are saved together with it.
            ImportSourceProperty = RegisterProperty<ImportInformation>(p => p.ImportSource, RelationshipTypes.Child);
            ArticleTextsProperty = RegisterProperty<ArticleTextList>(p => p.ArticleTexts, RelationshipTypes.Child);
        }
    }
}
