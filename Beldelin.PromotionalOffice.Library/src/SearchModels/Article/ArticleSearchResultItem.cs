using System;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Report;
using Beldelin.PromotionalOffice.Library.Import;
using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    // Suppress warnings of unused fields. 
    // These fields are only unused, if the generated MetaData doesn't use the field.
    // So it can neither be used to remove obviously unused fields, as long as the MetaData doesn't reference it,
    // neither to mark the need to generate the field, as this field is already needed by the previous MetaData anyway.
    #pragma warning disable 169

    [Serializable]
    [ReportType(ReportType.ArticleSearchResult)]
    public class ArticleSearchResultItem : DisposableReadOnlyBase<ArticleSearchResultItem>
    {
        #region Metadata

        public static PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);
        public static PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);
        public static PropertyInfo<string> MyArticleNumberProperty = RegisterProperty<string>(p => p.MyArticleNumber);
        public static PropertyInfo<string> SupplierNameProperty = RegisterProperty<string>(p => p.SupplierName);
        public static PropertyInfo<string> ArticleName1Property = RegisterProperty<string>(p => p.ArticleName1);
        public static PropertyInfo<string> ArticleName2Property = RegisterProperty<string>(p => p.ArticleName2);
        public static PropertyInfo<decimal?> PriceProperty = RegisterProperty<decimal?>(p => p.Price);
        public static PropertyInfo<decimal?> BuyingPriceFactorProperty = RegisterProperty<decimal?>(p => p.BuyingPriceFactor);
        /// <summary>
        /// Private because callers use IsImported rather than the raw id.
        /// </summary>
        private static PropertyInfo<int> ImportSourceProperty = RegisterProperty<int>(p => p.ImportSource);
        // The updatedate indicates when the article was first imported, or when the data was last updated by the supllier.
        public static PropertyInfo<SmartDate> UpdateDateProperty = RegisterProperty<SmartDate>(p => p.UpdateDate);
        public static PropertyInfo<SmartDate> InsertDateProperty = RegisterProperty<SmartDate>(p => p.InsertDate);

        public static PropertyInfo<bool> IsInUseProperty = RegisterProperty<bool>(p => p.IsInUse);
        public static PropertyInfo<ArticleOverviewItemSource> ItemSourceProperty = RegisterProperty<ArticleOverviewItemSource>(p => p.ItemSource);

        public static PropertyInfo<string> AdditionalData1Property = RegisterProperty<string>(p => p.AdditionalData1);
        public static PropertyInfo<string> AdditionalData2Property = RegisterProperty<string>(p => p.AdditionalData2);
        public static PropertyInfo<long> SupplierIdProperty = RegisterProperty<long>(p => p.SupplierId);

        public static PropertyInfo<bool> IsStockArticleProperty = RegisterProperty<bool>(p => p.IsStockArticle);
        public static PropertyInfo<bool> IsActiveProperty = RegisterProperty<bool>(p => p.IsActive);

        private static readonly PropertyInfo<decimal?> BuyingPriceSupplierProperty = RegisterProperty<decimal?>(p => p.BuyingPriceSupplier);
        private static readonly PropertyInfo<long?> BuyingCurrencyIdProperty = RegisterProperty<long?>(p => p.BuyingCurrencyId);
        private static readonly PropertyInfo<long?> SellingCurrencyIdProperty = RegisterProperty<long?>(p => p.SellingCurrencyId);
        #endregion

        #region Factory Methods
        /// <summary>
        /// Prevent instantiating!
        /// Use static GetXxx matchingly.
        /// </summary>
        private ArticleSearchResultItem()
        { /* Require use of factory methods */ }
        #endregion

        #region Properties and Methods

        public long PrimaryId
        {
            get { return this.ArticleId; }
        }

        /// <summary>
        /// Maps to db column <c>Number</c>.
        /// </summary>
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            private set { LoadProperty(ArticleIdProperty, value); }
        }

        /// <summary>
        /// Maps to db column <c>NumberS</c>.
        /// </summary>
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            private set { LoadProperty(ArticleNumberProperty, value); }
        }

        /// <summary>
        /// Maps to db column <c>MyNumberS</c>.
        /// </summary>
        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            private set { LoadProperty(MyArticleNumberProperty, value); }
        }

        /// <summary>
        /// Maps to db column <c>BusinessNamePro</c>.
        /// </summary>
        public string SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
            private set { LoadProperty(SupplierNameProperty, value); }
        }

        /// <summary>
        /// Maps to db column <c>Name1</c>.
        /// </summary>
        public string ArticleName1
        {
            get { return GetProperty(ArticleName1Property); }
            private set { LoadProperty(ArticleName1Property, value); }
        }

        /// <summary>
        /// Maps to db column <c>Name2</c>.
        /// </summary>
        public string ArticleName2
        {
            get { return GetProperty(ArticleName2Property); }
            private set { LoadProperty(ArticleName2Property, value); }
        }

        /// <summary>
        /// Maps to db column <c>SellingPrice</c>.
        /// </summary>
        public decimal? Price
        {
            get { return GetProperty(PriceProperty); }
            private set { LoadProperty(PriceProperty, value); }
        }

        /// <summary>
        /// Maps to db column <c>BuyingFactor</c>.
        /// </summary>
        public decimal? BuyingPriceFactor
        {
            get { return GetProperty(BuyingPriceFactorProperty); }
            private set { LoadProperty(BuyingPriceFactorProperty, value); }
        }

        /// <summary>
        /// Maps to db column <c>FC_ImportSourceID</c>.
        /// </summary>
        public int ImportSource
        {
            get { return GetProperty(ImportSourceProperty); }
            private set { LoadProperty(ImportSourceProperty, value); }
        }

        /// <summary>
        /// Maps to db column <c>LastEdit</c>.
        /// </summary>
        public DateTime? UpdateDate
        {
            // SmartDate converts to DateTime?; an empty SmartDate is expected to come out as null
            // rather than as a minimum date.
            get { return (DateTime?)GetProperty(UpdateDateProperty); }
            private set { LoadProperty(UpdateDateProperty, (SmartDate)value); }
        }

        public String UpdateDateString
        {
            // Formatting follows SmartDate's string conversion, so an empty date yields an empty
            // string.
            get { return GetPropertyConvert<SmartDate, String>(UpdateDateProperty); }
        }

        /// <summary>
        /// Maps to db column <c>ArticleInsertDate</c>.
        /// </summary>
        public DateTime? InsertDate
        {
            get { return (DateTime?)GetProperty(InsertDateProperty); }
            private set { LoadProperty(InsertDateProperty, (SmartDate)value); }
        }

        public String InsertDateString
        {
            get { return GetPropertyConvert<SmartDate, String>(InsertDateProperty); }
        }

        /// <summary>
        /// Maps to db column <c>IsUsing</c>.
        /// </summary>
        public bool IsInUse
        {
            get { return GetProperty(IsInUseProperty); }
            private set { LoadProperty(IsInUseProperty, value); }
        }

        /// <summary>
        /// The source for the item
        /// </summary>
        public ArticleOverviewItemSource ItemSource
        {
            get { return GetProperty(ItemSourceProperty); }
            private set { LoadProperty(ItemSourceProperty, value); }
        }

        /// <summary>
        /// Maps to db column <c>Extra2</c>.
        /// </summary>
        public string AdditionalData1
        {
            get { return GetProperty(AdditionalData1Property); }
            private set { LoadProperty(AdditionalData1Property, value); }
        }

        /// <summary>
        /// Maps to db column <c>Extra3</c>.
        /// </summary>
        public string AdditionalData2
        {
            get { return GetProperty(AdditionalData2Property); }
            private set { LoadProperty(AdditionalData2Property, value); }
        }


        /// <summary>
        /// Maps to db column <c>BusinessProID</c>.
        /// </summary>
        public long SupplierId
        {
            get { return GetProperty(SupplierIdProperty); }
            private set { LoadProperty(SupplierIdProperty, value); }
        }

        /// <summary>
        /// Maps to db column <c>No_Stock</c>.
        /// </summary>
        public bool IsStockArticle
        {
            get { return GetProperty(IsStockArticleProperty); }
            private set { LoadProperty(IsStockArticleProperty, value); }
        }

        /// <summary>
        /// Maps to db column <c>Activ</c>.
        /// </summary>
        public bool IsActive
        {
            get { return GetProperty(IsActiveProperty); }
            private set { LoadProperty(IsActiveProperty, value); }
        }

        /// <summary>
        /// Only use this property when loading values calculated on the DB.
        /// </summary>
        public decimal? BuyingPriceSupplier
        {
            // The setter is public unlike the others, so it can be assigned from outside after
            // loading; BuyingPrice and the margins change with it.
            get { return GetProperty(BuyingPriceSupplierProperty); }
            set { LoadProperty(BuyingPriceSupplierProperty, value); }
        }

        /// <summary>
        /// The checks run in a fixed priority: a row flagged as more than one kind is reported by
        /// the first matching flag, and a row with no flag set counts as a plain article.
        /// Imported entries never set these flags, so they always report Article.
        /// </summary>
        public PrimaryReferenceType ArticleType {
            get
            {
                if (this.isBetterment) return PrimaryReferenceType.Betterment;
                if (this.isComposite) return PrimaryReferenceType.ComposedArticle;
                if (this.isExpense) return PrimaryReferenceType.Expense;
                if (this.isProductionArticle) return PrimaryReferenceType.ProductionArticle;
                return PrimaryReferenceType.Article;
            }
        }

        public decimal Margin
        {
            // Falls back to 0 when price or buying price is missing, so a 0 here does not
            // distinguish "no data" from a real zero margin.
            get { return (Price.HasValue && BuyingPrice.HasValue) ? Calculation.GetMargin(Price.Value, BuyingPrice.Value) : 0; }
        }

        public decimal? BuyingPrice
        {
            // Effective buying price is the supplier price times the factor, for example 4.00 *
            // 1.25 = 5.00. It stays null if either part is missing; imported entries never set
            // either, so their buying price is always null.
            get { return (BuyingPriceSupplier.HasValue && BuyingPriceFactor.HasValue) ? BuyingPriceSupplier * BuyingPriceFactor : (decimal?)null; }
        }

        public decimal MarginPercent
        {
            // Same fallback to 0 as Margin when either price is missing.
            get { return (Price.HasValue && BuyingPrice.HasValue) ? Calculation.GetMarginPercent(Price.Value, BuyingPrice.Value) : 0; }
        }

        public decimal MarginEuro
        {
            // Plain difference of selling and buying price, for example 8.00 - 5.00 = 3.00, with
            // no currency conversion; it is only meaningful when both currency ids agree.
            get { return (Price.HasValue && BuyingPrice.HasValue) ? Price.Value - BuyingPrice.Value : 0; }
        }

        private Quantity quantityPriceValue;
        public Quantity QuantityPriceValue
        {
            // Filled only from the data reader; imported entries leave it null.
            get { return quantityPriceValue; }
        }

        public bool IsImported
        {
            get
            {
                // Database rows carry the import source id from column 10; imported catalogue
                // entries always get the id of the "PromotionalContent" source, so this depends on
                // that id being positive.
                return this.ImportSource > 0;
            }
        }

        public long? BuyingCurrencyId {
            get { return GetProperty(BuyingCurrencyIdProperty); }
            private set { LoadProperty(BuyingCurrencyIdProperty, value); }
        }

        public long? SellingCurrencyId {
            get { return GetProperty(SellingCurrencyIdProperty); }
            private set { LoadProperty(SellingCurrencyIdProperty, value); }
        }

        public Guid ProductIdentifier {
            get;
            set;
        }

        #endregion

        #region Factory Methods

        private void FetchObject(SafeDataReader dr)
        {
            ItemSource = ArticleOverviewItemSource.PromotionalOffice;

            ArticleId = dr.GetInt64(0);
            ArticleNumber = dr.GetString(1);
            MyArticleNumber = dr.GetString(2);
            SupplierName = dr.GetString(3);
            SupplierId = dr.GetInt64(4);
            // Column 5 is never read; the ordinals below must match the search query's column
            // order exactly, so reordering the SELECT silently shifts every field.
            this.isBetterment = dr.GetBoolean(6);
            LoadProperty(InsertDateProperty, dr.GetSmartDate(7));
            this.isComposite = dr.GetBoolean(8);
            IsInUse = dr.GetBoolean(9);
            ImportSource = dr.GetInt32(10);
            this.isExpense = dr.GetBoolean(11);
            IsActive = dr.GetBoolean(12);
            // "Stockless" ist die negative Form von "Stocked", wobei "Stocked" die vom Client genutzte Form ist.
            // ALso invertieren wir die Aussage des Felds aus dem Resultset: IsStockArticle := !Stockless.
            IsStockArticle = !dr.GetBoolean(13);
            this.isProductionArticle = dr.GetBoolean(14);
            LoadProperty(UpdateDateProperty, dr.GetSmartDate(15));

            #region Additional light weight fields (not all of Article table)
            ArticleName1 = dr.GetString(16);
            ArticleName2 = dr.GetString(17);
            // These casts require columns 18 to 20 to come back as decimal or DBNull; a different
            // numeric SQL type (for example float) makes the unboxing cast throw at runtime.
            Price = (decimal?)dr.GetValue(18);
            BuyingPriceSupplier = (decimal?)dr.GetValue(19);
            BuyingPriceFactor = (decimal?)dr.GetValue(20);

            // Columns 21 and 22 together make up the quantity; they are read as a pair by the
            // converter, so both must stay adjacent in the result set.
            quantityPriceValue = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 21, 22);
            // As with the prices, the currency columns must be bigint or null, otherwise the
            // unboxing cast to long? throws.
            SellingCurrencyId = (long?)dr.GetValue(23);
            BuyingCurrencyId = (long?)dr.GetValue(24);
            #endregion
            ProductIdentifier = dr.GetGuid(25);
        }

        private void FetchObject(ImportArticleInfoItem importArticle)
        {
            this.ItemSource = ArticleOverviewItemSource.PromotionalContent;
            // Imported catalogue entries have no database key, so each gets a distinct negative id
            // (-1, -2, -3, ...) that cannot collide with positive database ids. The counter is
            // static and shared across all instances, and the post-decrement is not atomic, so
            // concurrent loads could hand out the same id.
            this.ArticleId = autogeneratedIdForPCArticles--;
            this.ArticleNumber = importArticle.ArticleNumber;
            // Imported entries have no separate own number, so the supplier number fills both
            // fields.
            this.MyArticleNumber = importArticle.ArticleNumber;
            this.SupplierName = importArticle.CompanyName;
            // A new provider is created and the source is looked up by name for every imported
            // entry; if no source with that name exists, the lookup result decides whether this
            // throws.
            this.ImportSource = new ImportSourceProvider().GetImportSource("PromotionalContent").Id;
            this.ArticleName1 = importArticle.ArticleName;
            this.ArticleName2 = importArticle.ArticleDescription;
            this.AdditionalData1 = importArticle.ArticleId.ToString();
            this.AdditionalData2 = string.Empty;
            this.Price = importArticle.Price;
            // Guid.Empty here lets callers tell imported entries apart from database rows, which
            // always carry the guid from column 25.
            this.ProductIdentifier = Guid.Empty;
        }

        /// <summary>
        /// Factory Method
        /// </summary>
        internal static ArticleSearchResultItem GetObject(SafeDataReader rd)
        {
            var obj = new ArticleSearchResultItem();
            obj.FetchObject(rd);
            return obj;
        }

        /// <summary>
        /// Factory Method
        /// </summary>
        internal static ArticleSearchResultItem GetObject(Beldelin.PromotionalOffice.Common.ModuleContracts.Import.ImportArticleInfoItem importArticle)
        {
            var obj = new ArticleSearchResultItem();
            obj.FetchObject(importArticle);
            return obj;
        }

        /// <summary>
        /// Factory Method
        /// </summary>
        internal static ArticleSearchResultItem CreateFromPromotionalContent(ArticleOverviewItemSource articleSource, Beldelin.PromotionalOffice.Common.ModuleContracts.Import.ImportArticleInfoItem importArticle)
        {
            var obj = new ArticleSearchResultItem();
            // FetchObject sets ItemSource to PromotionalContent first; the assignment below must
            // come after it so the caller's source wins.
            obj.FetchObject(importArticle);
            //We should not set this in the obj.FetchObject(...) method, because it is visible in the generated Excel, so the other column would be wrong.
            obj.ItemSource = articleSource;
            return obj;
        }
        #endregion

        #region Partial Methods

        public byte[] GetImage()
        {
            // Always asks for the image as a plain article, whatever ArticleType reports, and
            // uses ArticleId; for imported entries that id is a negative placeholder with no
            // stored article behind it.
            return Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Article.GetImage(PrimaryReferenceType.Article, this.ArticleId, null, null);
        }

        private bool isBetterment;
        private bool isComposite;
        private bool isExpense;
        private bool isProductionArticle;        
        
        /// <summary>
        /// Auto-decrement this value.
        /// </summary>
        private static long autogeneratedIdForPCArticles = -1;
        #endregion
    }

}
