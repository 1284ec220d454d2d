/*
 * Loads the purchase-order turnover statistic: one entry per article variant, supplier and base
 * quantity, from orders dated within the criteria range whose isChanceled flag is 0. GetList sends
 * the criteria through the CSLA data portal to DataPortal_Fetch. That method builds the SQL text
 * step by step, adding the optional search and product-group filters before the GROUP BY, then
 * binds the date and language parameters and runs the command. Fetch walks the reader and lets the
 * item type read each row, with list-change events muted while the list fills.
 */
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using System;
using System.Collections.Generic;
using System.Text;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [Serializable]
    public class TurnoverOnArticlePurchaseOrderList : DisposableBusinessListBase<TurnoverOnArticlePurchaseOrderList, TurnoverOnArticlePurchaseOrderItem>
    {
        /// <summary>
        /// The data portal may run DataPortal_Fetch locally or on an application server, depending
        /// on portal configuration.
        /// </summary>
        public static TurnoverOnArticlePurchaseOrderList GetList(TurnoverOnArticleGetListCriteria criteria)
        {
            return Csla.DataPortal.Fetch<TurnoverOnArticlePurchaseOrderList>(criteria);
        }

        private void DataPortal_Fetch(TurnoverOnArticleGetListCriteria criteria)
        {
            // The command and the connection manager are disposed in reverse order once the reader
            // has been consumed.
            using (var manager = Database.GetConnectionManager())
            {
                using (var cmd = manager.CreateCommand())
                {
                    // Each relay subquery reduces root-data prices to one value per target, the
                    // highest among entries with Quantity 1, so joining it cannot multiply order
                    // positions. The buying side converts by the currency's BuyingFactor; a
                    // missing currency makes that product null, which MAX ignores. Left joins keep
                    // positions that have no root price or no name in the requested language.
                    var sql = new StringBuilder(@"
SELECT 
	[LinkArticleColorSize].[ArticleId],
	SUM([OrderPosition].[OrderedQuantityAmount]),
	MAX([OrderPosition].[OrderedQuantityUnit]),
	SUM(([OrderPosition].[BuyingPriceTotal] * [Order].[CurrencyFactor]) / [OrderPosition].[BuyingPriceBaseQuantityAmount]) AS BuyingPricePosition,
	[OrderPosition].[ColorId],
	[OrderPosition].[SizeId],
	[OrderPosition].[LinkArticleColorSizeId],
	[ArticleLanguage].[Value] AS ArticleName,
	MAX([SellingRelay].[Price]) AS RootSellingPriceForOnePiece,
	MAX([BuyingRelay].[Price]) AS RootBuyingPriceForOnePiece,
	[OrderPosition].[ArticleNumber],
	[dbo].[GetNameByPrimaryReferenceTypeIdTargetId]([Order].[PrimaryReferenceTypeId],[Order].[TargetId]) AS SupplierName
FROM 
	[Order] 
	INNER JOIN [OrderPosition] 
		ON
				[Order].[OrderId] = [OrderPosition].[OrderId]
	INNER JOIN [LinkArticleColorSize]
		ON 
				[OrderPosition].[LinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
	LEFT OUTER JOIN [ArticleLanguage]
		ON
				[ArticleLanguage].[ArticleId] = [LinkArticleColorSize].[ArticleId]
			AND
				[ArticleLanguage].[ArticleLanguageTypeId] = 1
			AND
				[ArticleLanguage].[Language] = @Language
	LEFT OUTER JOIN (
		SELECT [Relay].[TargetId], MAX([Relay].[Price]) AS [Price]
		FROM [Relay]
		WHERE
				[Relay].[IsSellingRelay] = 1
			AND
				[Relay].[PrimaryReferenceTypeId] = 14
			AND
				[Relay].[Quantity] = 1
		GROUP BY [Relay].[TargetId]
	) AS [SellingRelay]
		ON
				[OrderPosition].[LinkArticleColorSizeId] = [SellingRelay].[TargetId]
	LEFT OUTER JOIN (
		SELECT [Relay].[TargetId], MAX([Relay].[Price] * [SupplierCurrencyFromRootData].[BuyingFactor]) AS [Price]
		FROM [Relay]
			LEFT OUTER JOIN [Currency] AS SupplierCurrencyFromRootData
				ON [Relay].[CurrencyId] = [SupplierCurrencyFromRootData].[CurrencyId]
		WHERE
				[Relay].[IsSellingRelay] = 0
			AND
				[Relay].[PrimaryReferenceTypeId] = 14
			AND
				[Relay].[Quantity] = 1
		GROUP BY [Relay].[TargetId]
	) AS [BuyingRelay]
		ON
				[OrderPosition].[LinkArticleColorSizeId] = [BuyingRelay].[TargetId]
WHERE
	[Order].[OrderDate] BETWEEN @startdate AND @enddate AND
	[Order].[isChanceled] = 0");


                    // Wrapping the text in % matches it anywhere in article name, article number
                    // or supplier name; a null or empty string adds no filter.
                    if (!string.IsNullOrEmpty(criteria.SearchString))
                    {
                        sql.Append(@"
	AND (
		[ArticleLanguage].[Value] LIKE @searchText OR 
		[OrderPosition].[ArticleNumber] LIKE @searchText OR 
		[dbo].[GetNameByPrimaryReferenceTypeIdTargetId]([Order].[PrimaryReferenceTypeId],[Order].[TargetId]) LIKE @searchText
	)");
                        cmd.Parameters.Add("searchText", SqlType.VarChar).Value = string.Format("%{0}%", criteria.SearchString);
                    }

                    // Each comma-separated entry is trimmed and parsed, and entries that fail are
                    // skipped. Names use the count of accepted ids, so "3, x, 7" yields
                    // productGroupId0 = 3 and productGroupId1 = 7.
                    if (!string.IsNullOrEmpty(criteria.ArticleGroups))
                    {
                        var groupParameters = new List<string>();
                        foreach (var group in criteria.ArticleGroups.Split(','))
                        {
                            long groupId;
                            if (long.TryParse(group.Trim(), out groupId))
                            {
                                var parameterName = "productGroupId" + groupParameters.Count;
                                cmd.Parameters.Add(parameterName, SqlType.BigInt).Value = groupId;
                                groupParameters.Add("@" + parameterName);
                            }
                        }

                        // The placeholder becomes the joined parameter names, as in IN
                        // (@productGroupId0, @productGroupId1). If no entry parsed it becomes
                        // NULL, and IN (NULL) matches nothing, so an unparsable group list returns
                        // no rows rather than dropping the filter.
                        sql.Append(@"
	AND (
			[LinkArticleColorSize].[ArticleId] IN 
			(
				SELECT [Article_ProductGroup].[ArticleId] 
				FROM [Article_ProductGroup] 
				WHERE [Article_ProductGroup].[ProductGroupId] IN (ProductGroupIdReplaceString)
			)
		)"
                            .Replace("ProductGroupIdReplaceString", groupParameters.Count > 0 ? string.Join(", ", groupParameters) : "NULL")
                        );
                    }

                    // Grouping also by the supplier keys and the base-quantity amount and unit
                    // lets one variant yield several rows; ArticleName is grouped because it is
                    // selected without an aggregate.
                    sql.Append(@"
GROUP BY
	[LinkArticleColorSize].[ArticleId],
	[OrderPosition].[ColorId],
	[OrderPosition].[SizeId],
	[OrderPosition].[LinkArticleColorSizeId],
	[ArticleLanguage].[Value],
	[OrderPosition].[ArticleNumber],
	[Order].[PrimaryReferenceTypeId],
	[Order].[TargetId],
	[OrderPosition].[BuyingPriceBaseQuantityAmount],
	[OrderPosition].[BuyingPriceBaseQuantityUnit]");

                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = sql.ToString();
                    // The start is cut to midnight. An end day D is extended to D 23:59:59, so the
                    // inclusive BETWEEN covers that day up to its last second.
                    cmd.Parameters.Add("startdate", SqlType.DateTime).Value = criteria.StartDate.Date;
                    cmd.Parameters.Add("enddate", SqlType.DateTime).Value = criteria.EndDate.Date.AddDays(1).AddSeconds(-1);
                    // Chooses which ArticleLanguage row supplies the article name.
                    cmd.Parameters.Add("Language", SqlType.VarChar, 15).Value = criteria.Language;

                    // SafeDataReader returns default values in place of nulls, which the item
                    // relies on for left-joined columns.
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        private void Fetch(SafeDataReader dr)
        {
            // Events stay off while rows are added so bound listeners don't react to each row; the
            // flag is set back once the reader is exhausted.
            this.RaiseListChangedEvents = false;
            while (dr.Read())
            {
                // Each call reads only the row that Read just advanced to.
                this.Add(TurnoverOnArticlePurchaseOrderItem.FetchObject(dr));
            }
            this.RaiseListChangedEvents = true;
        }
    }
}
