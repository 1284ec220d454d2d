/*
 * Loads the article turnover statistic for a date range as a list of TurnoverOnArticleInvoiceItem
 * rows. GetList passes the criteria through the CSLA data portal to DataPortal_Fetch. That method
 * builds one SQL query from a fixed part, optional filter clauses and a fixed GROUP BY, binds the
 * date, language and search parameters, and streams the result into Fetch. Fetch turns each row
 * into an item that reads the columns by position, so the select list order and
 * TurnoverOnArticleInvoiceItem.Child_Fetch must stay in step. Id list filters go into the SQL as
 * text only after ToIdList has reduced them to integers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [Serializable]
    public class TurnoverOnArticleInvoiceList : DisposableBusinessListBase<TurnoverOnArticleInvoiceList, TurnoverOnArticleInvoiceItem>
    {
        #region Factory Methods

        public static TurnoverOnArticleInvoiceList GetList(TurnoverOnArticleGetListCriteria criteria)
        {
            return DataPortal.Fetch<TurnoverOnArticleInvoiceList>(criteria);
        }

        #endregion Factory Methods

        #region Data Access

        /// <summary>
        /// The using blocks dispose the connection and the command, and the reader is closed before
        /// either of them.
        /// </summary>
        private void DataPortal_Fetch(TurnoverOnArticleGetListCriteria criteria)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    StringBuilder sql = new StringBuilder();
                    // The base query sums quantity, buying amount and discounted selling amount
                    // for each article variant and base quantity, over invoices whose DateInsert
                    // falls in the range. The buying amount of a position is price times currency
                    // factor times quantity over base quantity, e.g. 2 * 1.1 * 50 / 10 = 11. The
                    // selling discount is subtracted as an absolute value when DiscountType is
                    // 'false' (10 - 2 = 8) and as a percentage otherwise (10 - 10*20/100 = 8),
                    // then scaled the same way. Positions with a selling price of 0 add 0.
                    sql.Append(@"
SELECT 
	[InvoicePosition].[ArticleId],
	SUM([InvoicePosition].[QuantityAmount]),
	MAX([InvoicePosition].[QuantityUnit]),
	SUM(([InvoicePosition].[BuyingPricePosition] * [InvoicePosition].[SupplierCurrencyFactor]) * ([InvoicePosition].[QuantityAmount] / [InvoicePosition].[BuyingPriceBaseQuantityAmount])) AS BuyingPricePosition,
	[InvoicePosition].[ColorId],
	[InvoicePosition].[SizeId],
	[InvoicePosition].[LinkArticleColorSizeId],
	[ArticleLanguage].[Value] AS ArticleName,
	MAX([SellingRelay].[Price]) AS RootSellingPriceForOnePiece,
	MAX([BuyingRelay].[Price]) AS RootBuyingPriceForOnePiece,
	SUM((CASE 
		WHEN [InvoicePosition].[SellingPricePosition] <> 0
		THEN
			CASE 
				WHEN [InvoicePosition].[DiscountType] = 'false'
				THEN
					[InvoicePosition].[SellingPricePosition] - [InvoicePosition].[DiscountValue]
				ELSE
					(((([InvoicePosition].[SellingPricePosition] * [InvoicePosition].[DiscountValue])/100)*-1) + [InvoicePosition].[SellingPricePosition])
			END
		ELSE
			0
	END) * [InvoicePosition].[QuantityAmount] / [InvoicePosition].[SellingPriceBaseQuantityAmount]) AS SellingPricePosition,
	[InvoicePosition].[SellingPriceBaseQuantityAmount],
	[InvoicePosition].[SellingPriceBaseQuantityUnit],
	[InvoicePosition].[ArticleNumber],
	[InvoicePosition].[MyArticleNumber],
	[InvoicePosition].[SupplierName],
	[InvoicePosition].[SalePercent]
FROM 
	[Invoice] 
	INNER JOIN [InvoicePosition] 
		ON
				[Invoice].[InvoiceId] = [InvoicePosition].[InvoiceId]
	LEFT OUTER JOIN [ArticleLanguage]
		ON
				[ArticleLanguage].[ArticleId] = [InvoicePosition].[ArticleId]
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
				[InvoicePosition].[LinkArticleColorSizeId] = [SellingRelay].[TargetId]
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
				[InvoicePosition].[LinkArticleColorSizeId] = [BuyingRelay].[TargetId]
	INNER JOIN [IndentPosition] 
		ON
			[InvoicePosition].[IndentPositionId] = [IndentPosition].[IndentPositionId]
	INNER JOIN [Indent] 
		ON 
			[IndentPosition].[IndentId] = [Indent].[IndentId]
WHERE
	[Invoice].[DateInsert] BETWEEN @startdate AND @enddate");

                    // The search text is wrapped in % so that LIKE matches it anywhere in the
                    // article name, either article number or the supplier name.
                    if (!string.IsNullOrEmpty(criteria.SearchString))
                    {
                        sql.Append(@"
	AND (
		[ArticleLanguage].[Value] LIKE @searchText OR 
		[InvoicePosition].[ArticleNumber] LIKE @searchText OR 
		[InvoicePosition].[MyArticleNumber] LIKE @searchText OR 
		[InvoicePosition].[SupplierName] LIKE @searchText
	)");
                        cmd.Parameters.Add("searchText", SqlType.VarChar).Value = string.Format("%{0}%", criteria.SearchString);
                    }

                    // Each id filter below takes a comma-separated string, and ToIdList replaces
                    // the placeholder with the parsed numbers. All active filters are combined
                    // with AND, so a row must satisfy every one of them.
                    if (!string.IsNullOrEmpty(criteria.IndentCategories))
                    {
                        sql.Append(@"
	AND (
		[Indent].[IndentCategoriesId] IN (CategorieIdReplaceString)
	)".Replace("CategorieIdReplaceString", ToIdList(criteria.IndentCategories)));
                    }

                    // Keeps only invoices whose customer is linked to at least one of the given
                    // signs.
                    if (!string.IsNullOrEmpty(criteria.CustomerSigns))
                    {
                        sql.Append(@"
	AND (
		[Invoice].[CustomerId] IN 
		(
			SELECT [LinkCustomerCustomerSign].[CustomerId] 
			FROM [LinkCustomerCustomerSign] 
			WHERE [LinkCustomerCustomerSign].[CustomerSignId] IN (CustomerSignIdReplaceString)
		))".Replace("CustomerSignIdReplaceString", ToIdList(criteria.CustomerSigns)));
                    }

                    if (!string.IsNullOrEmpty(criteria.CustomerAdditionalSigns))
                    {
                        sql.Append(@"
	AND (
			[Invoice].[CustomerId] IN 
			(
				SELECT [LinkSecondaryCustomerSign].[CustomerId] 
				FROM [LinkSecondaryCustomerSign] 
				WHERE [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] IN (AdditionalCustomerSignIdReplaceString)
			)
		)".Replace("AdditionalCustomerSignIdReplaceString", ToIdList(criteria.CustomerAdditionalSigns)));
                    }

                    if (!string.IsNullOrEmpty(criteria.CustomerSelectableInfos))
                    {
                        sql.Append(@"
	AND (
			[Invoice].[CustomerId] IN 
			(
				SELECT [LinkCustomerSelectableInfo].[CustomerId] 
				FROM [LinkCustomerSelectableInfo] 
				WHERE [LinkCustomerSelectableInfo].[CustomerSelectableInfoId] IN (LinkCustomerSelectableInfoIdReplaceString)
			)
		)".Replace("LinkCustomerSelectableInfoIdReplaceString", ToIdList(criteria.CustomerSelectableInfos)));
                    }

                    if (!string.IsNullOrEmpty(criteria.ArticleGroups))
                    {
                        sql.Append(@"
	AND (
			[InvoicePosition].[ArticleId] IN 
			(
				SELECT [Article_ProductGroup].[ArticleId] 
				FROM [Article_ProductGroup] 
				WHERE [Article_ProductGroup].[ProductGroupId] IN (ProductGroupIdReplaceString)
			)
		)".Replace("ProductGroupIdReplaceString", ToIdList(criteria.ArticleGroups)));
                    }

                    // The query also groups on the buying base quantity, which is not selected.
                    // One article variant can therefore yield several rows when its positions
                    // differ in base quantity, and the quantity unit is taken as MAX within each
                    // group.
                    sql.Append(@"
GROUP BY
	[InvoicePosition].[ArticleId],
	[InvoicePosition].[ColorId],
	[InvoicePosition].[SizeId],
	[InvoicePosition].[LinkArticleColorSizeId],
	[ArticleLanguage].[Value],
	[InvoicePosition].[SellingPriceBaseQuantityAmount],
	[InvoicePosition].[SellingPriceBaseQuantityUnit],
	[InvoicePosition].[ArticleNumber],
	[InvoicePosition].[MyArticleNumber],
	[InvoicePosition].[SupplierName],
	[InvoicePosition].[SalePercent],
	[InvoicePosition].[BuyingPriceBaseQuantityAmount],
	[InvoicePosition].[BuyingPriceBaseQuantityUnit]");

                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = sql.ToString();

                    // Start is cut to midnight and end is moved to one second before the following
                    // midnight, so BETWEEN covers the whole end day.
                    cmd.Parameters.Add("startdate", SqlType.DateTime).Value = criteria.StartDate.Date;
                    cmd.Parameters.Add("enddate", SqlType.DateTime).Value = criteria.EndDate.Date.AddDays(1).AddSeconds(-1);

                    // Selects the language of the ArticleLanguage row of type 1, which supplies
                    // the article name and is searched by the text filter.
                    cmd.Parameters.Add("Language", SqlType.VarChar, 15).Value = criteria.Language;

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the parts that parse as 64-bit integers and writes them back in invariant
        /// form, e.g. " 5, x,7" becomes "5,7".
        /// </summary>
        private static string ToIdList(string ids)
        {
            var parsed = new List<string>();
            foreach (var part in ids.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    parsed.Add(id.ToString(CultureInfo.InvariantCulture));
                }
            }
            // If nothing parses, the result is NULL. IN (NULL) matches no row, so an unusable
            // filter excludes everything instead of being ignored.
            return parsed.Count > 0 ? string.Join(",", parsed) : "NULL";
        }

        private void Fetch(SafeDataReader dr)
        {
            // List change events are switched off while adding, so bound views get no notification
            // per row, and they are switched back on after the last row.
            this.RaiseListChangedEvents = false;

            while (dr.Read())
            {
                this.Add(TurnoverOnArticleInvoiceItem.FetchObject(dr));
            }
            this.RaiseListChangedEvents = true;
        }

        #endregion Data Access
    }
}
