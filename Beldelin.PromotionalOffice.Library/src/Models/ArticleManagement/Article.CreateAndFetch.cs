/*
 * Creates, loads and saves the Article business object through the CSLA data portal. NewArticle
 * wraps the article type, default language and settings in a NewArticleCriteria and passes it to
 * DataPortal.Create, which reaches DataPortal_Create to fill in defaults, child lists and a
 * temporary negative id. GetArticle goes through DataPortal.Fetch and GetArticleOnServer calls
 * DataPortal_Fetch directly. The fetch runs the article details query, reads the main row by
 * column position in FetchObject, lets FetchChildren continue on the same reader, then calls
 * AfterFetch and checks rules. Save persists the article and then reloads it, so callers get a
 * fresh instance.
 */
using Csla;
using Csla.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Csla.Serialization;

//Rule Imports from Csla
using Csla.Rules;
using Csla.Rules.CommonRules;
using System.Runtime.Serialization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Properties;
using static Beldelin.PromotionalOffice.Library.BusinessRules.ImportRules;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using System.Data.Common;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries.SQLArticle;


namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// Article Class
    /// </summary>
    public partial class Article : Person<Article>, IOwnerReference, ITreeNodeOwner, Module.Filesystem.ServiceContracts.IArticlePictureContainer, IHasProductGroups
    {

        #region Additional Fields
        /// <summary>
        /// UserDefindedField27
        /// </summary>
        public String ArticleUserDefindedField27
        {
            // Goes through the CSLA managed property, so reads are subject to CSLA property
            // handling and writes to change tracking and rules.
            get { return GetProperty(ArticleUserDefindedField27Property); }
            set { SetProperty(ArticleUserDefindedField27Property, value); }
        }

        /// <summary>
        /// UserDefindedField28
        /// </summary>
        public String ArticleUserDefindedField28
        {
            get { return GetProperty(ArticleUserDefindedField28Property); }
            set { SetProperty(ArticleUserDefindedField28Property, value); }
        }

        /// <summary>
        /// UserDefindedField29
        /// </summary>
        public String ArticleUserDefindedField29
        {
            get { return GetProperty(ArticleUserDefindedField29Property); }
            set { SetProperty(ArticleUserDefindedField29Property, value); }
        }
        /// <summary>
        /// ProductIdentifier
        /// </summary>
        public Guid ProductIdentifier
        {
            get { return GetProperty(ProductIdentifierProperty); }
            // The setter is private; in this file the identifier is assigned only in FetchObject,
            // from the last column of the details row.
            private set { SetProperty(ProductIdentifierProperty, value); }
        }
        #endregion

        #region ArticlePictureContainer
        /// <summary>
        /// These explicit implementations are reachable only through IArticlePictureContainer and
        /// forward to ArticlePictures and FileSystem.
        /// </summary>
        IList<Module.IArticlePicture> Module.Filesystem.ServiceContracts.IArticlePictureContainer.ArticlePictures
        {
            get { return ArticlePictures; }
        }

        Module.Filesystem.ModelContracts.IDirectoryInfo Module.Filesystem.ServiceContracts.IArticlePictureContainer.SourceFileSystem
        {
            // FileSystem is loaded here only by AfterFetch, and only when the fetched file system
            // id is not Guid.Empty. DataPortal_Create does not load it.
            get { return FileSystem; }
        }
        #endregion

        #region additional properties
        public AlternateSupplier MainSupplier
        {
            // Delegates the choice to the supplier list. DataPortal_Create adds exactly one
            // supplier with IsMain set, so a newly created article has one to return.
            get { return this.AlternateSuppliers.GetMainSupplier(); }
        }

        public PrimaryReferenceType ColorSizeOwnerType
        {
            get
            {
                // The checks run in a fixed order and the first true flag wins. For example, an
                // article with both IsComposite and IsExpense set yields ComposedArticle, and one
                // with no flag set falls through to Article.
                if (IsBetterment) { return PrimaryReferenceType.Betterment; }
                if (IsComposite) { return PrimaryReferenceType.ComposedArticle; }
                if (IsExpense) { return PrimaryReferenceType.Expense; }
                if (IsProductionArticle) { return PrimaryReferenceType.ProductionArticle; }

                // normal
                return PrimaryReferenceType.Article;
            }
        }

        /// <summary>
        /// Gets the date insert.
        /// </summary>
        /// <value>
        /// The date insert.
        /// </value>
        public String DateInsert
        {
            // Formats only the date part with the culture's general "g" pattern, so the time
            // always shows as midnight. An empty SmartDate gives its min or max sentinel here,
            // while DateInsertString uses SmartDate.Text, which renders an empty date as an empty
            // string.
            get { return DateInsertInternal.Date.ToString("g"); }
        }

        /// <summary>
        /// Gets the date insert string.
        /// </summary>
        /// <value>
        /// The date insert.
        /// </value>
        public String DateInsertString
        {
            get { return DateInsertInternal.Text; }
        }

        /// <summary>
        /// Gets or sets the import.
        /// </summary>
        /// <value>
        /// The source of the import.
        /// </value>
        public ImportInformation ImportSource
        {
            get { return GetProperty(ImportSourceProperty); }
            private set { SetProperty(ImportSourceProperty, value); }
        }

        /// <summary>
        /// Called when [deserialized].
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void OnDeserialized(StreamingContext context)
        {
            base.OnDeserialized(context);
        }

        /// <summary>
        /// Gets the update time.
        /// </summary>
        public String UpdateTime
        {
            get { return this.UpdateTimeInternal.Date.ToString("g"); }
        }

        public String UpdateTimeString
        {
            get { return this.UpdateTimeInternal.Text; }
        }

        public string SupplierCurrencyShow
        {
            // Relies on MainSupplier returning an object; it dereferences the result without a
            // null check.
            get { return MainSupplier.CurrencyShow; }
        }

        /// <summary>
        /// The texts of an article. Contains e.g. article name and descriptions in various languages.
        /// </summary>
        public ArticleTextList ArticleTexts
        {
            get { return GetProperty(ArticleTextsProperty); }
        }

        public bool IsImported
        {
            // DataPortal_Create and FetchObject both assign ImportSource through ImportInformation
            // factories, so this is false only if such a factory returns null.
            get { return ImportSource != null; }
        }
        #endregion additional properties

        public override PrimaryReferenceType PrimaryReferenceType
        {
            // Fixed to Article for every kind of article; the kind-specific value (betterment,
            // composite, expense, production) is ColorSizeOwnerType.
            get { return PrimaryReferenceType.Article; }
        }

        public int OwnerReferenceType
        {
            // Numeric form of PrimaryReferenceType, so every article reports the Article enum
            // value as its owner reference type.
            get { return (int)this.PrimaryReferenceType; }
        }

        public override long OwnerId
        {
            // Before the first save this is the negative temporary id assigned in
            // DataPortal_Create.
            get { return this.ArticleId; }
        }

        private void AddCommonRules()
        {
            #region Required Fields
            //required
            BusinessRules.AddRule(new Required(MyArticleNumberProperty) { Priority = 0 });
            #endregion Required Fields

            #region Maximum Length
            //maxlength
            BusinessRules.AddRule(new POMaxLength(MyArticleNumberProperty, 40) { Priority = 0 });
            // Both article number properties are capped at 40 characters; a 41-character number
            // breaks this rule.
            BusinessRules.AddRule(new POMaxLength(ArticleNumberProperty, 40) { Priority = 0 });
            #endregion Maximum Length
            // Registered without an explicit priority, so it uses the CSLA default priority of 0.
            BusinessRules.AddRule(new CheckMainSupplierRule(SupplierNameProperty));

            #region MinValue

            //Quantities
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(PackageExpenseUnitProperty) { Priority = 0 });
            // Price and order base quantities must be strictly positive, while PackageExpenseUnit
            // and ArticleCollectingPackagingUnit only need to be non-negative. DataPortal_Create
            // seeds the first group with 1 and the second with 0, so a new article passes both
            // kinds of rule.
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(BuyingPriceBaseQuantityProperty) { Priority = 0 });
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(PurchaseOrderBaseQuantityProperty) { Priority = 0 });
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(MinimumPurchaseOrderQuantityProperty) { Priority = 0 });
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(SellingPriceBaseQuantityProperty) { Priority = 0 });

            //Import-Values
            BusinessRules.AddRule(new CheckImportValuesRule(ImportSourceProperty) { Priority = 0 });
            // Priority 1 places this after CheckImportValuesRule. With CSLA's default
            // ProcessThroughPriority of 0, the rule is skipped when a priority 0 error on
            // ImportSource is already broken, so uniqueness is checked only for import values that
            // pass the first rule.
            BusinessRules.AddRule(new ImportValuesAreUniqueRule(ImportSourceProperty) { Priority = 1 });

            //Numbers
            BusinessRules.AddRule(new MinValue<int>(DeliveryDateCalculationDaysAwayProperty, 0) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<int>(DeliveryDateCalculationDaysOffProperty, 0) { Priority = 0 });

            // Carton dimensions, weights and the single packaging unit are long values with a
            // lower bound of 0 and no upper bound.
            BusinessRules.AddRule(new MinValue<long>(ArticleSingleCartonDepthProperty, 0) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<long>(ArticleSingleCartonHeightProperty, 0) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<long>(ArticleSingleCartonWeightProperty, 0) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<long>(ArticleSingleCartonWidthProperty, 0) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<long>(ArticleSinglePackagingUnitProperty, 0) { Priority = 0 });

            BusinessRules.AddRule(new MinValue<long>(ArticleCollectingCartonDepthProperty, 0) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<long>(ArticleCollectingCartonHeightProperty, 0) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<long>(ArticleCollectingCartonWeightProperty, 0) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<long>(ArticleCollectingCartonWidthProperty, 0) { Priority = 0 });
            // The collecting packaging unit is a Quantity, not a number, so it uses the quantity
            // rule instead of MinValue.
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(ArticleCollectingPackagingUnitProperty) { Priority = 0 });

            #endregion MinValue
            #region Custom Rules
            // At priority 1 the duplicate check runs after Required and the 40-character limit on
            // MyArticleNumber, and it is skipped when either of those has already failed.
            BusinessRules.AddRule(new CheckDuplicateArticleRule(MyArticleNumberProperty) { Priority = 1 });

            BusinessRules.AddRule(new MyArticleNumberChangedRule(MyArticleNumberProperty));

            #endregion Custom Rules

        }

        /// <summary>
        /// The article-specific rules are registered before the rules of the base class. CSLA calls
        /// AddBusinessRules to build the rule set for the type, not for each instance.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            base.AddBusinessRules();
        }

        #region Factory Methods

        /// <summary>
        /// Creates a new Article Object
        /// </summary>
        /// <param name="articleType"></param>
        /// <param name="settings">Der globale PO-Settings</param>
        /// <returns></returns>
        public static Article NewArticle(PrimaryReferenceType articleType = PrimaryReferenceType.Article,
            POSettings settings = null)
        {
            // Builds the language from the two-letter ISO name of the default language's culture;
            // for example, a culture of de-DE gives "de", which is then cast to Language.
            return NewArticle(articleType,
                (Language)Language.DefaultLanguage.Culture.TwoLetterISOLanguageName, settings);
        }

        /// <summary>
        /// Create a new Article object
        /// </summary>
        /// <param name="articleType"></param>
        /// <param name="defaultLanguage"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static Article NewArticle(PrimaryReferenceType articleType, Language defaultLanguage, POSettings settings = null)
        {
            if (settings == null)
            {
                // When no settings are passed, the global settings object is loaded on each call.
                settings = POSettings.GetSettingObject(false);
            }

            // DataPortal.Create routes the criteria to DataPortal_Create(NewArticleCriteria).
            // Because that method is marked RunLocal, it executes in the calling process.
            var object3 = DataPortal.Create<Article>(new NewArticleCriteria(articleType, defaultLanguage, settings));

            return object3;
        }

        /// <summary>
        /// Get an Article Object with the articleId in using for the DefaultLanguage
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        public static Article GetArticle(Int64 articleId, Language languageId)
        {
            try
            {
                var object3 = DataPortal.Fetch<Article>(new Criteria(articleId, languageId));
                // Rules are checked again on the instance the portal returned, in addition to the
                // check made inside DataPortal_Fetch.
                object3.BusinessRules.CheckRules();

                return object3;
            }
            catch (DataPortalException exception)
            {
                // Unwraps the data portal wrapper so callers receive the business exception thrown
                // during the fetch.
                throw exception.BusinessException;
            }
        }

        internal static Article GetArticleOnServer(Int64 articleId, Language languageId)
        {
            // Bypasses the data portal and calls DataPortal_Fetch on a new instance. The
            // Transactional attribute on the fetch is therefore not applied, and the call runs
            // within whatever transaction context the caller already has.
            var article = new Article();
            article.DataPortal_Fetch(new Criteria(articleId, languageId));
            article.BusinessRules.CheckRules();
            return article;
        }


        /// <summary>
        /// Get an Article Object with the articleId in using for the specdefLanguageId
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        public static Article GetArticle(Int64 articleId)
        {
            // Uses Language.DefaultLanguage; to load texts in a different language, use the
            // two-argument overload.
            return GetArticle(articleId, Language.DefaultLanguage);
        }

        public static Int64 GetArticleId(IImportSource importSource, string externId)
        {
            // Looks up the article id by import source and external identifier, limited to product
            // records.
            return GetIdByImportDataCommand.Search(importSource, externId, ImportDataTypes.Product);
        }
        #endregion Factory Methods#

        //Saving
        internal void SaveOnServer()
        {
            // Only IsNew chooses between insert and update. The data access methods are called
            // directly, without the data portal, and the article is not reloaded afterwards.
            if (IsNew)
            {
                DataPortal_Insert();
            }
            else
            {
                DataPortal_Update();
            }
        }

        public Article Save()
        {
            try
            {
                // base.Save returns the instance produced by the data portal, and that instance is
                // then fetched again with the default language. The method therefore returns a
                // third, freshly loaded object, and callers must replace their reference with it.
                var article = base.Save();
                return GetArticle(article.ArticleId);
            }
            catch (DataPortalException exception)
            {
                throw exception.BusinessException;
            }

        }


        #region Constructor

        /// <summary>
        /// The private constructor forces creation through the factory methods; the CSLA data
        /// portal can still instantiate the class.
        /// </summary>
        private Article()
        {
        }
        #endregion Constructor

        #region Factory Methods

        #region Data Access

        [RunLocal]
        protected void DataPortal_Create(NewArticleCriteria criteria)
        {
            // BypassPropertyChecks suppresses rule and authorization checks while the defaults are
            // set. The temporary id comes from an atomic decrement of _newId, so each new article
            // gets a distinct negative id; if _newId starts at 0, the first article gets -1 and
            // the next gets -2.
            using (BypassPropertyChecks)
            {
                //Temporäre Id
                ArticleId = System.Threading.Interlocked.Decrement(ref _newId);
                // All four kind flags are cleared first so that the switch below sets at most one
                // of them.
                IsBetterment = false;
                IsComposite = false;
                IsExpense = false;
                IsProductionArticle = false;
                IsActive = true;
                DiscountArticle = true;
                // The color and size list is created for the requested article type, and a single
                // entry is added further down.
                LoadProperty(ArticleColorSizesProperty, ArticleColorSizeList.NewArticleColorSizeList(criteria.ArticleType));
                LoadProperty(ArticleTextsProperty, ArticleTextList.NewArticleTextList());
                ImportSource = ImportInformation.Create();
                // Adds one empty text of each of the eight text types, all in the criteria's
                // default language.
                ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.ArticleName, criteria.DefaultLanguage));
                ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.ArticleDescription, criteria.DefaultLanguage));
                ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.IndentConfirmationText, criteria.DefaultLanguage));
                ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.InternText, criteria.DefaultLanguage));
                ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.PackingListInvoiceText, criteria.DefaultLanguage));
                ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.SupplierText, criteria.DefaultLanguage));
                ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.TenderPositionText, criteria.DefaultLanguage));
                ArticleTexts.Add(ArticleText.NewArticleText(ArticleTextType.WebshopDescription, criteria.DefaultLanguage));
                LoadProperty(WebshopRelationsProperty, ArticleWebshopCollection.CreateNew());
                LoadProperty(AlternateSuppliersProperty, AlternateSupplierList.NewAlternateSupplierList());
                LoadProperty(PrintGroupsProperty, PrintGroupList.NewPrintGroupList());
                LoadProperty(IdeasProperty, IdeaList.NewChildList());
                LoadProperty(ArticleGroupsProperty, ArticleGroupRelationCollection.CreateNew());
                LoadProperty(SubArticlesProperty, SubArticleList.NewSubArticleList());

                // Exactly one supplier is added and it is marked as main, which MainSupplier and
                // SupplierCurrencyShow rely on.
                var alternateSupplier = AlternateSupplier.NewAlternateSupplier();
                alternateSupplier.IsMain = true;
                AlternateSuppliers.Add(alternateSupplier);
                // The Article type keeps all flags false. Any type other than the five handled
                // here throws ArgumentException; the using block is still disposed, and
                // base.DataPortal_Create is not reached.
                switch (criteria.ArticleType)
                {
                    case PrimaryReferenceType.Article:
                        break;
                    case PrimaryReferenceType.ComposedArticle:
                        IsComposite = true;
                        IsStockArticle = true;
                        break;
                    case PrimaryReferenceType.Betterment:
                        IsBetterment = true;
                        IsStockArticle = false;
                        break;
                    case PrimaryReferenceType.Expense:
                        IsExpense = true;
                        IsStockArticle = false;
                        break;
                    case PrimaryReferenceType.ProductionArticle:
                        IsProductionArticle = true;
                        break;
                    default:
                        throw new ArgumentException(string.Format("ArticleType not Valid: {0}", criteria.ArticleType));
                }

                // UseNoDetailsOnDefault is copied from the criteria only for betterments; other
                // kinds leave the property unset.
                if (IsBetterment)
                {
                    UseNoDetailsOnDefault = criteria.UseNoDetailsOnDefault;
                }

                IsStockArticle = criteria.IsStockArticle;

                //Add one ColorSize to the Collection
                ArticleColorSizes.AddNewArticleColorSize(1, 1);

                //Create a default quantity
                var unit = PromotionalOffice.Common.UnitRepository.GetDefaultUnit();
                // All quantities share the repository's default unit. The 1 and 0 values match the
                // positive and non-negative rules registered in AddCommonRules.
                BuyingPriceBaseQuantity = new Quantity(1, unit);
                PurchaseOrderBaseQuantity = new Quantity(1, unit);
                MinimumPurchaseOrderQuantity = new Quantity(1, unit);
                SellingPriceBaseQuantity = new Quantity(1, unit);
                PackageExpenseUnit = new Quantity(0, unit);
                ArticleBaseUnit = unit;
                ArticleCollectingPackagingUnit = new Quantity(0, unit);

                // Both dates are set to today at midnight, which matches what DateInsert and
                // UpdateTime display.
                DateInsertInternal = new SmartDate(DateTime.Today);
                UpdateTimeInternal = new SmartDate(DateTime.Today);
                WeightUnitId = 1;
                SaleTaxId = 1;
            }
            // Called after the BypassPropertyChecks block has been disposed.
            base.DataPortal_Create();
        }
        /// <summary>
        /// The data portal wraps this method in a TransactionScope, but only when it is invoked
        /// through the portal and not through GetArticleOnServer.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected void DataPortal_Fetch(Criteria criteria)
        {
            try
            {
                // The connection manager and the command are disposed at the end of their blocks,
                // after the reader and the rule check are done.
                using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
                {
                    using (SqlCommand cmd = cn.Connection.CreateCommand())
                    {
                        // The language parameter is sent as VarChar(15) alongside the numeric
                        // article id.
                        Queries.SQLArticle.GetDetailsById.PrepareSqlCommand(cmd);
                        cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Article_GetDetailsByArticleIdParameter.ArticleId), criteria.ArticleId);
                        cmd.Parameters.Add(SQLParams.CreateParamString(CSLA_Article_GetDetailsByArticleIdParameter.LanguageId), SqlType.VarChar, 15).Value = criteria.LanguageId;
                        // SafeDataReader returns empty strings, zeros and false for database nulls
                        // instead of throwing, so FetchObject never sees DBNull from its typed
                        // getters.
                        using (Csla.Data.SafeDataReader dr =
                            new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                        {
                            // The order is fixed: FetchObject consumes the first result set and
                            // FetchChildren continues on the same reader with the following result
                            // sets. Swapping them would map child rows onto the main row.
                            FetchObject(dr);
                            FetchChildren(dr);
                        }
                    }

                    // AfterFetch runs after the reader is disposed, and it needs the fileSystemId
                    // that FetchObject read from column 34.
                    AfterFetch(); ;
                    BusinessRules.CheckRules();

                }
            }
            catch (SqlException ex)
            {
                // Only SqlException is translated, and only its message is kept; other exceptions
                // propagate unchanged.
                throw new DataLayerException(ex.Message);
            }
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected void DataPortal_Fetch(GetByProductIdentifierCriteria criteria)
        {
            try
            {
                using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
                {
                    using (SqlCommand cmd = cn.Connection.CreateCommand())
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        // Resolves the article id from ProductIdentifier with a NOLOCK read, which
                        // can see uncommitted rows, and then runs the same details procedure.
                        // FetchObject and FetchChildren can therefore read the result with the
                        // same column layout.
                        cmd.CommandText = @"
DECLARE @articleId BIGINT
SELECT @articleId = [Article].[ArticleId] FROM [Article] WITH(NOLOCK) WHERE [Article].[ProductIdentifier] = @ProductIdentifier
EXEC CSLA_Article_GetDetailsByArticleId @articleId, @LanguageId";
                        cmd.Parameters.Add("ProductIdentifier", SqlType.UniqueIdentifier).Value = criteria.ProductIdentifier;
                        cmd.Parameters.Add("LanguageId", SqlType.VarChar, 15).Value = Language.DefaultLanguage;
                        using (Csla.Data.SafeDataReader dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                        {
                            // The reading sequence is the same as in the id-based fetch, because
                            // both produce the same result sets.
                            FetchObject(dr);
                            FetchChildren(dr);
                        }
                    }

                    AfterFetch(); ;
                    BusinessRules.CheckRules();

                }
            }
            catch (SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
        }

        private void AfterFetch()
        {
            // A fetched Guid.Empty means no file system is attached, and FileSystem is left
            // unloaded.
            if (fileSystemId != Guid.Empty)
            {
                LoadProperty(FileSystemProperty, ArticleFileSystem.FetchArticleFileSystem(fileSystemId, this));
            }
        }

        /// <summary>
        /// Imports the fetch dates from DataReader
        /// </summary>
        /// <param name="dr">the datareader</param>
        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            // Every ordinal below must match the column order of the details procedure. Inserting
            // a column in the middle shifts all later positions. Property checks are bypassed
            // while the values are loaded.
            using (BypassPropertyChecks)
            {
                //See CSLA_Article_GetDetailsByArticleId.sql
                dr.Read();

                ArticleId = dr.GetInt64(0);
                #region General
                MyArticleNumber = dr.GetString(1);
                IsBetterment = dr.GetBoolean(2); //Is Betterment
                IsProductionArticle = dr.GetBoolean(3); //Is ProductionArticle
                ShowBetterment = dr.GetBoolean(4); //Is Winnable
                IsActive = dr.GetBoolean(5); //Is Active
                // Keeps the EmptyIsMin setting of the current DateInsertInternal value when the
                // date is converted.
                DateInsertInternal = dr.GetSmartDate(6, DateInsertInternal.EmptyIsMin); ; //Dateinsert
                CatalogPage = dr.GetInt32(7); //CatalogPageNumber
                WeightValue = dr.GetDecimal(8); //NetContent
                WeightUnitId = dr.GetInt32(9); //NetContentUnit
                SelfDefined1 = dr.GetString(10);
                SelfDefined2 = dr.GetString(11);
                SelfDefined3 = dr.GetString(12);
                SelfDefined4 = dr.GetString(13);
                SelfDefined5 = dr.GetString(14); // MustSelfDefined
                Notice = dr.GetString(15);
                Warning = dr.GetString(16);
                // Column 17 stores the inverse of IsStockArticle: a stored true gives a non-stock
                // article. For composites the value is overridden further down.
                IsStockArticle = !dr.GetBoolean(17);
                PremiumAllowed = dr.GetBoolean(18);
                DiscountArticle = dr.GetBoolean(19);

                // Unlike the insert date, this uses the reader's default handling of empty dates.
                UpdateTimeInternal = dr.GetSmartDate(20); //LastChange
                IsTemp = dr.GetBoolean(21);

                timestamp = (byte[])dr[22];
                LoadProperty(DutyIdProperty, dr.GetValue(23));
                SaleTaxId = dr.GetInt64(24);
                IsInUse = dr.GetBoolean(25);
                PrintPosition = dr.GetBoolean(26);
                PrintPositionOnlyPrice = dr.GetBoolean(27);
                IsComposite = dr.GetBoolean(28);
                IsExpense = dr.GetBoolean(29);
                UseNoDetailsOnDefault = dr.GetBoolean(30);
                // The import source type (column 31) and the external identifier (column 32) are
                // combined into a single ImportInformation.
                var importDataSource = dr.GetInt32(31);
                var importExternalIdentifier = dr.GetString(32);
                ImportSource = ImportInformation.Fetch(importDataSource, importExternalIdentifier);

                UseMarginCalculation = dr.GetBoolean(33);

                // An empty article number flags the article as needing a save. Because
                // SafeDataReader turns NULL into an empty string, a NULL number is flagged too.
                if (MyArticleNumber == string.Empty)
                {
                    HadToBeSaved = true;
                }

                //koppeln bei Composites an isStockarticle
                if (IsComposite)
                {
                    // Composites are always stock articles, whatever column 17 held.
                    IsStockArticle = true;
                };
                // Stored in a field rather than loaded here; AfterFetch uses it once the reader is
                // closed.
                this.fileSystemId = dr.GetGuid(34);
                #endregion


                #region User Columns
                // Field 30 comes first at ordinal 35, then fields 01 to 29 follow at ordinals 36
                // to 64. For example, field 27 is read from ordinal 62.
                LoadProperty<String>(ArticleUserDefindedField30Property, dr.GetString(35));
                LoadProperty<String>(ArticleUserDefindedField01Property, dr.GetString(36));
                LoadProperty<String>(ArticleUserDefindedField02Property, dr.GetString(37));
                LoadProperty<String>(ArticleUserDefindedField03Property, dr.GetString(38));
                LoadProperty<String>(ArticleUserDefindedField04Property, dr.GetString(39));
                LoadProperty<String>(ArticleUserDefindedField05Property, dr.GetString(40));
                LoadProperty<String>(ArticleUserDefindedField06Property, dr.GetString(41));
                LoadProperty<String>(ArticleUserDefindedField07Property, dr.GetString(42));
                LoadProperty<String>(ArticleUserDefindedField08Property, dr.GetString(43));
                LoadProperty<String>(ArticleUserDefindedField09Property, dr.GetString(44));
                LoadProperty<String>(ArticleUserDefindedField10Property, dr.GetString(45));
                LoadProperty<String>(ArticleUserDefindedField11Property, dr.GetString(46));
                LoadProperty<String>(ArticleUserDefindedField12Property, dr.GetString(47));
                LoadProperty<String>(ArticleUserDefindedField13Property, dr.GetString(48));
                LoadProperty<String>(ArticleUserDefindedField14Property, dr.GetString(49));
                LoadProperty<String>(ArticleUserDefindedField15Property, dr.GetString(50));
                LoadProperty<String>(ArticleUserDefindedField16Property, dr.GetString(51));
                LoadProperty<String>(ArticleUserDefindedField17Property, dr.GetString(52));
                LoadProperty<String>(ArticleUserDefindedField18Property, dr.GetString(53));
                LoadProperty<String>(ArticleUserDefindedField19Property, dr.GetString(54));
                LoadProperty<String>(ArticleUserDefindedField20Property, dr.GetString(55));
                LoadProperty<String>(ArticleUserDefindedField21Property, dr.GetString(56));
                LoadProperty<String>(ArticleUserDefindedField22Property, dr.GetString(57));
                LoadProperty<String>(ArticleUserDefindedField23Property, dr.GetString(58));
                LoadProperty<String>(ArticleUserDefindedField24Property, dr.GetString(59));
                LoadProperty<String>(ArticleUserDefindedField25Property, dr.GetString(60));
                LoadProperty<String>(ArticleUserDefindedField26Property, dr.GetString(61));
                LoadProperty<String>(ArticleUserDefindedField27Property, dr.GetString(62));
                LoadProperty<String>(ArticleUserDefindedField28Property, dr.GetString(63));
                LoadProperty<String>(ArticleUserDefindedField29Property, dr.GetString(64));
                #endregion User Columns
                #region Logistic
                LoadProperty(DeliveryDateCalculationDaysAwayProperty, dr.GetInt32(65));
                LoadProperty(DeliveryDateCalculationDaysOffProperty, dr.GetInt32(66));
                // The reader supplies height, width, depth for the single carton and then for the
                // collecting carton, followed by the two weights at 73 and 74.
                LoadProperty(ArticleSingleCartonHeightProperty, dr.GetInt64(67));
                LoadProperty(ArticleSingleCartonWidthProperty, dr.GetInt64(68));
                LoadProperty(ArticleSingleCartonDepthProperty, dr.GetInt64(69));
                LoadProperty(ArticleCollectingCartonHeightProperty, dr.GetInt64(70));
                LoadProperty(ArticleCollectingCartonWidthProperty, dr.GetInt64(71));
                LoadProperty(ArticleCollectingCartonDepthProperty, dr.GetInt64(72));
                LoadProperty(ArticleSingleCartonWeightProperty, dr.GetInt64(73));
                LoadProperty(ArticleCollectingCartonWeightProperty, dr.GetInt64(74));
                LoadProperty(ArticleSinglePackagingUnitProperty, dr.GetInt64(75));

                // GetValue passes the raw column value through, so a database null reaches the
                // country property as null rather than a typed default.
                LoadProperty(ArticleCountryOfOriginIdProperty, dr.GetValue(76));
                // Each quantity is built from two adjacent ordinals, for example 77 and 78 for the
                // buying price base quantity.
                BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 77, 78);
                PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 79, 80);
                MinimumPurchaseOrderQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 81, 82);
                SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 83, 84);
                // The base unit is looked up in the unit repository by the string at ordinal 85.
                ArticleBaseUnit = PromotionalOffice.Common.UnitRepository.GetUnit(dr.GetString(85));
                PackageExpenseUnit = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 86, 87);
                ArticleCollectingPackagingUnit = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 88, 89);
                // The identifier is read last, at ordinal 90; it is the key that the
                // ProductIdentifier fetch searches on.
                ProductIdentifier = dr.GetGuid(90);
                #endregion Logistic
            }

            // MarkOld runs after the bypass ends and marks the article as existing and not dirty,
            // so a later save updates the row instead of inserting it.
            MarkOld();
        }

        #endregion
        #endregion
    }
}
