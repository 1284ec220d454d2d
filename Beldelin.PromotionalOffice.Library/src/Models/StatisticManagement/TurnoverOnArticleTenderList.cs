/*
 * Loads the tender turnover statistic: one row per article variant, summed over tenders inserted
 * in a date range that are not deleted and have TenderSuccessor 0, narrowed by optional criteria.
 * GetList sends the criteria through the CSLA data portal to DataPortal_Fetch, which assembles the
 * SQL in a StringBuilder: fixed select and joins, then each filter appended as an AND clause, then
 * the GROUP BY last. Free text is passed as a parameter, while id lists are cleaned by ToIdList
 * and spliced into IN clauses. Fetch then turns each reader row into a
 * TurnoverOnArticleTenderItem.
 */
using System;
using System.Linq;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Devart.Data.SqlServer;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [Serializable]
    public class TurnoverOnArticleTenderList : DisposableBusinessListBase<TurnoverOnArticleTenderList, TurnoverOnArticleTenderItem>
    {

        #region Factory Methods

        /// <summary>
        /// CSLA routes this call to DataPortal_Fetch with the same criteria object.
        /// </summary>
        public static TurnoverOnArticleTenderList GetList(TurnoverOnArticleGetListCriteria criteria)
        {
            return DataPortal.Fetch<TurnoverOnArticleTenderList>(criteria);
        }

        #endregion


        #region Data Access
        private void DataPortal_Fetch(TurnoverOnArticleGetListCriteria criteria)
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    StringBuilder builder = new StringBuilder();
                    // In the selling sum, DiscountType 'false' subtracts DiscountValue as an
                    // amount and any other value as a percent: price 20 with DiscountValue 10
                    // gives 10 or 18, then 18 × QuantityAmount 50 / SellingPriceBaseQuantityAmount
                    // 10 = 90. The relay subqueries are grouped by TargetId, so each position
                    // joins at most one selling and one buying row and the sums are not
                    // multiplied.
                    builder.Append(
@"
SELECT 
	[TenderPosition].[ArticleId],
	SUM([TenderPosition].[QuantityAmount]),
	MAX([TenderPosition].[QuantityUnit]),
	SUM(([TenderPosition].[BuyingPricePosition] * [TenderPosition].[SupplierCurrencyFactor]) * ([TenderPosition].[QuantityAmount] / [TenderPosition].[BuyingPriceBaseQuantityAmount])) AS BuyingPricePosition,
	[TenderPosition].[ColorId],
	[TenderPosition].[SizeId],
	[TenderPosition].[LinkArticleColorSizeId],
	[ArticleLanguage].[Value] AS ArticleName,
	MAX([SellingRelay].[Price]) AS RootSellingPriceForOnePiece,
	MAX([BuyingRelay].[Price]) AS RootBuyingPriceForOnePiece,
	SUM((CASE 
		WHEN [TenderPosition].[SellingPricePosition] <> 0
		THEN
			CASE 
				WHEN [TenderPosition].[DiscountType] = 'false'
				THEN
					[TenderPosition].[SellingPricePosition] - [TenderPosition].[DiscountValue]
				ELSE
					(((([TenderPosition].[SellingPricePosition] * [TenderPosition].[DiscountValue])/100)*-1) + [TenderPosition].[SellingPricePosition])
			END
		ELSE
			0
	END) * [TenderPosition].[QuantityAmount] / [TenderPosition].[SellingPriceBaseQuantityAmount]) AS SellingPricePosition,
	[TenderPosition].[SellingPriceBaseQuantityAmount],
	[TenderPosition].[SellingPriceBaseQuantityUnit],
	[TenderPosition].[ArticleNumber],
	[TenderPosition].[MyArticleNumber],
	[TenderPosition].[SupplierName],
	[TenderPosition].[SalePercent]
FROM 
	[Tender] 
	INNER JOIN [TenderPosition] 
		ON
				[Tender].[TenderId] = [TenderPosition].[TenderId]
	LEFT OUTER JOIN [ArticleLanguage]
		ON
				[ArticleLanguage].[ArticleId] = [TenderPosition].[ArticleId]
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
				[TenderPosition].[LinkArticleColorSizeId] = [SellingRelay].[TargetId]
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
				[TenderPosition].[LinkArticleColorSizeId] = [BuyingRelay].[TargetId]
WHERE
	[Tender].[DateInsert] BETWEEN @startdate AND @enddate AND
	[Tender].[IsDeleted] = 0 AND
	[Tender].[TenderSuccessor] = 0");

                    // Search text is matched as a substring of the article name, both article
                    // numbers and the supplier name; e.g. pen becomes %pen%.
                    if (!string.IsNullOrEmpty(criteria.SearchString))
                    {
                        builder.Append(
@"
	AND (
		[ArticleLanguage].[Value] LIKE @searchText OR 
		[TenderPosition].[ArticleNumber] LIKE @searchText OR 
		[TenderPosition].[MyArticleNumber] LIKE @searchText OR 
		[TenderPosition].[SupplierName] LIKE @searchText
	)");
                        cmd.Parameters.Add("searchText", SqlType.VarChar).Value = string.Format("%{0}%", criteria.SearchString);
                    }

                    // Category ids go into the SQL as literal text rather than parameters, after
                    // ToIdList has dropped every token that is not a whole number.
                    if (!string.IsNullOrEmpty(criteria.TenderCategories))
                    {
                        builder.Append(
@"
	AND (
		[Tender].[TenderCategoriesId] IN (CategorieIdReplaceString)
	)".Replace("CategorieIdReplaceString", ToIdList(criteria.TenderCategories)));
                    }

                    // Limits tenders to customers linked to any of the given signs; like every
                    // other filter here, it is joined with AND, so all active filters must hold at
                    // once.
                    if (!string.IsNullOrEmpty(criteria.CustomerSigns))
                    {
                        builder.Append(
@"
	AND (
		    [Tender].[CustomerId] IN 
		    (
			    SELECT [LinkCustomerCustomerSign].[CustomerId] 
			    FROM [LinkCustomerCustomerSign] 
			    WHERE [LinkCustomerCustomerSign].[CustomerSignId] IN (CustomerSignIdReplaceString)
		    )
        )".Replace("CustomerSignIdReplaceString", ToIdList(criteria.CustomerSigns)));
                    }

                    if (!string.IsNullOrEmpty(criteria.CustomerAdditionalSigns))
                    {
                        builder.Append(
@"
	AND (
			[Tender].[CustomerId] IN 
			(
				SELECT [LinkSecondaryCustomerSign].[CustomerId] 
				FROM [LinkSecondaryCustomerSign] 
				WHERE [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] IN (AdditionalCustomerSignIdReplaceString)
			)
		)".Replace("AdditionalCustomerSignIdReplaceString", ToIdList(criteria.CustomerAdditionalSigns)));
                    }

                    if (!string.IsNullOrEmpty(criteria.CustomerSelectableInfos))
                    {
                        builder.Append(
@"
	AND (
			[Tender].[CustomerId] IN 
			(
				SELECT [LinkCustomerSelectableInfo].[CustomerId] 
				FROM [LinkCustomerSelectableInfo] 
				WHERE [LinkCustomerSelectableInfo].[CustomerSelectableInfoId] IN (LinkCustomerSelectableInfoIdReplaceString)
			)
		)".Replace("LinkCustomerSelectableInfoIdReplaceString", ToIdList(criteria.CustomerSelectableInfos)));
                    }

                    if (!string.IsNullOrEmpty(criteria.ArticleGroups))
                    {
                        builder.Append(
@"
	AND (
			[TenderPosition].[ArticleId] IN 
			(
				SELECT [Article_ProductGroup].[ArticleId] 
				FROM [Article_ProductGroup] 
				WHERE [Article_ProductGroup].[ProductGroupId] IN (ProductGroupIdReplaceString)
			)
		)".Replace("ProductGroupIdReplaceString", ToIdList(criteria.ArticleGroups)));
                    }

                    // The GROUP BY has to follow every appended WHERE condition. It also groups on
                    // the buying base quantity, which is not selected, so one article variant can
                    // appear in several rows.
                    builder.Append(
@"
GROUP BY
	[TenderPosition].[ArticleId],
	[TenderPosition].[ColorId],
	[TenderPosition].[SizeId],
	[TenderPosition].[LinkArticleColorSizeId],
	[ArticleLanguage].[Value],
	[TenderPosition].[SellingPriceBaseQuantityAmount],
	[TenderPosition].[SellingPriceBaseQuantityUnit],
	[TenderPosition].[ArticleNumber],
	[TenderPosition].[MyArticleNumber],
	[TenderPosition].[SupplierName],
	[TenderPosition].[SalePercent],
	[TenderPosition].[BuyingPriceBaseQuantityAmount],
	[TenderPosition].[BuyingPriceBaseQuantityUnit]");

                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = builder.ToString();

                    cmd.Parameters.Add("startdate", SqlType.DateTime).Value = criteria.StartDate.Date;
                    // The range ends at the last second of the end day: any time on the end date
                    // becomes 23:59:59 of that day, so BETWEEN covers the whole day, while the
                    // start is cut to midnight.
                    cmd.Parameters.Add("enddate", SqlType.DateTime).Value = criteria.EndDate.Date.AddDays(1).AddSeconds(-1);
                    // Language sits inside the left join condition, so positions without a name in
                    // this language are still counted.
                    cmd.Parameters.Add("Language", SqlType.VarChar, 15).Value = criteria.Language;

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Splits on commas, trims, keeps only tokens that parse as long and rejoins them: " 3, x
        /// ,7" gives "3,7". With no valid token it returns NULL, so the IN clause matches no row
        /// and the filter yields an empty list instead of broken SQL.
        /// </summary>
        private static string ToIdList(string ids)
        {
            string[] parts = ids.Split(',')
                .Select(s => s.Trim())
                .Where(s => { long id; return long.TryParse(s, out id); })
                .ToArray();
            return parts.Length > 0 ? string.Join(",", parts) : "NULL";
        }

        private void Fetch(SafeDataReader dr)
        {
            // Avoids raising a ListChanged notification for each added item during the load;
            // notifications are switched back on once the reader is exhausted.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                // Each call consumes only the current row; the reader itself is owned and disposed
                // by DataPortal_Fetch.
                Add(TurnoverOnArticleTenderItem.FetchObject(dr));
            }
            RaiseListChangedEvents = true;
        }

        #endregion
    }
}
