/*
 * Builds one flat record per requested article, each record holding text, price-break and lookup
 * values, ready for a CSV export. Execute removes duplicate ids and runs DataPortal_Execute,
 * either through the CSLA data portal or in-process. DataPortal_Execute loads lookup lists, then
 * runs one batched SQL text with four result sets. The first three result sets fill per-article
 * dictionaries for group, idea, buying breaks and selling breaks, which CreateItem reads while it
 * turns each row of the fourth set into a record. Execute then replaces every semicolon in the
 * records' string properties with a comma.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using Csla;
    using Csla.Data;
    using Devart.Data.SqlServer;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Models.Lists;
    using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

    /// <summary>
    /// Serializable so the command and its fields can be carried through the CSLA data portal and
    /// back to the caller.
    /// </summary>
    [Serializable]
    public class ArticleExportToCsvCommand : CommandBase<ArticleExportCommand>
    {
        /// <summary>
        /// Distinct article ids; they are joined into the SQL text, so only numbers ever reach the
        /// query.
        /// </summary>
        private List<long> _articleIdList;
        /// <summary>
        /// Filled by DataPortal_Execute and handed back by Execute; one entry per row of the fourth
        /// result set.
        /// </summary>
        private List<ArticleExportToCsvCommandResultItem> _result;
        /// <summary>
        /// The lookup lists below are loaded once per run, so CreateItem can resolve ids from each
        /// row without another query.
        /// </summary>
        private SalesTaxList _saleTaxList;
        private ArticleGroupList _articleGroupList;
        private DutyList _dutyList;
        private Currency _currency;
        private CountryCodeList _countryCodeList;
        /// <summary>
        /// Article id to the product group id of its last Article_ProductGroup row; used to fill
        /// ArticleGroup.
        /// </summary>
        private Dictionary<long, long> _productGroupMapping;
        /// <summary>
        /// Article id to the idea id of its last matching LinkIdea row; used to fill Idea.
        /// </summary>
        private Dictionary<long, long> _ideaMapping;
        private IdeaList _ideaList;
        /// <summary>
        /// Article id to an inner map of relay quantity to price, for rows where IsSellingRelay is
        /// false.
        /// </summary>
        private Dictionary<long, Dictionary<long, decimal>> _buyingPriceMapping;
        /// <summary>
        /// Same shape as the buying map, holding the rows where IsSellingRelay is true.
        /// </summary>
        private Dictionary<long, Dictionary<long, decimal>> _sellingPriceMapping;

        /// <summary>
        /// Private, so a command is only built by Execute, which has already deduplicated the ids.
        /// </summary>
        private ArticleExportToCsvCommand(List<long> articleIdList)
        {
            this._articleIdList = articleIdList;
        }

        /// <summary>
        /// Returns one record per article id found in the database; ids with no Article row produce
        /// no record.
        /// </summary>
        public static List<ArticleExportToCsvCommandResultItem> Execute(IEnumerable<long> articleIdList)
        {
            // Distinct prevents the same id from appearing twice in the IN list, e.g. [5, 5, 9]
            // becomes "5,9".
            ArticleExportToCsvCommand command = new ArticleExportToCsvCommand(articleIdList.Distinct().ToList());

            // On the client the data portal may run the command elsewhere; on the server side the
            // method runs directly to avoid a second portal round trip.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The portal returns the command that holds _result, which may be a different
                    // instance, so the reference must be replaced before _result is read.
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException dex)
                {
                    // Unwraps the portal's wrapper, so callers see the exception raised inside
                    // DataPortal_Execute.
                    throw dex.BusinessException;
                }
            }
            else
            {
                // Already on the logical server, so the same instance is filled in place.
                command.DataPortal_Execute();
            }

            // Reflection walks every public property of each record, so new string properties are
            // covered without changing this loop.
            foreach (var item in command._result)
            {
                foreach (var propertyInfo in item.GetType().GetProperties())
                {
                    var value = propertyInfo.GetValue(item);
                    // Null values fail the is check and stay null; only non-null strings are
                    // rewritten.
                    if (value is string)
                    {
                        var stringValue = value as string;
                        // E.g. "red; blue" becomes "red, blue", so no exported string contains a
                        // semicolon.
                        var replacedStringValue = stringValue.Replace(';', ',');
                        propertyInfo.SetValue(item, replacedStringValue);
                    }
                }
            }

            // Only _result is left set; DataPortal_Execute cleared the other fields.
            return command._result;
        }

        /// <summary>
        /// Runs on the logical server; it fills _result and clears every other field before
        /// returning.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            // Fresh collections on each run, so the ContainsKey checks below start from empty
            // maps.
            _result = new List<ArticleExportToCsvCommandResultItem>();

            _productGroupMapping = new Dictionary<long, long>();
            _ideaMapping = new Dictionary<long, long>();
            _buyingPriceMapping = new Dictionary<long, Dictionary<long, decimal>>();
            _sellingPriceMapping = new Dictionary<long, Dictionary<long, decimal>>();

            using (var connectionManager = Database.GetConnectionManager())
            {
                // Loaded before the reader is opened, because CreateItem reads these lists while
                // the fourth result set is being read.
                this._saleTaxList = SalesTaxList.GetList();
                this._articleGroupList = ArticleGroupList.GetList();
                this._dutyList = DutyList.GetList();
                // CreateItem copies this currency's Name into SellingCurrency on every record.
                this._currency = Currency.GetById(1);
                // CreateItem indexes this list with each row's ArticleCountryOfOriginId.
                this._countryCodeList = CountryCodeList.GetList(CountryCodeList.CountryCodeListTypeEnum.IsoCode31662);
                this._ideaList = IdeaList.GetList();

                // One command returns four result sets; the reads below must handle them in the
                // same order as the SELECT statements.
                using (SqlCommand cmd = connectionManager.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // @IdList is replaced in the text, not bound as a parameter, so all four
                    // statements get the same comma-joined ids; e.g. ids 5 and 9 give "IN (5,9)".
                    cmd.CommandText = @"
SELECT 
	[Article_ProductGroup].[ArticleId], 
	[Article_ProductGroup].[ProductGroupId] 
FROM [Article_ProductGroup] WITH (NOLOCK)
WHERE [Article_ProductGroup].[ArticleId] IN (@IdList)

SELECT
	[LinkIdea].[TargetId],
	[LinkIdea].[SourceId]        
FROM [LinkIdea] (NOLOCK)	
WHERE 
	[LinkIdea].[TargetId] IN (@IdList) AND
	[LinkIdea].[PrimaryReferenceTypeId] = 8

SELECT
	[LinkArticleColorSize].[ArticleId],
	[Relay].[IsSellingRelay],
	[Relay].[Quantity],
	[Relay].[Price]
FROM 
	[Relay] WITH (NOLOCK)	
	INNER JOIN [LinkArticleColorSize] WITH (NOLOCK)
		ON 
			[Relay].[TargetId] = [LinkArticleColorSize].[LinkArticleColorSizeId] AND
			[Relay].[PrimaryReferenceTypeId] = 14 AND
			[LinkArticleColorSize].[ColorId] = 1 AND
			[LinkArticleColorSize].[SizeId] = 1 AND
			[LinkArticleColorSize].[HandleLacs] = 0
WHERE [LinkArticleColorSize].[ArticleId] IN (@IdList)

SELECT 
    [Article].[MyArticleNumber] ,
    [Article].[ArticleNumber] ,
    [Article].[CatalogPage] ,
    [Article].[Notice] ,
    [Article].[Warning] ,
	
    [Article].[PurchaseOrderBaseQuantityAmount] ,
    [Article].[PurchaseOrderBaseQuantityUnit] ,
    [Article].[BuyingPriceBaseQuantityAmount] ,
    [Article].[BuyingPriceBaseQuantityUnit] ,
    [Article].[SellingPriceBaseQuantityAmount] ,
    [Article].[SellingPriceBaseQuantityUnit] ,
    [Article].[MinimumPurchaseOrderQuantityAmount] ,
    [Article].[MinimumPurchaseOrderQuantityUnit] ,
    [Article].[ArticleCollectingPackagingUnitAmount] ,
    [Article].[ArticleCollectingPackagingUnitUnit] ,
    
    [Article].[SelfDefined1] ,
    [Article].[SelfDefined2] ,
    [Article].[SelfDefined3] ,
    [Article].[SelfDefined4] ,
    [Article].[SelfDefined5] ,
    
    [Article].[UseMarginCalculation] ,
    [Article].[IsActive] ,
    [Article].[StockType] ,
    [Article].[DiscountArticle] ,
	
    [Article].[ArticleCollectingCartonDepth] ,
    [Article].[ArticleCollectingCartonHeight] ,
    [Article].[ArticleCollectingCartonWeight] ,
    [Article].[ArticleCollectingCartonWidth] ,
    [Article].[ArticleSingleCartonDepth] ,
    [Article].[ArticleSingleCartonHeight] ,
    [Article].[ArticleSingleCartonWeight] ,
    [Article].[ArticleSingleCartonWidth] ,
    [Article].[ArticleSinglePackagingUnit] ,
    
    [Article].[ArticleUserDefindedField01] ,
    [Article].[ArticleUserDefindedField02] ,
    [Article].[ArticleUserDefindedField03] ,
    [Article].[ArticleUserDefindedField04] ,
    [Article].[ArticleUserDefindedField05] ,
    [Article].[ArticleUserDefindedField06] ,
    [Article].[ArticleUserDefindedField07] ,
    [Article].[ArticleUserDefindedField08] ,
    [Article].[ArticleUserDefindedField09] ,
    [Article].[ArticleUserDefindedField10] ,
    [Article].[ArticleUserDefindedField11] ,
    [Article].[ArticleUserDefindedField12] ,
    [Article].[ArticleUserDefindedField13] ,
    [Article].[ArticleUserDefindedField14] ,
    [Article].[ArticleUserDefindedField15] ,
    [Article].[ArticleUserDefindedField16] ,
    [Article].[ArticleUserDefindedField17] ,
    [Article].[ArticleUserDefindedField18] ,
    [Article].[ArticleUserDefindedField19] ,
    [Article].[ArticleUserDefindedField20] ,
    [Article].[ArticleUserDefindedField21] ,
    [Article].[ArticleUserDefindedField22] ,
    [Article].[ArticleUserDefindedField23] ,
    [Article].[ArticleUserDefindedField24] ,
    [Article].[ArticleUserDefindedField25] ,
    [Article].[ArticleUserDefindedField26] ,
    [Article].[ArticleUserDefindedField27] ,
    [Article].[ArticleUserDefindedField28] ,
    [Article].[ArticleUserDefindedField29] ,
    [Article].[ArticleUserDefindedField30] ,
    
    [Article].[IsBetterment] ,
    [Article].[IsExpense],
    
    [Text1DE].[Value],
    [Text2DE].[Value],
    [Text8DE].[Value],
    [Text1EN].[Value],
    [Text2EN].[Value],
    [Text8EN].[Value],
    [Text1NL].[Value],
    [Text2NL].[Value],
    [Text8NL].[Value],
    [Text1ES].[Value],
    [Text2ES].[Value],
    [Text8ES].[Value],
    [Text1FR].[Value],
    [Text2FR].[Value],
    [Text8FR].[Value],
    
    [Supplier].[Name],
    [Currency].[Name],
    [LinkArticleColorSize].[EanCode],
    [LinkSaleTax].[SourceId],
    [Article].[ArticleCountryOfOriginId],
    [LinkDuty].[SourceId],
    [Article].[ArticleId]
FROM 
	[Article] WITH (NOLOCK)	
	LEFT OUTER JOIN [ArticleLanguage] AS Text1DE WITH (NOLOCK) ON [Article].[ArticleId] = [Text1DE].[ArticleId] AND [Text1DE].[Language] = 'de' AND [Text1DE].[ArticleLanguageTypeId] = 1
	LEFT OUTER JOIN [ArticleLanguage] AS Text2DE WITH (NOLOCK) ON [Article].[ArticleId] = [Text2DE].[ArticleId] AND [Text2DE].[Language] = 'de' AND [Text2DE].[ArticleLanguageTypeId] = 2
	LEFT OUTER JOIN [ArticleLanguage] AS Text8DE WITH (NOLOCK) ON [Article].[ArticleId] = [Text8DE].[ArticleId] AND [Text8DE].[Language] = 'de' AND [Text8DE].[ArticleLanguageTypeId] = 8
	LEFT OUTER JOIN [ArticleLanguage] AS Text1EN WITH (NOLOCK) ON [Article].[ArticleId] = [Text1EN].[ArticleId] AND [Text1EN].[Language] = 'en' AND [Text1EN].[ArticleLanguageTypeId] = 1
	LEFT OUTER JOIN [ArticleLanguage] AS Text2EN WITH (NOLOCK) ON [Article].[ArticleId] = [Text2EN].[ArticleId] AND [Text2EN].[Language] = 'en' AND [Text2EN].[ArticleLanguageTypeId] = 2
	LEFT OUTER JOIN [ArticleLanguage] AS Text8EN WITH (NOLOCK) ON [Article].[ArticleId] = [Text8EN].[ArticleId] AND [Text8EN].[Language] = 'en' AND [Text8EN].[ArticleLanguageTypeId] = 8
	LEFT OUTER JOIN [ArticleLanguage] AS Text1NL WITH (NOLOCK) ON [Article].[ArticleId] = [Text1NL].[ArticleId] AND [Text1NL].[Language] = 'nl' AND [Text1NL].[ArticleLanguageTypeId] = 1
	LEFT OUTER JOIN [ArticleLanguage] AS Text2NL WITH (NOLOCK) ON [Article].[ArticleId] = [Text2NL].[ArticleId] AND [Text2NL].[Language] = 'nl' AND [Text2NL].[ArticleLanguageTypeId] = 2
	LEFT OUTER JOIN [ArticleLanguage] AS Text8NL WITH (NOLOCK) ON [Article].[ArticleId] = [Text8NL].[ArticleId] AND [Text8NL].[Language] = 'nl' AND [Text8NL].[ArticleLanguageTypeId] = 8
	LEFT OUTER JOIN [ArticleLanguage] AS Text1ES WITH (NOLOCK) ON [Article].[ArticleId] = [Text1ES].[ArticleId] AND [Text1ES].[Language] = 'es' AND [Text1ES].[ArticleLanguageTypeId] = 1
	LEFT OUTER JOIN [ArticleLanguage] AS Text2ES WITH (NOLOCK) ON [Article].[ArticleId] = [Text2ES].[ArticleId] AND [Text2ES].[Language] = 'es' AND [Text2ES].[ArticleLanguageTypeId] = 2
	LEFT OUTER JOIN [ArticleLanguage] AS Text8ES WITH (NOLOCK) ON [Article].[ArticleId] = [Text8ES].[ArticleId] AND [Text8ES].[Language] = 'es' AND [Text8ES].[ArticleLanguageTypeId] = 8
	LEFT OUTER JOIN [ArticleLanguage] AS Text1FR WITH (NOLOCK) ON [Article].[ArticleId] = [Text1FR].[ArticleId] AND [Text1FR].[Language] = 'fr' AND [Text1FR].[ArticleLanguageTypeId] = 1
	LEFT OUTER JOIN [ArticleLanguage] AS Text2FR WITH (NOLOCK) ON [Article].[ArticleId] = [Text2FR].[ArticleId] AND [Text2FR].[Language] = 'fr' AND [Text2FR].[ArticleLanguageTypeId] = 2
	LEFT OUTER JOIN [ArticleLanguage] AS Text8FR WITH (NOLOCK) ON [Article].[ArticleId] = [Text8FR].[ArticleId] AND [Text8FR].[Language] = 'fr' AND [Text8FR].[ArticleLanguageTypeId] = 8
	LEFT OUTER JOIN [LinkSupplier] WITH (NOLOCK) CROSS JOIN [Supplier] WITH (NOLOCK) CROSS JOIN [Currency] WITH (NOLOCK)
		ON
			[Article].[ArticleId] = [LinkSupplier].[TargetId] AND 
			[LinkSupplier].[PrimaryReferenceTypeId] = 8 AND
			[LinkSupplier].[IsMain] = 1 AND
			[Supplier].[SupplierId] = [LinkSupplier].[SourceId] AND
			[Currency].[CurrencyId] = [Supplier].[CurrencyId] 
	LEFT OUTER JOIN [LinkArticleColorSize] WITH (NOLOCK)
		ON 
			[Article].[ArticleId] = [LinkArticleColorSize].[ArticleId] AND
			[LinkArticleColorSize].[ColorId] = 1 AND
			[LinkArticleColorSize].[SizeId] = 1 AND
			[LinkArticleColorSize].[HandleLacs] = 0
	LEFT OUTER JOIN [LinkSaleTax] WITH (NOLOCK) ON [Article].[ArticleId] = [LinkSaleTax].[TargetId] AND [LinkSaleTax].[PrimaryReferenceTypeId] = 8
	LEFT OUTER JOIN [LinkDuty] WITH (NOLOCK) ON [Article].[ArticleId] = [LinkDuty].[TargetId] AND [LinkDuty].[PrimaryReferenceTypeId] = 8
WHERE [Article].[ArticleId] IN (@IdList)".Replace("@IdList", String.Join(",", this._articleIdList));

                    // The reader is used through its SafeDataReader type, whose GetString,
                    // GetInt64 and similar calls are used for every column below.
                    using (SafeDataReader reader = cmd.ExecuteSafeReader())
                    {
                        while (reader.Read())
                        {
                            // Column 0 is Article_ProductGroup.ArticleId and column 1 is
                            // ProductGroupId, so the key is the article and the value is its
                            // group.
                            var productId = reader.GetInt64(0);
                            var articleId = reader.GetInt64(1);

                            // An article with several groups keeps only the one read last, e.g.
                            // rows (7,3) then (7,4) leave 7 mapped to 4.
                            if (_productGroupMapping.ContainsKey(productId))
                            {
                                _productGroupMapping[productId] = articleId;
                            }
                            else
                            {
                                _productGroupMapping.Add(productId, articleId);
                            }
                        }

                        // Moves to the LinkIdea result set; TargetId is the article id and
                        // SourceId the idea id.
                        reader.NextResult();
                        while (reader.Read())
                        {
                            var targetId = reader.GetInt64(0);
                            var sourceId = reader.GetInt64(1);

                            // As with groups, a later row for the same article overwrites the
                            // earlier idea.
                            if (_ideaMapping.ContainsKey(targetId))
                            {
                                _ideaMapping[targetId] = sourceId;
                            }
                            else
                            {
                                _ideaMapping.Add(targetId, sourceId);
                            }
                        }

                        // Third set: relay rows for each article's LinkArticleColorSize entry with
                        // ColorId 1, SizeId 1 and HandleLacs 0.
                        reader.NextResult();
                        while (reader.Read())
                        {
                            // Despite its name, this holds column 0,
                            // LinkArticleColorSize.ArticleId, which is the key CreateItem looks up
                            // by article id.
                            var linkArticleColorSizeId = reader.GetInt64(0);
                            var isSellingRelay = reader.GetBoolean(1);
                            // The relay Quantity becomes the inner key, so each quantity can
                            // appear only once per article and kind.
                            var releyValue = reader.GetInt64(2);
                            var releyPrice = reader.GetDecimal(3);

                            // Splits rows by kind, so buying and selling breaks for the same
                            // article go into separate maps.
                            if (isSellingRelay)
                            {
                                Dictionary<long, decimal> priceDictionary;
                                if (!_sellingPriceMapping.ContainsKey(linkArticleColorSizeId))
                                {
                                    priceDictionary = new Dictionary<long, decimal>();
                                    _sellingPriceMapping.Add(linkArticleColorSizeId, priceDictionary);
                                }
                                else
                                {
                                    priceDictionary = _sellingPriceMapping[linkArticleColorSizeId];
                                }

                                // Dictionary.Add throws if the same article already has a selling
                                // relay with this quantity, which would end the whole run.
                                priceDictionary.Add(releyValue, releyPrice);
                            }
                            else
                            {
                                Dictionary<long, decimal> priceDictionary;
                                if (!_buyingPriceMapping.ContainsKey(linkArticleColorSizeId))
                                {
                                    priceDictionary = new Dictionary<long, decimal>();
                                    _buyingPriceMapping.Add(linkArticleColorSizeId, priceDictionary);
                                }
                                else
                                {
                                    priceDictionary = _buyingPriceMapping[linkArticleColorSizeId];
                                }

                                // Dictionary.Add throws on a repeated quantity, as in the selling
                                // branch.
                                priceDictionary.Add(releyValue, releyPrice);
                            }
                        }

                        // Fourth set: one row per article; the three maps above are already
                        // complete, which CreateItem needs.
                        reader.NextResult();
                        while (reader.Read())
                        {
                            this._result.Add(this.CreateItem(reader));
                        }
                    }
                }
            }

            // Clearing the working data leaves only _result to be carried back when the command
            // returns through the data portal.
            _articleIdList = null;
            _saleTaxList = null;
            _articleGroupList = null;
            _dutyList = null;
            _currency = null;
            _countryCodeList = null;
            _productGroupMapping = null;
            _ideaMapping = null;
            _ideaList = null;
            _buyingPriceMapping = null;
            _sellingPriceMapping = null;
        }

        /// <summary>
        /// Reads the current row of the fourth result set by column position, so the ordinals must
        /// follow the SELECT list exactly; it also reads the lookup lists and maps filled earlier.
        /// </summary>
        private ArticleExportToCsvCommandResultItem CreateItem(SafeDataReader safeDataReader)
        {
            var result = new ArticleExportToCsvCommandResultItem();
            // Column 0 is MyArticleNumber and column 1 is ArticleNumber, which goes into
            // OrderingNumber.
            result.ArticleNumber = safeDataReader.GetString(0);
            result.OrderingNumber = safeDataReader.GetString(1);
            result.CatalogPage = safeDataReader.GetInt32(2);
            // Warning is column 4 and Notice column 3, matching the SELECT order.
            result.Warning = safeDataReader.GetString(4);
            result.Notice = safeDataReader.GetString(3);
            // Each quantity is built from an amount column and a unit column; when the converter
            // returns null the property keeps its default. PackingUnit comes from the
            // PurchaseOrderBaseQuantity pair.
            var packingUnit = QuantitySqlConverter.CreateQuantityFromDataReader(safeDataReader, 5, 6);
            if (packingUnit != null)
            {
                result.PackingUnit = packingUnit.ToString();
            }

            var purchasePrice = QuantitySqlConverter.CreateQuantityFromDataReader(safeDataReader, 7, 8);
            if (purchasePrice != null)
            {
                result.BuyingPriceUnit = purchasePrice.ToString();
            }

            var sellingPrice = QuantitySqlConverter.CreateQuantityFromDataReader(safeDataReader, 9, 10);
            if (sellingPrice != null)
            {
                result.SellingPriceUnit = sellingPrice.ToString();
            }

            var moq = QuantitySqlConverter.CreateQuantityFromDataReader(safeDataReader, 11, 12);
            if (moq != null)
            {
                result.MinimumPurchaseOrderQuantity = moq.ToString();
            }

            var collectingUnit = QuantitySqlConverter.CreateQuantityFromDataReader(safeDataReader, 13, 14);
            if (collectingUnit != null)
            {
                result.ArticleCollectingPackagingUnit = collectingUnit.ToString();
            }

            // A collecting unit that prints as "0" is exported as an empty string.
            if (result.ArticleCollectingPackagingUnit == "0")
            {
                result.ArticleCollectingPackagingUnit = string.Empty;
            }

            result.Selfdefined1 = safeDataReader.GetString(15);
            result.Selfdefined2 = safeDataReader.GetString(16);
            result.Selfdefined3 = safeDataReader.GetString(17);
            result.Selfdefined4 = safeDataReader.GetString(18);
            result.Selfdefined5 = safeDataReader.GetString(19);
            result.UseMargincalculation = safeDataReader.GetBoolean(20);
            result.IsActive = safeDataReader.GetBoolean(21);
            // StockArticle is the inverse of the StockType bit: 0 gives true, 1 gives false.
            result.StockArticle = !safeDataReader.GetBoolean(22);
            result.CanHaveDiscount = safeDataReader.GetBoolean(23);

            // Collecting carton depth, height and width are divided by 10, e.g. 125 gives 12.5;
            // the cast to decimal keeps the fraction that integer division would drop.
            result.ArticleCollectingCartonDepth = (decimal)safeDataReader.GetInt64(24) / 10;
            result.ArticleCollectingCartonHeight = (decimal)safeDataReader.GetInt64(25) / 10;
            // Weight is divided by 1000 instead, e.g. 2500 gives 2.5.
            result.ArticleCollectingCartonWeight = (decimal)safeDataReader.GetInt64(26) / 1000;
            result.ArticleCollectingCartonWidth = (decimal)safeDataReader.GetInt64(27) / 10;

            // Single carton values are copied as stored, without the scaling applied to the
            // collecting carton.
            result.ArticleSingleCartonDepth = safeDataReader.GetInt64(28);
            result.ArticleSingleCartonHeight = safeDataReader.GetInt64(29);
            result.ArticleSingleCartonWeight = safeDataReader.GetInt64(30);
            result.ArticleSingleCartonWidth = safeDataReader.GetInt64(31);
            result.ArticleSinglePackagingUnit = safeDataReader.GetInt64(32);

            result.ArticleUserDefindedField01 = safeDataReader.GetString(33);
            result.ArticleUserDefindedField02 = safeDataReader.GetString(34);
            result.ArticleUserDefindedField03 = safeDataReader.GetString(35);
            result.ArticleUserDefindedField04 = safeDataReader.GetString(36);
            result.ArticleUserDefindedField05 = safeDataReader.GetString(37);
            result.ArticleUserDefindedField06 = safeDataReader.GetString(38);
            result.ArticleUserDefindedField07 = safeDataReader.GetString(39);
            result.ArticleUserDefindedField08 = safeDataReader.GetString(40);
            result.ArticleUserDefindedField09 = safeDataReader.GetString(41);
            result.ArticleUserDefindedField10 = safeDataReader.GetString(42);
            result.ArticleUserDefindedField11 = safeDataReader.GetString(43);
            result.ArticleUserDefindedField12 = safeDataReader.GetString(44);
            result.ArticleUserDefindedField13 = safeDataReader.GetString(45);
            result.ArticleUserDefindedField14 = safeDataReader.GetString(46);
            result.ArticleUserDefindedField15 = safeDataReader.GetString(47);
            result.ArticleUserDefindedField16 = safeDataReader.GetString(48);
            result.ArticleUserDefindedField17 = safeDataReader.GetString(49);
            result.ArticleUserDefindedField18 = safeDataReader.GetString(50);
            result.ArticleUserDefindedField19 = safeDataReader.GetString(51);
            result.ArticleUserDefindedField20 = safeDataReader.GetString(52);
            result.ArticleUserDefindedField21 = safeDataReader.GetString(53);
            result.ArticleUserDefindedField22 = safeDataReader.GetString(54);
            result.ArticleUserDefindedField23 = safeDataReader.GetString(55);
            result.ArticleUserDefindedField24 = safeDataReader.GetString(56);
            result.ArticleUserDefindedField25 = safeDataReader.GetString(57);
            result.ArticleUserDefindedField26 = safeDataReader.GetString(58);
            result.ArticleUserDefindedField27 = safeDataReader.GetString(59);
            result.ArticleUserDefindedField28 = safeDataReader.GetString(60);
            result.ArticleUserDefindedField29 = safeDataReader.GetString(61);
            result.ArticleUserDefindedField30 = safeDataReader.GetString(62);

            bool isBetterment = safeDataReader.GetBoolean(63);
            bool isExpense = safeDataReader.GetBoolean(64);

            // Betterment is checked first, so an article flagged as both betterment and expense
            // gets type "2".
            if (isBetterment)
            {
                result.ArticleType = "2";
            }
            else if (isExpense)
            {
                result.ArticleType = "3"; // Aufwand
            }
            else
            {
                result.ArticleType = "1"; // Artikel
            }

            // Each language has three joined texts: type 1 goes to the name, type 2 to the
            // description and type 8 to the webshop description; a missing text row leaves the
            // left-joined value null.
            result.ArticleNameDE = safeDataReader.GetString(65);
            result.ArticleDescriptionDE = safeDataReader.GetString(66);
            result.WebshopDescriptionDE = safeDataReader.GetString(67);

            result.ArticleNameEN = safeDataReader.GetString(68);
            result.ArticleDescriptionEN = safeDataReader.GetString(69);
            result.WebshopDescriptionEN = safeDataReader.GetString(70);

            result.ArticleNameNL = safeDataReader.GetString(71);
            result.ArticleDescriptionNL = safeDataReader.GetString(72);
            result.WebshopDescriptionNL = safeDataReader.GetString(73);

            result.ArticleNameES = safeDataReader.GetString(74);
            result.ArticleDescriptionES = safeDataReader.GetString(75);
            result.WebshopDescriptionES = safeDataReader.GetString(76);

            result.ArticleNameFR = safeDataReader.GetString(77);
            result.ArticleDescriptionFR = safeDataReader.GetString(78);
            result.WebshopDescriptionFR = safeDataReader.GetString(79);

            // Supplier and currency come from the main supplier link; the left join still returns
            // the article when no supplier matches.
            result.SupplierName = safeDataReader.GetString(80);
            result.BuyingCurrency = safeDataReader.GetString(81);

            // EAN code of the same ColorId 1, SizeId 1 LinkArticleColorSize row that the relay
            // query uses.
            result.EANCode = safeDataReader.GetString(82);

            var saleTaxId = safeDataReader.GetInt64(83);
            // The sale tax link id is resolved through the preloaded list, and its result is
            // dereferenced without a null check.
            var saleTax = _saleTaxList.GetItem(saleTaxId);
            // "F0" prints no decimals, e.g. a Percent of 19.00 gives "19".
            result.TaxValue = saleTax.Percent.ToString("F0");

            // Read with GetValue and a nullable cast, so an empty origin leaves
            // ArticleCountryOfOrigin unset.
            var articleCountryOfOriginId = (int?)safeDataReader.GetValue(84);

            if (articleCountryOfOriginId.HasValue)
            {
                result.ArticleCountryOfOrigin = this._countryCodeList[articleCountryOfOriginId.Value];
            }

            // A duty id with no entry in the list is skipped and leaves DutyNumber unset.
            var dutyNumberId = (long?)safeDataReader.GetValue(85);

            if (dutyNumberId.HasValue)
            {
                var duty = _dutyList.GetById(dutyNumberId.Value);

                if (duty != null)
                {
                    result.DutyNumber = duty.DutyNumber;
                }
            }

            // The article id is the key shared by all four maps filled in DataPortal_Execute.
            var articleId = safeDataReader.GetInt64(86);

            // Articles without a group row, or whose group id is not in the list, keep
            // ArticleGroup unset.
            if (_productGroupMapping.ContainsKey(articleId))
            {
                    var articleGroup = _articleGroupList.GetItem(_productGroupMapping[articleId]);
                    if (articleGroup != null)
                    {
                        result.ArticleGroup = articleGroup.Description;
                    }
            }

            // Same lookup pattern for the idea, resolved through the preloaded idea list.
            if (_ideaMapping.ContainsKey(articleId))
            {
                var idea = _ideaList.GetItem(_ideaMapping[articleId]);
                if (idea != null)
                {
                    result.Idea = idea.Description;
                }
            }

            result.ImageURL = string.Empty;
            // Every record gets the same selling currency, taken from the currency loaded by id 1.
            result.SellingCurrency = _currency.Name;

            // Up to six buying breaks fill slots 1 to 6 in the dictionary's enumeration order; the
            // query has no ORDER BY, and any entries beyond six are dropped.
            if (_buyingPriceMapping.ContainsKey(articleId))
            {
                var relevantBuyingPriceDictionary = _buyingPriceMapping[articleId];
                // Starts at 1 so the first entry fills slot 1; the switch has no case above 6, so
                // later entries are ignored.
                var index = 1;
                foreach (var keyValuePair in relevantBuyingPriceDictionary)
                {
                    switch (index)
                    {
                        case 1:
                            result.BuyingRelayValue1 = keyValuePair.Key.ToString();
                            // Invariant formatting followed by swapping "." for "," gives the same
                            // result on any server culture, e.g. 12.50 gives "12,50".
                            result.BuyingRelayPrice1 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                        case 2:
                            result.BuyingRelayValue2 = keyValuePair.Key.ToString();
                            result.BuyingRelayPrice2 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                        case 3:
                            result.BuyingRelayValue3 = keyValuePair.Key.ToString();
                            result.BuyingRelayPrice3 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                        case 4:
                            result.BuyingRelayValue4 = keyValuePair.Key.ToString();
                            result.BuyingRelayPrice4 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                        case 5:
                            result.BuyingRelayValue5 = keyValuePair.Key.ToString();
                            result.BuyingRelayPrice5 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                        case 6:
                            result.BuyingRelayValue6 = keyValuePair.Key.ToString();
                            result.BuyingRelayPrice6 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                    }

                    index++;
                }
            }

            // Selling breaks go into SellingRelay slots 1 to 6 by the same rules as the buying
            // breaks.
            if (_sellingPriceMapping.ContainsKey(articleId))
            {
                var relevantSellingPriceDictionary = _sellingPriceMapping[articleId];
                var index = 1;
                foreach (var keyValuePair in relevantSellingPriceDictionary)
                {
                    switch (index)
                    {
                        case 1:
                            result.SellingRelayValue1 = keyValuePair.Key.ToString();
                            // Same invariant format with a decimal comma, e.g. 3.5 gives "3,5".
                            result.SellingRelayPrice1 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                        case 2:
                            result.SellingRelayValue2 = keyValuePair.Key.ToString();
                            result.SellingRelayPrice2 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                        case 3:
                            result.SellingRelayValue3 = keyValuePair.Key.ToString();
                            result.SellingRelayPrice3 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                        case 4:
                            result.SellingRelayValue4 = keyValuePair.Key.ToString();
                            result.SellingRelayPrice4 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                        case 5:
                            result.SellingRelayValue5 = keyValuePair.Key.ToString();
                            result.SellingRelayPrice5 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                        case 6:
                            result.SellingRelayValue6 = keyValuePair.Key.ToString();
                            result.SellingRelayPrice6 = keyValuePair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                            break;
                    }

                    index++;
                }
            }

            // The record still holds semicolons at this point; Execute replaces them after every
            // row has been read.
            return result;
        }
    }
}
