using System;
using System.Collections.Generic;
using System.Globalization;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using System.Text;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [System.Serializable]
    public class TurnoverOnArticleIndentList :
        DisposableBusinessListBase<TurnoverOnArticleIndentList, TurnoverOnArticleIndentItem>
    {
        #region Factory Methods

        /// <summary>
        /// Provides list of Articles that were sold by the indents found.
        /// </summary>
        /// <param name="criteria">Contains query restrictions</param>
        /// <returns>An initialized TurnoverOnArticleIndentList list</returns>
        public static TurnoverOnArticleIndentList GetList(TurnoverOnArticleGetListCriteria criteria)
        {
            return DataPortal.Fetch<TurnoverOnArticleIndentList>(criteria); ;
        }
        #endregion

        #region Data Access

        /// <summary>
        /// Gets a list of all TurnoverArticleIndentItems found based on the criteria provided.
        /// </summary>
        /// <param name="criteria">Contains the query restrictions</param>
        private void DataPortal_Fetch(TurnoverOnArticleGetListCriteria criteria)
        {
            using (var ctx = Database.GetConnectionManager()) //Initializes the connection and CommandObjekt
            using (var cmd = ctx.CreateCommand())
            {

                var sb = new StringBuilder();
                // Prices come only from master data entries with quantity 1, which makes them
                // per-piece prices. If several entries match, MAX picks one of them per variant
                // before the join, so the rows are not multiplied. A DiscountType of false means
                // the discount is an absolute amount per base quantity; otherwise it is a
                // percentage. A position with a selling price of 0 contributes 0.
                sb.Append(@"
SELECT 
	[IndentPosition].[ArticleId],
	SUM([IndentPosition].[QuantityAmount]),
	MAX([IndentPosition].[QuantityUnit]),
	SUM(([IndentPosition].[BuyingPricePosition] * [IndentPosition].[SupplierCurrencyFactor]) * ([IndentPosition].[QuantityAmount] / [IndentPosition].[BuyingPriceBaseQuantityAmount])) AS BuyingPricePosition,
	[IndentPosition].[ColorId],
	[IndentPosition].[SizeId],
	[IndentPosition].[LinkArticleColorSizeId],
	[ArticleLanguage].[Value] AS ArticleName,
	MAX([SellingRelay].[Price]) AS RootSellingPriceForOnePiece,
	MAX([BuyingRelay].[Price]) AS RootBuyingPriceForOnePiece,
	SUM((CASE 
		WHEN [IndentPosition].[SellingPricePosition] <> 0
		THEN
			CASE 
				WHEN [IndentPosition].[DiscountType] = 'false'
				THEN
					[IndentPosition].[SellingPricePosition] - [IndentPosition].[DiscountValue]
				ELSE
					(((([IndentPosition].[SellingPricePosition] * [IndentPosition].[DiscountValue])/100)*-1) + [IndentPosition].[SellingPricePosition])
			END
		ELSE
			0
	END) * [IndentPosition].[QuantityAmount] / [IndentPosition].[SellingPriceBaseQuantityAmount]) AS SellingPricePosition,
	[IndentPosition].[SellingPriceBaseQuantityAmount],
	[IndentPosition].[SellingPriceBaseQuantityUnit],
	[IndentPosition].[ArticleNumber],
	[IndentPosition].[MyArticleNumber],
	[IndentPosition].[SupplierName],
	[IndentPosition].[SalePercent]
FROM 
	[Indent] 
	INNER JOIN [IndentPosition] 
		ON
				[Indent].[IndentId] = [IndentPosition].[IndentId]
	LEFT OUTER JOIN [ArticleLanguage]
		ON
				[ArticleLanguage].[ArticleId] = [IndentPosition].[ArticleId]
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
				[IndentPosition].[LinkArticleColorSizeId] = [SellingRelay].[TargetId]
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
				[IndentPosition].[LinkArticleColorSizeId] = [BuyingRelay].[TargetId]
WHERE
	[Indent].[DateInsert] BETWEEN @startdate AND @enddate AND
	[Indent].[IsDeleted] = 0 AND
	[Indent].[IndentSuccessor] = 0");

                //Criteria-------------------------------------
                if (!string.IsNullOrEmpty(@criteria.SearchString))
                {
                    // A variant counts as a match when the search text occurs anywhere in its
                    // name, article number, own article number or supplier name.
                    sb.Append(@"
	AND (
		[ArticleLanguage].[Value] LIKE @searchText OR 
		[IndentPosition].[ArticleNumber] LIKE @searchText OR 
		[IndentPosition].[MyArticleNumber] LIKE @searchText OR 
		[IndentPosition].[SupplierName] LIKE @searchText
	)");
                    // The text is wrapped in % so that LIKE matches it as a substring.
                    cmd.Parameters.Add("searchText", Devart.Data.SqlServer.SqlType.VarChar).Value = string.Format("%{0}%", criteria.@SearchString);
                }
                //-If the indents are to be restricted by indent categories
                if (!string.IsNullOrEmpty(criteria.IndentCategories))
                {
                    // The id list is inserted directly into the SQL text, so it first passes
                    // through ToIdList, which keeps only numeric values.
                    sb.Append(@"
	AND (
		[Indent].[IndentCategoriesId] IN (CategorieIdReplaceString)
	)".Replace("CategorieIdReplaceString", ToIdList(criteria.IndentCategories)));
                }
                //-If the customer is to be restricted by client categories
                if (!string.IsNullOrEmpty(criteria.CustomerSigns))
                {
                    // Restricts results to customers that have at least one of the given customer
                    // signs.
                    sb.Append(@"
	AND (
		    [Indent].[CustomerId] IN 
		    (
			    SELECT [LinkCustomerCustomerSign].[CustomerId] 
			    FROM [LinkCustomerCustomerSign] 
			    WHERE [LinkCustomerCustomerSign].[CustomerSignId] IN (CustomerSignIdReplaceString)
		    )
        )".Replace("CustomerSignIdReplaceString", ToIdList(criteria.CustomerSigns)));

                }
                //-If the customer is to be restricted by client categories
                if (!string.IsNullOrEmpty(criteria.CustomerAdditionalSigns))
                {
                    sb.Append(@"
	AND (
			[Indent].[CustomerId] IN 
			(
				SELECT [LinkSecondaryCustomerSign].[CustomerId] 
				FROM [LinkSecondaryCustomerSign] 
				WHERE [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] IN (AdditionalCustomerSignIdReplaceString)
			)
		)".Replace("AdditionalCustomerSignIdReplaceString", ToIdList(criteria.CustomerAdditionalSigns)));
                }
                //-If the customer is to be restricted by client categories
                if (!string.IsNullOrEmpty(criteria.CustomerSelectableInfos))
                {
                    sb.Append(@"
	AND (
			[Indent].[CustomerId] IN 
			(
				SELECT [LinkCustomerSelectableInfo].[CustomerId] 
				FROM [LinkCustomerSelectableInfo] 
				WHERE [LinkCustomerSelectableInfo].[CustomerSelectableInfoId] IN (LinkCustomerSelectableInfoIdReplaceString)
			)
		)".Replace("LinkCustomerSelectableInfoIdReplaceString", ToIdList(criteria.CustomerSelectableInfos)));
                }
                //-If articles are groped by productgroup
                if (!string.IsNullOrEmpty(criteria.ArticleGroups))
                {
                    // Keeps only articles that belong to at least one of the given product groups.
                    sb.Append(@"
	AND (
			[IndentPosition].[ArticleId] IN 
			(
				SELECT [Article_ProductGroup].[ArticleId] 
				FROM [Article_ProductGroup] 
				WHERE [Article_ProductGroup].[ProductGroupId] IN (ProductGroupIdReplaceString)
			)
		)".Replace("ProductGroupIdReplaceString", ToIdList(criteria.ArticleGroups)));
                }
                //Criteria-------------------------------------





                sb.Append(@"
GROUP BY
	[IndentPosition].[ArticleId],
	[IndentPosition].[ColorId],
	[IndentPosition].[SizeId],
	[IndentPosition].[LinkArticleColorSizeId],
	[ArticleLanguage].[Value],
	[IndentPosition].[SellingPriceBaseQuantityAmount],
	[IndentPosition].[SellingPriceBaseQuantityUnit],
	[IndentPosition].[ArticleNumber],
	[IndentPosition].[MyArticleNumber],
	[IndentPosition].[SupplierName],
	[IndentPosition].[SalePercent],
	[IndentPosition].[BuyingPriceBaseQuantityAmount],
	[IndentPosition].[BuyingPriceBaseQuantityUnit]");


                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = sb.ToString();

                // start date
                cmd.Parameters.Add("startdate", Devart.Data.SqlServer.SqlType.DateTime).Value = criteria.StartDate.Date;

                // end date
                cmd.Parameters.Add("enddate", Devart.Data.SqlServer.SqlType.DateTime).Value = criteria.EndDate.Date.AddDays(1.0).AddSeconds(-1.0);

                // Language
                cmd.Parameters.Add("Language", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = criteria.Language;



                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    this.Fetch(dr);
                }
            }
        }

        /// <summary>
        /// Turns a comma separated list of ids into a list that contains only numeric ids.
        /// </summary>
        /// <param name="ids">comma separated ids</param>
        private static string ToIdList(string ids)
        {
            var result = new List<string>();
            foreach (var part in ids.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    result.Add(id.ToString(CultureInfo.InvariantCulture));
            }

            // When no part is valid, the result is NULL. IN (NULL) matches no row, so that filter
            // returns nothing instead of producing invalid SQL.
            return result.Count > 0 ? string.Join(",", result) : "NULL";
        }


        /// <summary>
        /// Creates a list of TurnoverArticleIndentItems from the datareader.
        /// </summary>
        /// <param name="dr">datareader we populate from</param>
        private void Fetch(SafeDataReader dr)
        {
            // List change events are turned off while the list is filled, so that listeners are
            // not notified once for every row added.
            this.RaiseListChangedEvents = false;

            while (dr.Read())
                this.Add(TurnoverOnArticleIndentItem.FetchObject(dr));

            this.RaiseListChangedEvents = true;
        }

        #endregion
    }
}
