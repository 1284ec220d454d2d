/*
 * Builds a yearly stock statistic for each article-colour-size link, using the current user's
 * language and optionally one product group. Execute creates the command, runs it through the CSLA
 * data portal or directly, and returns the collection held in result. DataPortal_Execute runs six
 * queries in fixed nested order on one connection manager. Two queries pass article rows to
 * AddFromSearch, two pass stock sums to UpdateStartQuantity, and two pass view rows to
 * UpdateMonthQuantity. Each pair runs first against StockStatistikView1 with flag false and then
 * against StockStatistikView2 with flag true.
 */
using System;

using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using System.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Common.Security;

namespace Beldelin.PromotionalOffice.Library.Statics.Commands
{
    /// <summary>
    /// Serializable because, when called from the client, the CSLA data portal may move this
    /// instance, with its criteria and its result, to where DataPortal_Execute runs and back again.
    /// </summary>
    [Serializable]
    internal class CreateStorageStatisticCommand : POCommandBase<CreateStorageStatisticCommand>
    {
        private readonly StorageStatisticCollection.StorageStatisticParameter searchParameter;
        /// <summary>
        /// Null until DataPortal_Execute runs; Execute reads it afterwards from whichever instance
        /// the portal returns.
        /// </summary>
        private StorageStatisticCollection result;

        /// <summary>
        /// Private, so instances are created only through Execute, which always supplies the
        /// criteria.
        /// </summary>
        private CreateStorageStatisticCommand(StorageStatisticCollection.StorageStatisticParameter searchParameter)
        {
            this.searchParameter = searchParameter;
        }

        /// <summary>
        /// Assigns a new collection on each run, so rows from an earlier run are never mixed in.
        /// Readers reach that collection in a fixed order: AddFromSearch twice, then
        /// UpdateStartQuantity twice, then UpdateMonthQuantity twice. Reordering the nested blocks
        /// changes what the collection has already received when each later reader arrives.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            result = new StorageStatisticCollection();
            // Every command is created from this manager inside its using block, so all six share
            // its connection, and the manager is disposed only after the last reader closes.
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // Returns one row per link whose id appears in StockStatistikView1 for @Year,
                    // with name, description, colour and size texts in @LanguageId. Every join is
                    // LEFT OUTER, so a missing translation or relay gives NULL columns instead of
                    // dropping the row. The text stops after the WHERE clause so the group filter
                    // and the GROUP BY can be appended.
                    cmd.CommandText = @"
SELECT
	[Article].[ArticleNumber],
	[Article].[MyArticleNumber],
	[al1].[Value] as ArticleName,
	[al2].[Value] AS ArticleDescription,
	[ColorLanguage].[Value] AS ColorName,
	[SizeLanguage].[Value] AS Sizename,
	[Relay].[Price],
	[Article].[BuyingPriceBaseQuantityAmount],
	[Article].[BuyingPriceBaseQuantityUnit],
	SUM([ArticleMinimumAmount].[QuantityAmount]) AS MinimumSumAmount,
	MAX([ArticleMinimumAmount].[QuantityUnit]) AS MinimumSumUnit,
	[LinkArticleColorSize].[LinkArticleColorSizeId]
FROM
	[Article] WITH (NOLOCK)
		LEFT OUTER JOIN [LinkArticleColorSize] WITH (NOLOCK)
			ON 
				[Article].[ArticleId] = [LinkArticleColorSize].[ArticleId]
		LEFT OUTER JOIN [Relay] WITH (NOLOCK)
			ON
					[LinkArticleColorSize].[LinkArticleColorSizeId] = [Relay].[TargetId]
				AND
					[Relay].[PrimaryReferenceTypeId] = 14
				AND
					[Relay].[IsSellingRelay] = 1
				AND
					[Relay].[Quantity] = 1
		LEFT OUTER JOIN [ArticleLanguage] AS al1 WITH (NOLOCK)
			ON
					[al1].[ArticleId] = [Article].[ArticleId] 
				AND
					[al1].[ArticleLanguageTypeId] = 1 
				AND
					[al1].[Language] = @LanguageId 
				AND 
					[al1].[IsBase] = 1
		LEFT OUTER JOIN [ArticleLanguage] AS al2 WITH (NOLOCK)
			ON
					[al2].[ArticleId] = [Article].[ArticleId] 
				AND
					[al2].[ArticleLanguageTypeId] = 2 
				AND
					[al2].[Language] = @LanguageId 
				AND 
					[al2].[IsBase] = 1
		LEFT OUTER JOIN [ArticleMinimumAmount] WITH (NOLOCK)
			ON
				[LinkArticleColorSize].[LinkArticleColorSizeId] = [ArticleMinimumAmount].[LinkArticleColorSizeId]
		LEFT OUTER JOIN [Color] WITH (NOLOCK)
			ON 
				[LinkArticleColorSize].[ColorId] = [Color].[ColorId]
		LEFT OUTER JOIN [ColorLanguage] WITH (NOLOCK)
			ON 
					[Color].[ColorId] = [ColorLanguage].[ColorId]
				AND
					[ColorLanguage].[Language] = @LanguageId
		LEFT OUTER JOIN [Size] WITH (NOLOCK)
			ON 
				[LinkArticleColorSize].[SizeId] = [Size].[SizeId]
		LEFT OUTER JOIN [SizeLanguage] WITH (NOLOCK)
			ON 
					[Size].[SizeId] = [SizeLanguage].[SizeId]
				AND
					[SizeLanguage].[Language] = @LanguageId
WHERE
	(	
			[LinkArticleColorSize].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSizeId] FROM StockStatistikView1 WHERE [StockStatistikView1].[Year] = @Year)
	)";

                    // Named parameters; @Year is compared with the view's Year column inside the
                    // IN subquery.
                    cmd.Parameters.Add("Year", Devart.Data.SqlServer.SqlType.Int).Value = searchParameter.Year;
                    // The two-letter ISO name of the user's culture, for example "de" for a German
                    // culture, is matched against the Language columns of ArticleLanguage,
                    // ColorLanguage and SizeLanguage.
                    cmd.Parameters.Add("LanguageId", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;

                    // The group condition is appended only when a group is chosen, so
                    // @ArticleGroupId is declared only in that case.
                    if (searchParameter.ArticleGroupId != null)
                    {
                        // Must be appended after the WHERE clause and before the GROUP BY;
                        // appending it later yields invalid SQL. Because it tests al1.ArticleId,
                        // rows with no base-language name (al1 NULL) drop out whenever a group is
                        // set.
                        cmd.CommandText += @"
	AND
		[al1].[ArticleId] IN (SELECT [Article_ProductGroup].[ArticleId] FROM [Article_ProductGroup] WHERE [Article_ProductGroup].[ProductGroupId] = @ArticleGroupId)";
                        cmd.Parameters.Add("ArticleGroupId", Devart.Data.SqlServer.SqlType.BigInt).Value = searchParameter.ArticleGroupId.Value;
                    }


                    // Lists every non-aggregated selected column, so SUM and MAX only merge the
                    // ArticleMinimumAmount rows of one link. For example, minimum amounts 10 and
                    // 20 give MinimumSumAmount 30, and MAX keeps a single unit value. A column
                    // added to the SELECT must also be added here.
                    cmd.CommandText += @"
GROUP BY 
	[Article].[ArticleNumber],
	[Article].[MyArticleNumber],
	[Relay].[Price],
	[Article].[BuyingPriceBaseQuantityAmount],
	[Article].[BuyingPriceBaseQuantityUnit],
	[LinkArticleColorSize].[LinkArticleColorSizeId],
	[al1].[Value],
	[al2].[Value],
	[ColorLanguage].[Value],
	[SizeLanguage].[Value]";
                    // false tags these rows as coming from the StockStatistikView1 query.
                    using (SafeDataReader reader = cmd.ExecuteSafeReader())
                    { result.AddFromSearch(reader, false);}
                    
                    // Same statement as the first query except that the IN filter reads
                    // StockStatistikView2. A link listed in both views is returned by both
                    // queries.
                    using (var cmd2 = cm.CreateCommand())
                    {
                        cmd2.CommandType = CommandType.Text;
                        cmd2.CommandText = @"
SELECT
	[Article].[ArticleNumber],
	[Article].[MyArticleNumber],
	[al1].[Value] as ArticleName,
	[al2].[Value] AS ArticleDescription,
	[ColorLanguage].[Value] AS ColorName,
	[SizeLanguage].[Value] AS Sizename,
	[Relay].[Price],
	[Article].[BuyingPriceBaseQuantityAmount],
	[Article].[BuyingPriceBaseQuantityUnit],
	SUM([ArticleMinimumAmount].[QuantityAmount]) AS MinimumSumAmount,
	MAX([ArticleMinimumAmount].[QuantityUnit]) AS MinimumSumUnit,
	[LinkArticleColorSize].[LinkArticleColorSizeId]
FROM
	[Article] WITH (NOLOCK)
		LEFT OUTER JOIN [LinkArticleColorSize] WITH (NOLOCK)
			ON 
				[Article].[ArticleId] = [LinkArticleColorSize].[ArticleId]
		LEFT OUTER JOIN [Relay] WITH (NOLOCK)
			ON
					[LinkArticleColorSize].[LinkArticleColorSizeId] = [Relay].[TargetId]
				AND
					[Relay].[PrimaryReferenceTypeId] = 14
				AND
					[Relay].[IsSellingRelay] = 1
				AND
					[Relay].[Quantity] = 1
		LEFT OUTER JOIN [ArticleLanguage] AS al1 WITH (NOLOCK)
			ON
					[al1].[ArticleId] = [Article].[ArticleId] 
				AND
					[al1].[ArticleLanguageTypeId] = 1 
				AND
					[al1].[Language] = @LanguageId 
				AND 
					[al1].[IsBase] = 1
		LEFT OUTER JOIN [ArticleLanguage] AS al2 WITH (NOLOCK)
			ON
					[al2].[ArticleId] = [Article].[ArticleId] 
				AND
					[al2].[ArticleLanguageTypeId] = 2 
				AND
					[al2].[Language] = @LanguageId 
				AND 
					[al2].[IsBase] = 1
		LEFT OUTER JOIN [ArticleMinimumAmount] WITH (NOLOCK)
			ON
				[LinkArticleColorSize].[LinkArticleColorSizeId] = [ArticleMinimumAmount].[LinkArticleColorSizeId]
		LEFT OUTER JOIN [Color] WITH (NOLOCK)
			ON 
				[LinkArticleColorSize].[ColorId] = [Color].[ColorId]
		LEFT OUTER JOIN [ColorLanguage] WITH (NOLOCK)
			ON 
					[Color].[ColorId] = [ColorLanguage].[ColorId]
				AND
					[ColorLanguage].[Language] = @LanguageId
		LEFT OUTER JOIN [Size] WITH (NOLOCK)
			ON 
				[LinkArticleColorSize].[SizeId] = [Size].[SizeId]
		LEFT OUTER JOIN [SizeLanguage] WITH (NOLOCK)
			ON 
					[Size].[SizeId] = [SizeLanguage].[SizeId]
				AND
					[SizeLanguage].[Language] = @LanguageId
WHERE
	(	
			[LinkArticleColorSize].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSizeId] FROM StockStatistikView2 WHERE [StockStatistikView2].[Year] = @Year)
	)";

                        cmd2.Parameters.Add("Year", Devart.Data.SqlServer.SqlType.Int).Value = searchParameter.Year;
                        cmd2.Parameters.Add("LanguageId", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;
                        // Same conditional filter as in the first query, with the same placement
                        // rule before the GROUP BY.
                        if (searchParameter.ArticleGroupId != null)
                        {
                            cmd2.CommandText += @"
	AND
		[al1].[ArticleId] IN (SELECT [Article_ProductGroup].[ArticleId] FROM [Article_ProductGroup] WHERE [Article_ProductGroup].[ProductGroupId] = @ArticleGroupId)";
                            cmd2.Parameters.Add("ArticleGroupId", Devart.Data.SqlServer.SqlType.BigInt).Value = searchParameter.ArticleGroupId.Value;
                        }

                        // Must match the first query's GROUP BY so both readers deliver the same
                        // columns.
                        cmd2.CommandText += @"
GROUP BY 
	[Article].[ArticleNumber],
	[Article].[MyArticleNumber],
	[Relay].[Price],
	[Article].[BuyingPriceBaseQuantityAmount],
	[Article].[BuyingPriceBaseQuantityUnit],
	[LinkArticleColorSize].[LinkArticleColorSizeId],
	[al1].[Value],
	[al2].[Value],
	[ColorLanguage].[Value],
	[SizeLanguage].[Value]";


                        // true tags these rows as coming from the StockStatistikView2 query.
                        using (SafeDataReader reader = cmd2.ExecuteSafeReader())
                        { result.AddFromSearch(reader, true); }
                    }
                    
                    using (var cmd3 = cm.CreateCommand())
                    {
                        cmd3.CommandType = CommandType.Text;
                        // One command holding two SELECT statements, so the reader carries two
                        // result sets in sequence. The first sums Stock rows with HandleLACS = 0
                        // per link, limited to links in StockStatistikView1 for @Year. The second
                        // sums DiffenenceSumAmount from StockStatistikView1 for @Year and all
                        // later years. HAVING removes zero totals, so a link with rows of +5 and
                        // -5 returns nothing.
                        cmd3.CommandText = @"
-- Anfangsbestand ohne Veredelung
SELECT 
    [Stock].[LinkArticleColorSizeId], 
    SUM([Stock].[QuantityTotalAmount]) ,
    MAX([Stock].[QuantityTotalUnit]) 
FROM 
    [Stock]
WHERE
        [Stock].[HandleLACS] = 0
    AND 
        [Stock].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSizeId] FROM StockStatistikView1 WHERE [StockStatistikView1].[Year] = @Year)
    AND
    (
            (@ArticleGroupId IS NULL) 
        OR 
            ([Stock].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSize].[LinkArticleColorSizeId] FROM [Article_ProductGroup] INNER JOIN [LinkArticleColorSize] ON [Article_ProductGroup].[ArticleId] = [LinkArticleColorSize].[ArticleId] WHERE [Article_ProductGroup].[ProductGroupId] = @ArticleGroupId))
     )
GROUP BY 
    [Stock].[LinkArticleColorSizeId], [Stock].[HandleLACS]
HAVING
    SUM([Stock].[QuantityTotalAmount]) != 0
    
SELECT 
    [StockStatistikView1].[LinkArticleColorSizeId], 
    SUM([StockStatistikView1].[DiffenenceSumAmount]),
    MAX([StockStatistikView1].[DiffenenceSumUnit]) 
FROM 
    [StockStatistikView1] 
WHERE 
        [StockStatistikView1].[YEAR] >= @Year
    AND
    (
            (@ArticleGroupId IS NULL) 
        OR 
            ([StockStatistikView1].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSize].[LinkArticleColorSizeId] FROM [Article_ProductGroup] INNER JOIN [LinkArticleColorSize] ON [Article_ProductGroup].[ArticleId] = [LinkArticleColorSize].[ArticleId] WHERE [Article_ProductGroup].[ProductGroupId] = @ArticleGroupId))
     )
GROUP BY 
    [StockStatistikView1].[LinkArticleColorSizeId]
HAVING
    SUM([StockStatistikView1].[DiffenenceSumAmount])  != 0";
                        cmd3.Parameters.Add("Year", Devart.Data.SqlServer.SqlType.Int).Value = searchParameter.Year;
                        // The query text is fixed and tests @ArticleGroupId IS NULL, so the
                        // parameter is always declared; DBNull leaves the group filter off.
                        cmd3.Parameters.Add("ArticleGroupId", Devart.Data.SqlServer.SqlType.BigInt).Value = DBNull.Value;

                        // A set group replaces the DBNull, which turns on the IN branch of both
                        // statements.
                        if (searchParameter.ArticleGroupId != null)
                        {
                            cmd3.Parameters["ArticleGroupId"].Value = searchParameter.ArticleGroupId.Value;
                        }

                        // Both result sets of the batch go to UpdateStartQuantity through this
                        // single reader.
                        using (SafeDataReader reader = cmd3.ExecuteSafeReader())
                        { result.UpdateStartQuantity(reader, false);}

                        using (var cmd4 = cm.CreateCommand())
                        {

                            cmd4.CommandType = CommandType.Text;

                            // Mirrors the previous batch with HandleLACS != 0, and its second
                            // statement reads StockStatistikView2. The first statement still
                            // limits links through StockStatistikView1 for @Year.
                            cmd4.CommandText = @"
-- Anfangsbestand mit Veredelung
SELECT 
    [Stock].[LinkArticleColorSizeId], 
    SUM([Stock].[QuantityTotalAmount]) ,
    MAX([Stock].[QuantityTotalUnit]) 
FROM 
    [Stock]
WHERE
        [Stock].[HandleLACS] != 0
    AND 
        [Stock].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSizeId] FROM StockStatistikView1 WHERE [StockStatistikView1].[Year] = @Year)
    AND
    (
            (@ArticleGroupId IS NULL) 
        OR 
            ([Stock].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSize].[LinkArticleColorSizeId] FROM [Article_ProductGroup] INNER JOIN [LinkArticleColorSize] ON [Article_ProductGroup].[ArticleId] = [LinkArticleColorSize].[ArticleId] WHERE [Article_ProductGroup].[ProductGroupId] = @ArticleGroupId))
     )
GROUP BY 
    [Stock].[LinkArticleColorSizeId], [Stock].[HandleLACS]
HAVING
    SUM([Stock].[QuantityTotalAmount]) != 0
    
SELECT 
    [StockStatistikView2].[LinkArticleColorSizeId], 
    SUM([StockStatistikView2].[DiffenenceSumAmount]),
    MAX([StockStatistikView2].[DiffenenceSumUnit]) 
FROM 
    [StockStatistikView2] 
WHERE 
    [StockStatistikView2].[YEAR] >= @Year
    AND
    (
            (@ArticleGroupId IS NULL) 
        OR 
            ([StockStatistikView2].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSize].[LinkArticleColorSizeId] FROM [Article_ProductGroup] INNER JOIN [LinkArticleColorSize] ON [Article_ProductGroup].[ArticleId] = [LinkArticleColorSize].[ArticleId] WHERE [Article_ProductGroup].[ProductGroupId] = @ArticleGroupId))
     )
GROUP BY 
    [StockStatistikView2].[LinkArticleColorSizeId]
HAVING
    SUM([StockStatistikView2].[DiffenenceSumAmount])  != 0";
                            cmd4.Parameters.Add("Year", Devart.Data.SqlServer.SqlType.Int).Value = searchParameter.Year;
                            // Declared as DBNull for the same reason as in the previous batch; a
                            // set group overwrites it below.
                            cmd4.Parameters.Add("ArticleGroupId", Devart.Data.SqlServer.SqlType.BigInt).Value = DBNull.Value;

                            if (searchParameter.ArticleGroupId !=null)
                            {
                                cmd4.Parameters["ArticleGroupId"].Value = searchParameter.ArticleGroupId.Value;
                            }

                            // true marks this batch's two result sets as the StockStatistikView2
                            // side.
                            using (SafeDataReader reader = cmd4.ExecuteSafeReader())
                            { result.UpdateStartQuantity(reader, true);}


                            using (var cmd5 = cm.CreateCommand())
                            {
                                cmd5.CommandType = CommandType.Text;
                                // SELECT * returns whatever columns StockStatistikView1 defines,
                                // for exactly @Year only (not later years). UpdateMonthQuantity
                                // therefore depends on the view's column layout.
                                cmd5.CommandText = @"
-- Ohne Veredelungen
SELECT 
	* 
FROM 
	[StockStatistikView1]
WHERE 
	[StockStatistikView1].[Year] = @Year
    AND
    (
            (@ArticleGroupId IS NULL) 
        OR 
            ([StockStatistikView1].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSize].[LinkArticleColorSizeId] FROM [Article_ProductGroup] INNER JOIN [LinkArticleColorSize] ON [Article_ProductGroup].[ArticleId] = [LinkArticleColorSize].[ArticleId] WHERE [Article_ProductGroup].[ProductGroupId] = @ArticleGroupId))
     )";
                                cmd5.Parameters.Add("Year", Devart.Data.SqlServer.SqlType.Int).Value = searchParameter.Year;
                                // Same fixed-text null switch as the earlier batches.
                                cmd5.Parameters.Add("ArticleGroupId", Devart.Data.SqlServer.SqlType.BigInt).Value = DBNull.Value;

                                if (searchParameter.ArticleGroupId != null)
                                {
                                    cmd5.Parameters["ArticleGroupId"].Value = searchParameter.ArticleGroupId.Value;
                                }
                                // false marks these as StockStatistikView1 rows.
                                using (SafeDataReader reader = cmd5.ExecuteSafeReader())
                                { result.UpdateMonthQuantity(reader, false);}

                                using (var cmd6 = cm.CreateCommand())
                                {

                                    cmd6.CommandType = CommandType.Text;

                                    // Same as the previous query but reads StockStatistikView2.
                                    cmd6.CommandText = @"
-- Mit Veredelungen
SELECT 
	* 
FROM 
	[StockStatistikView2]
WHERE 
	[StockStatistikView2].[Year] = @Year
    AND
    (
            (@ArticleGroupId IS NULL) 
        OR 
            ([StockStatistikView2].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSize].[LinkArticleColorSizeId] FROM [Article_ProductGroup] INNER JOIN [LinkArticleColorSize] ON [Article_ProductGroup].[ArticleId] = [LinkArticleColorSize].[ArticleId] WHERE [Article_ProductGroup].[ProductGroupId] = @ArticleGroupId))
     )";
                                    cmd6.Parameters.Add("Year", Devart.Data.SqlServer.SqlType.Int).Value = searchParameter.Year;
                                    cmd6.Parameters.Add("ArticleGroupId", Devart.Data.SqlServer.SqlType.BigInt).Value = DBNull.Value;

                                    if (searchParameter.ArticleGroupId != null)
                                    {
                                        cmd6.Parameters["ArticleGroupId"].Value = searchParameter.ArticleGroupId.Value;
                                    }
                                    // Last reader of the run; once it closes, the nested using
                                    // blocks dispose the commands and then the connection manager.
                                    using (SafeDataReader reader = cmd6.ExecuteSafeReader())
                                    { result.UpdateMonthQuantity(reader, true); }
                                }
                            }
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Single entry point. On the client, DataPortal.Execute returns the executed command,
        /// which may be a different object after a remote round trip, so cmd is reassigned before
        /// result is read. Reading result from the original instance would then give null. Anywhere
        /// else the method is called directly without a second portal hop.
        /// </summary>
        public static StorageStatisticCollection Execute(StorageStatisticCollection.StorageStatisticParameter searchParameter)
        {
            var cmd = new CreateStorageStatisticCommand(searchParameter);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                cmd = DataPortal.Execute<CreateStorageStatisticCommand>(cmd);
            } else
            {
                cmd.DataPortal_Execute();
            }
            // Holds the collection filled by all six readers, taken from the instance that
            // actually executed.
            return cmd.result;
        }
    }
}
