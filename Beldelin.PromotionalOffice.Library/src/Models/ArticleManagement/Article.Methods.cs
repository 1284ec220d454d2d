/*
 * Persists and maintains a CSLA article business object. The update path works in two steps:
 * AddUpdateParameters fills a stored-procedure command with the article's columns and two output
 * parameters, and UpdateChildren then saves each child collection over the same connection with
 * the article as parent. The static members wrap data-portal commands for deleting, copying,
 * lookup, bulk activation, import source, images and stock data. The instance members edit the
 * child collections: pictures, texts, groups, color sizes, alternate suppliers and webshop
 * relations. OnChildChanged keeps SupplierName, ArticleNumber and the number-generation flag in
 * step with those children.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Csla;
using Csla.Core;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;
using SetImportSourceCommand = Beldelin.PromotionalOffice.Library.Models.Commands.SetImportSourceCommand;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// Article
    /// </summary>
    public partial class Article
        : Person<Article>
        , IOwnerReference
        , ITreeNodeOwner
        , IArticlePictureContainer
        , IHasProductGroups
    {
        /// <summary>
        /// Adds one parameter per persisted article field, plus the NewTimestamp and NewArticleId
        /// output parameters at the end. The output parameters only hold the new values after the
        /// command has executed. All reads run inside BypassPropertyChecks, so the CSLA
        /// authorization and rule checks on property getters are skipped while the command is
        /// built.
        /// </summary>
        private void AddUpdateParameters(SqlCommand cm)
        {
            using (BypassPropertyChecks)
            {
                // The id and the currently held timestamp field identify the row being written.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.ArticleId), ArticleId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.Timestamp), timestamp);

                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.ArticleNumber), ArticleNumber);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.CatalogPage), CatalogPage);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.DiscountArticle), DiscountArticle);
                var dutyId = ReadProperty<long?>(DutyIdProperty);
                // A null duty id is sent as DBNull.Value so the parameter carries SQL NULL. The
                // cast to object gives both branches of the conditional the same type.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.DutyId), dutyId.HasValue ? dutyId.Value : (object)DBNull.Value);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.IsActive), IsActive);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.IsBetterment), IsBetterment);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.IsProductionArticle), IsProductionArticle);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.IsComposite), IsComposite);
                // This parameter is always sent as the constant true. The IsStockArticle property
                // itself reaches the database through StockType further down.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.IsStockArticle), true);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.IsTemp), IsTemp);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.MyArticleNumber), MyArticleNumber);
                // These two parameters use literal names instead of the CreateParamString helper,
                // so any renaming must be done by editing these strings.
                cm.Parameters.AddWithValue("Warning", Warning);
                cm.Parameters.AddWithValue("Notice", Notice);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.PremiumAllowed), PremiumAllowed);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.PrintPosition), PrintPosition);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.PrintPositionOnlyPrice), PrintPositionOnlyPrice);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.SaleTaxId), SaleTaxId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.SelfDefined1), SelfDefined1);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.SelfDefined2), SelfDefined2);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.SelfDefined3), SelfDefined3);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.SelfDefined4), SelfDefined4);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.SelfDefined5), SelfDefined5);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.ShowBetterment), ShowBetterment);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.WeightUnitId), WeightUnitId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.WeightValue), WeightValue);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.UseNoDetailsOnDefault), UseNoDetailsOnDefault);
                // StockType receives the inverse of IsStockArticle: a stock article sends false
                // and a non-stock article sends true.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.StockType), !IsStockArticle);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.UseMarginCalculation), UseMarginCalculation);

                // Each of the thirty user-defined text fields is added with an explicit NVarChar
                // size of 4096 and read through ReadProperty. Field 30 is added first, and then
                // fields 01 to 29 follow in order.
                cm.Parameters.Add("@ArticleUserDefindedField30", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField30Property);
                cm.Parameters.Add("@ArticleUserDefindedField01", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField01Property);
                cm.Parameters.Add("@ArticleUserDefindedField02", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField02Property);
                cm.Parameters.Add("@ArticleUserDefindedField03", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField03Property);
                cm.Parameters.Add("@ArticleUserDefindedField04", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField04Property);
                cm.Parameters.Add("@ArticleUserDefindedField05", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField05Property);
                cm.Parameters.Add("@ArticleUserDefindedField06", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField06Property);
                cm.Parameters.Add("@ArticleUserDefindedField07", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField07Property);
                cm.Parameters.Add("@ArticleUserDefindedField08", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField08Property);
                cm.Parameters.Add("@ArticleUserDefindedField09", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField09Property);
                cm.Parameters.Add("@ArticleUserDefindedField10", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField10Property);
                cm.Parameters.Add("@ArticleUserDefindedField11", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField11Property);
                cm.Parameters.Add("@ArticleUserDefindedField12", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField12Property);
                cm.Parameters.Add("@ArticleUserDefindedField13", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField13Property);
                cm.Parameters.Add("@ArticleUserDefindedField14", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField14Property);
                cm.Parameters.Add("@ArticleUserDefindedField15", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField15Property);
                cm.Parameters.Add("@ArticleUserDefindedField16", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField16Property);
                cm.Parameters.Add("@ArticleUserDefindedField17", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField17Property);
                cm.Parameters.Add("@ArticleUserDefindedField18", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField18Property);
                cm.Parameters.Add("@ArticleUserDefindedField19", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField19Property);
                cm.Parameters.Add("@ArticleUserDefindedField20", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField20Property);
                cm.Parameters.Add("@ArticleUserDefindedField21", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField21Property);
                cm.Parameters.Add("@ArticleUserDefindedField22", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField22Property);
                cm.Parameters.Add("@ArticleUserDefindedField23", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField23Property);
                cm.Parameters.Add("@ArticleUserDefindedField24", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField24Property);
                cm.Parameters.Add("@ArticleUserDefindedField25", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField25Property);
                cm.Parameters.Add("@ArticleUserDefindedField26", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField26Property);
                cm.Parameters.Add("@ArticleUserDefindedField27", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField27Property);
                cm.Parameters.Add("@ArticleUserDefindedField28", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField28Property);
                cm.Parameters.Add("@ArticleUserDefindedField29", SqlType.NVarChar, 4096).Value = ReadProperty(ArticleUserDefindedField29Property);

                // Delivery-day values are typed Int, while carton dimensions, carton weights and
                // the single packaging unit are typed BigInt.
                cm.Parameters.Add("@DeliveryDateCalculationDaysAway", SqlType.Int).Value = ReadProperty(DeliveryDateCalculationDaysAwayProperty);
                cm.Parameters.Add("@DeliveryDateCalculationDaysOff", SqlType.Int).Value = ReadProperty(DeliveryDateCalculationDaysOffProperty);
                cm.Parameters.Add("@ArticleSingleCartonHeight", SqlType.BigInt).Value = ReadProperty(ArticleSingleCartonHeightProperty);
                cm.Parameters.Add("@ArticleSingleCartonWidth", SqlType.BigInt).Value = ReadProperty(ArticleSingleCartonWidthProperty);
                cm.Parameters.Add("@ArticleSingleCartonDepth", SqlType.BigInt).Value = ReadProperty(ArticleSingleCartonDepthProperty);
                cm.Parameters.Add("@ArticleCollectingCartonHeight", SqlType.BigInt).Value = ReadProperty(ArticleCollectingCartonHeightProperty);
                cm.Parameters.Add("@ArticleCollectingCartonWidth", SqlType.BigInt).Value = ReadProperty(ArticleCollectingCartonWidthProperty);
                cm.Parameters.Add("@ArticleCollectingCartonDepth", SqlType.BigInt).Value = ReadProperty(ArticleCollectingCartonDepthProperty);
                cm.Parameters.Add("@ArticleSingleCartonWeight", SqlType.BigInt).Value = ReadProperty(ArticleSingleCartonWeightProperty);
                cm.Parameters.Add("@ArticleCollectingCartonWeight", SqlType.BigInt).Value = ReadProperty(ArticleCollectingCartonWeightProperty);
                cm.Parameters.Add("@ArticleSinglePackagingUnit", SqlType.BigInt).Value = ReadProperty(ArticleSinglePackagingUnitProperty);

                // The country of origin is nullable, so, as with the duty id, a missing value
                // becomes DBNull.Value.
                var articleCountryOfOriginId = ReadProperty(ArticleCountryOfOriginIdProperty);
                cm.Parameters.Add("@ArticleCountryOfOriginId", SqlType.Int).Value = articleCountryOfOriginId.HasValue ? articleCountryOfOriginId.Value : (object)DBNull.Value;
                // Both import values are read from ImportSource, so ImportSource must be set
                // before a save. The external id is sized to 75 characters.
                cm.Parameters.Add("@ExternId", SqlType.NVarChar, 75).Value = ImportSource.ExternId;
                cm.Parameters.Add("@ImportSourceId", SqlType.Int).Value = ImportSource.ImportSourceId;

                // Each quantity is written by QuantitySqlConverter under the given base name. That
                // helper decides which parameters, such as a value and a unit, are added for each
                // quantity.
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "MinimumPurchaseOrderQuantity", MinimumPurchaseOrderQuantity);
                QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PackageExpenseUnit", PackageExpenseUnit);
                QuantitySqlConverter.FillCommand(cm, "ArticleCollectingPackagingUnit", ArticleCollectingPackagingUnit);

                //pick baseunit
                cm.Parameters.Add("ArticleBaseUnit", SqlType.NVarChar, 20).Value = ArticleBaseUnit.Name;

                // The output parameter is seeded with the current timestamp. The database's new
                // row version replaces it after execution.
                var paramTimestampRead = cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.NewTimestamp), timestamp);
                paramTimestampRead.Direction = ParameterDirection.Output;
                // The output parameter is typed as a row version so the returned timestamp comes
                // back as the bytes it is read as.
                paramTimestampRead.SqlType = SqlType.Timestamp;
                // This output parameter is seeded with the current ArticleId and returns the id
                // written by the procedure. That lets a save report back the id assigned to a
                // newly inserted row.
                var articleIdRead = cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_UpdateParameter.NewArticleId), ArticleId);
                articleIdRead.Direction = ParameterDirection.Output;
            }
        }

        /// <summary>
        /// Saves every child collection through DataPortal.UpdateChild, sharing the connection
        /// passed in and giving the article as parent. ArticleGroups receives its arguments as
        /// (this, cn) rather than (cn, this). CSLA picks the child update method by argument types,
        /// so that collection's handler must accept this order.
        /// </summary>
        private void UpdateChildren(SqlConnection cn)
        {
            DataPortal.UpdateChild(ArticleTexts, cn, this);
            DataPortal.UpdateChild(PrintGroups, cn, this);
            DataPortal.UpdateChild(Ideas, cn, this);
            DataPortal.UpdateChild(ArticleGroups, this, cn);
            DataPortal.UpdateChild(ArticleColorSizes, cn, this);
            DataPortal.UpdateChild(SubArticles, cn, this);
            DataPortal.UpdateChild(AlternateSuppliers, cn, this);
            DataPortal.UpdateChild(ArticlePictures, cn, this);
            DataPortal.UpdateChild(WebshopRelations, cn, this);
        }

        /// <summary>
        /// Deletes an article
        /// </summary>
        /// <param name="articleInfo">The articlen info</param>
        public static void DeleteArticle(ArticleSearchResultItem articleInfo)
        {
            // Deletion is done entirely by ArticleDeleteCommand; this method only forwards the
            // selected search result to it.
            ArticleDeleteCommand.Execute(articleInfo);
        }

        /// <summary>
        /// Copies an articlce in a customer
        /// </summary>
        /// <param name="customerId">The customer</param>
        /// <returns>The new articleId</returns>
        public static long Copy(long customerId)
        {
            // DataPortal.Execute returns the executed command instance, and the id of the created
            // copy is read from it. The long argument is handed to the command unchanged.
            var command = DataPortal.Execute(new ArticleCopyCommand(customerId));
            return command.NewArticleId;
        }

        /// <summary>
        /// Deletes articles
        /// </summary>
        /// <param name="list"></param>
        public static void DeleteArticles(IEnumerable<ArticleSearchResultItem> list)
        {
            ArticleDeleteCommand.Execute(list);
        }

        /// <summary>
        /// Gets an article by it's LinkArticleColorSizeId property
        /// </summary>
        /// <param name="linkArticleColorSizeId"></param>
        /// <returns></returns>
        public static Article GetByLinkArticleColorSizeId(long linkArticleColorSizeId)
        {
            // Any DataPortalException is unwrapped so that callers receive the business exception
            // raised inside the command instead of the portal wrapper.
            try
            {
                var articleGetByLinkArticleColorSizeIdCommand = DataPortal.Execute(new ArticleGetByLinkArticleColorSizeIdCommand(linkArticleColorSizeId));
                return articleGetByLinkArticleColorSizeIdCommand.Result;
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Sets the active flag of every article id in the list to the given value with one
        /// command. Portal exceptions are unwrapped the same way as in GetByLinkArticleColorSizeId.
        /// </summary>
        public static void SetArticleIdListState(List<long> articleIdList, bool active)
        {
            try
            {
                DataPortal.Execute(new SetArticleIdListStateCommand(articleIdList, active));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        #region Template	
        /// <summary>
        /// Add article picture to children.
        /// </summary>
        public void AddArticlePicture(ArticlePicture articlePicture)
        {
            // Passing a null picture is rejected through Guard. The Contains check turns adding an
            // already present picture into a no-op.
            Guard.IsNotNull(articlePicture, "articlePicture");

            if (!ArticlePictures.Contains(articlePicture))
            {
                ArticlePictures.Add(articlePicture);
            }
        }

        /// <summary>
        /// Reacts to edits anywhere below the article after letting the base class handle the
        /// event. Both forms are tested because the event can report either the collection itself
        /// or a single item inside it.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            if (e.ChildObject == ArticleTexts
                || e.ChildObject is ArticleText)
            {
                // The business rules attached to WebshopRelationsProperty are run again whenever
                // any article text or the text list changes.
                BusinessRules.CheckRules(WebshopRelationsProperty);
            }

            if (e.ChildObject == AlternateSuppliers
                || e.ChildObject is AlternateSupplier)
            {
                // Any change to the supplier list or to one supplier copies the main supplier's
                // name and article number onto the article. This keeps both values matching the
                // current main supplier.
                SupplierName = MainSupplier.SupplierName;
                ArticleNumber = MainSupplier.ArticleNumber;
            }

            if (e.ChildObject == ArticleGroups)
            {
                // Only the group collection itself is checked here. For example, with the flag set
                // and two groups assigned, the count is 2, so the flag is cleared.
                if (GenerateMyArticleNumberOnSave && ArticleGroups.Count != 1)
                {
                    // reset it to not cause errors if the article groups change after the setting
                    GenerateMyArticleNumberOnSave = false;
                }
            }
        }

        /// <summary>
        /// Removes article picture from children.
        /// </summary>
        public void RemoveArticlePicture(Guid pictureId)
        {
            // Removal is done by picture id. PropertyChanged is then raised by hand for
            // ArticlePictures so that bound views see the change.
            ArticlePictures.Remove(pictureId);
            OnPropertyChanged(ArticlePicturesProperty.Name);
        }

        /// <summary>
        /// Add a new export target to this article
        /// </summary>
        /// <param name="exportTarget">the export target</param>
        public void AddExportTarget(Webshop exportTarget)
        {
            Guard.IsNotNull(exportTarget, "exportTarget");

            // A relation is created from the webshop id only. Unlike AddArticleGroup, no Contains
            // check is made before the add.
            var newWebshopRelation = ArticleWebshopRelation.CreateNew(exportTarget.WebshopId);

            WebshopRelations.Add(newWebshopRelation);
        }

        /// <summary>
        /// Adds an article group.
        /// </summary>
        public ArticleGroupRelation AddArticleGroup(IProductGroup productGroup)
        {
            Guard.IsNotNull(productGroup, "productGroup");

            // A group that is not yet assigned gets a new relation, which is returned. An existing
            // group returns the relation already held, so calling this twice gives the same
            // relation object.
            if (!ArticleGroups.Contains(productGroup))
            {
                var articleGroup = ArticleGroupRelation.Create(productGroup);
                ArticleGroups.Add(articleGroup);
                return articleGroup;
            }
            return Guard.IsNotNull(ArticleGroups.GetRelation(productGroup));
        }
        #endregion
        /// <summary>
        /// Adds a article text for a language.
        /// </summary>
        public void AddArticleText(Language language)
        {
            // Any text already present in this language makes the method throw the
            // "LanguageAlreadyInArticle" key, so a language is only ever added as a complete set.
            foreach (var t in ArticleTexts)
            {
                if (t.LanguageId == language)
                {
                    throw new InvalidOperationException("LanguageAlreadyInArticle");
                }
            }

            // One empty text is created for each of the eight text types. These are description,
            // name, indent confirmation, intern, packing list/invoice, supplier, tender position
            // and webshop description.
            ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.ArticleDescription, language));
            ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.ArticleName, language));
            ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.IndentConfirmationText, language));
            ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.InternText, language));
            ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.PackingListInvoiceText, language));
            ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.SupplierText, language));
            ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.TenderPositionText, language));
            ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.WebshopDescription, language));
        }

        /// <summary>
        /// Unlike AddArticleText, this returns silently when the language already has any text.
        /// Otherwise it delegates, and AddArticleText repeats the language scan before adding the
        /// eight texts.
        /// </summary>
        public void AddArticleTextIfNotExists(Language language)
        {
            foreach (var t in ArticleTexts)
            {
                if (t.LanguageId == language)
                {
                    return;
                }
            }

            AddArticleText(language);
        }

        /// <summary>
        /// Removes all article texts for a language.
        /// </summary>
        public void RemoveArticleText(Language language)
        {
            // The matching texts are copied into an array first, so that removing items does not
            // change the sequence being enumerated.
            var articleTexts = ArticleTexts.GetByLanguage(language).ToArray();
            foreach (var articleText in articleTexts)
            {
                ArticleTexts.Remove(articleText);
            }
        }

        /// <summary>
        /// get the alternate color sizes by color and size
        /// </summary>
        /// <param name="colorId"></param>
        /// <param name="sizeId"></param>
        /// <returns></returns>
        public ArticleColorSize GetArticleColorSize(long colorId, long sizeId)
        {
            // Linear search that returns the first color size whose color and size ids both match,
            // or null when none does.
            foreach (var item in ArticleColorSizes)
            {
                if (item.ColorId.Equals(colorId))
                {
                    if (item.SizeId.Equals(sizeId))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches a full article number against the color sizes' suffixes. Replace removes every
        /// occurrence of the number, not only a leading one.
        /// </summary>
        public ArticleColorSize GetArticleColorSize(string articleNumberFull)
        {
            // Example: with ArticleNumber "A100", MyArticleNumber "M5" and input "A100-R",
            // eklesNumber becomes "-R" and vkNumber stays "A100-R". An item with AdditionalEk "-R"
            // therefore matches.
            var eklesNumber = articleNumberFull.Replace(ArticleNumber, string.Empty);
            var vkNumber = articleNumberFull.Replace(MyArticleNumber, string.Empty);

            foreach (var item in ArticleColorSizes)
            {
                // The first item matching on either its own-number suffix or its supplier-number
                // suffix wins, and null is returned when nothing matches.
                if (item.AdditionalVk == vkNumber || item.AdditionalEk == eklesNumber)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Adds a new article colorsize and initializes it with the given color and size
        /// </summary>
        /// <param name="colorId">the color id</param>
        /// <param name="sizeId">the size id</param>
        /// <returns></returns>
        public ArticleColorSize AddNewArticleColorSize(long colorId, long sizeId)
        {
            // Creation and initialization of the new color size are left to the collection.
            return ArticleColorSizes.AddNewArticleColorSize(colorId, sizeId);
        }

        /// <summary>
        /// Sets a new mainsupplier for the article by id. Updates all currencies in all alternatesuppliers
        /// </summary>
        /// <param name="supplierId">the supplierid to set as supplier</param>
        /// <returns>returns the mainsupplier object to further modify</returns>
        public AlternateSupplier SetNewMainSupplier(long supplierId)
        {
            // A supplier already in the alternate list is marked as main, and its article number
            // is copied onto the article. Otherwise the current main supplier's SupplierId is
            // overwritten in place and no new entry is added.
            if (AlternateSuppliers.SupplierExists(supplierId))
            {
                AlternateSuppliers.SetAsMainSupplier(supplierId,true);
                ArticleNumber = MainSupplier.ArticleNumber;
            }
            else
            {
                MainSupplier.SupplierId = supplierId;
            }

            // In both cases the color sizes take over the main supplier's currency, so their
            // prices follow the new supplier's currency.
            ArticleColorSizes.CurrencyId = MainSupplier.CurrencyId;
            return MainSupplier;
        }

        /// <summary>
        /// Changes an article's import source and external id by id through the command's static
        /// method, without loading the article.
        /// </summary>
        public static void SetImportSource(long articleId, string importSource, string externalId)
        {
            SetImportSourceCommand.ChangeArticleImportSource(articleId, importSource, externalId);
        }

        /// <summary>
        /// The optional width and height are passed unchanged to the command, which returns the
        /// image as a byte array.
        /// </summary>
        public static byte[] GetImage(PrimaryReferenceType articleType, long articleId, int? width = null, int? height = null)
        {
            return ArticleGetImageCommand.Execute(articleType, articleId, width, height);
        }

        /// <summary>
        /// Stock data for an article id comes straight from the command, without loading the
        /// article.
        /// </summary>
        public static ProductStockServiceResult GetProductStockServiceData(long articleId)
        {
            return GetProductStockServiceDataCommand.Execute(articleId);
        }

        /// <summary>
        /// Reads the import details stored for an article id.
        /// </summary>
        public static ArticleImportDetails GetImportSource(long articleId)
        {
            return ArticleGetImportSourceCommand.Execute(articleId);
        }

        /// <summary>
        /// Asynchronous variant of GetImage. The result is delivered to the given callback as a
        /// DataPortalResult rather than returned.
        /// </summary>
        public static void GetImageAsync(PrimaryReferenceType articleType, long articleId, EventHandler<DataPortalResult<ArticleGetImageCommand>> getImageAsyncCallback)
        {
            ArticleGetImageCommand.Execute(articleType, articleId, getImageAsyncCallback);
        }
    }
}
