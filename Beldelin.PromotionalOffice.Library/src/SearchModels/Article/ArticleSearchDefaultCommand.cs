/*
 * Builds and runs one parameterized article search query from an ArticleSearchArgument, an
 * optional list of article IDs and a language, and returns the rows as an ArticleSearchResultList.
 * Execute is the entry point. On the client it sends the command through the CSLA data portal;
 * elsewhere it calls DataPortal_Execute in place. Either way the result is read from the
 * searchResult field of the command that ran. DataPortal_Execute collects WHERE fragments in a
 * StringBuilder through AppendToBuilderWithAndIfNotEmpty and adds the matching SQL parameters to
 * the same command. It then appends those fragments after a fixed SELECT whose joins pick one
 * price tier per article, while CreateIdString and SanitizeIdString turn ID lists into
 * comma-separated numbers for IN clauses.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Serialization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchCommand;
using System.Data;
using System.Text;
using Csla.Data;
using Devart.Data.SqlServer;

#endregion

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    [Serializable]
    class ArticleSearchDefaultCommand : POCommandBase<ArticleSearchDefaultCommand>
    {
        /// <summary>
        /// Filter, restriction, search text and advanced options that drive every condition built
        /// in DataPortal_Execute.
        /// </summary>
        private readonly ArticleSearchArgument searchArgument;
        /// <summary>
        /// Optional preselected article IDs; when null or empty no ID condition is added, otherwise
        /// results are limited to these IDs.
        /// </summary>
        private readonly List<long> articleIds;
        /// <summary>
        /// Filled by DataPortal_Execute and read by Execute after the run; it stays null until the
        /// query has executed.
        /// </summary>
        private ArticleSearchResultList searchResult;
        /// <summary>
        /// Chooses which localized name view the query joins, see the language switch in
        /// DataPortal_Execute.
        /// </summary>
        private readonly Language _language;
        /// <summary>
        /// Private, so instances are made only inside this class, as Execute does.
        /// </summary>
        private ArticleSearchDefaultCommand(ArticleSearchArgument searchArgument, List<long> articleIds, Language language)
        {
            this.searchArgument = searchArgument;
            this.articleIds = articleIds;
            _language = language;
        }

        internal static ArticleSearchResultList Execute(ArticleSearchArgument arg, List<long> articleIds, Language language)
        {
            ArticleSearchDefaultCommand ArticleSearchDefaultCommand = new ArticleSearchDefaultCommand(arg, articleIds, language);
            // On the client the command is serialized to the data portal; otherwise the query runs
            // directly in this process.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                try
                {
                    // The data portal hands back the executed command, which may be a different
                    // instance, so the variable is replaced to read searchResult from the one that
                    // ran; a DataPortalException is unwrapped so callers see the inner business
                    // exception.
                    ArticleSearchDefaultCommand = DataPortal.Execute(ArticleSearchDefaultCommand);
                }
                catch (DataPortalException ex)
                { throw ex.BusinessException; }
            else
                ArticleSearchDefaultCommand.DataPortal_Execute();
            return ArticleSearchDefaultCommand.searchResult;
        }

        protected override void DataPortal_Execute()
        {
            SqlCommand command;
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            using (command = cm.CreateCommand())
            {
                // Collects only WHERE fragments; they are joined with AND and later appended to
                // the fixed WHERE of the main query.
                StringBuilder sb = new StringBuilder();
                string action;
                // Each specific filter adds its own condition and then jumps with goto case to the
                // All branch, since C# has no fall-through, so every filter also gets the
                // active-state condition. Example: OnlyPackets with ShowOnlyActivArticles yields
                // HasSubArticle = 1 AND IsActive = 1.
                switch (searchArgument.SelectedFilter.FilterName)
                {
                    case "ArticleFilterOption_OnlySimpleArticles":
                        // Simple articles are those with none of the four flags set, so one
                        // fragment tests all four at once.
                        action = @"
    [ArticleListView_Part1].[HasSubArticle] = 0
AND
	[ArticleListView_Part1].[IsExpense] = 0
AND
	[ArticleListView_Part1].[IsBetterment] = 0
AND
	[ArticleListView_Part1].[IsProductionArticle] = 0";
                        AppendToBuilderWithAndIfNotEmpty(sb, action);
                        goto case "ArticleFilterOption_All";

                    case "ArticleFilterOption_OnlyBetterments":
                        AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[IsBetterment] = 1");
                        goto case "ArticleFilterOption_All";

                    case "ArticleFilterOption_OnlyPackets":
                        AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[HasSubArticle] = 1");
                        goto case "ArticleFilterOption_All";

                    case "ArticleFilterOption_OnlyExpenses":
                        AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[IsExpense] = 1");
                        goto case "ArticleFilterOption_All";
                    case "ArticleFilterOption_OnlyProductionArticles":
                        AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[IsProductionArticle] = 1");
                        goto case "ArticleFilterOption_All";

                    default:
                        // Should actually never be reached
                        // This is sort of a 2nd fail save
                        // This avoids hazardous results when new filteroptions would have not been implemented into this place of the code
                        throw new NotImplementedException(string.Format("Filter {0} is not Implementet", searchArgument.SelectedFilter.FilterName));

                    case "ArticleFilterOption_All":
                    // PromotionalContent adds no flag condition of its own and only gets the
                    // active-state handling shared with All.
                    case "ArticleFilterOption_PromotionalContent":
                        // ShowAllArticles and any unlisted value add no IsActive condition.
                        switch (searchArgument.AdvancedSearchOption.ShowActivArticleSelection)
                        {
                            case ShowActivArticleSelectionEnum.ShowOnlyActivArticles:
                                AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[IsActive] = 1");
                                break;

                            case ShowActivArticleSelectionEnum.ShowOnlyNonActivArticles:
                                AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[IsActive] = 0");
                                break;

                            case ShowActivArticleSelectionEnum.ShowAllArticles:
                                // do nothing
                                break;

                            default:
                                break;
                        }
                        break;
                }
                // Price bounds are passed as parameters and compare against the joined
                // SellingPrice tier, so they test the price valid for PriceQuantity; either bound
                // may be set alone.
                if (searchArgument.AdvancedSearchOption.MinimumPrice != null)
                {
                    AppendToBuilderWithAndIfNotEmpty(sb, "[SellingPrice].[Price] >= @MinimumPrice");
                    command.Parameters.AddWithValue("@MinimumPrice", searchArgument.AdvancedSearchOption.MinimumPrice.Value);
                }
                if (searchArgument.AdvancedSearchOption.MaximumPrice != null)
                {
                    AppendToBuilderWithAndIfNotEmpty(sb, "[SellingPrice].[Price] <= @MaximumPrice");
                    command.Parameters.AddWithValue("@MaximumPrice", searchArgument.AdvancedSearchOption.MaximumPrice.Value);
                }
                // IDs are longs, so formatting them into the IN list yields only digits and
                // commas; an empty list adds no condition rather than an empty IN ().
                if (this.articleIds != null
                    && this.articleIds.Count > 0)
                {
                    var sArticleIds = CreateIdString(this.articleIds);
                    AppendToBuilderWithAndIfNotEmpty(sb, string.Format("[ArticleListView_Part1].[ArticleId] IN ({0})", sArticleIds));
                }
                // An empty RestrictionType adds nothing; a null one matches no case and reaches
                // the default, which throws like any unknown type.
                switch (searchArgument.Restriction.RestrictionType)
                {
                    // Adds nothing when RestrictionValue is empty. Otherwise it keeps betterments
                    // linked to every article in the given list, or any article when none of those
                    // articles has a betterment link, and then also requires an active supplier.
                    case "SearchForUseInTenderOrIndentAsBetterment":
                        if (!string.IsNullOrEmpty(searchArgument.Restriction.RestrictionValue))
                        {
                            // Example: for IDs 5,7 the inner count is 2, so a betterment with link
                            // rows to both 5 and 7 counts 2 and passes, while one linked only to 5
                            // counts 1 and is dropped. The outer parentheses keep the OR from
                            // escaping the AND chain.
                            action =
                                string.Format(
                                    @"
(
    [ArticleListView_Part1].[ArticleId] IN 
    (
        SELECT DISTINCT [BettermentId] 
        FROM [LinkForBettermentRestriction] WITH(NOLOCK)
        WHERE [LinkForBettermentRestriction].[ArticleId] IN ({0})
        GROUP BY [LinkForBettermentRestriction].[BettermentId] 
        HAVING count(*) = 
        (
            SELECT count(DISTINCT [LinkForBettermentRestriction].[ArticleId]) FROM [LinkForBettermentRestriction] WITH(NOLOCK) WHERE [LinkForBettermentRestriction].[ArticleId] IN ({0})
        )
    )
    OR
    NOT EXISTS (SELECT distinct [ArticleId] FROM [LinkForBettermentRestriction] WITH(NOLOCK) WHERE [LinkForBettermentRestriction].[ArticleId] IN ({0}))
)", SanitizeIdString(searchArgument.Restriction.RestrictionValue));
                            AppendToBuilderWithAndIfNotEmpty(sb, action);
                            AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[SupplierIsActiv] = 1");
                        }

                        break;

                    case "Supplier":
                        AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[SupplierId] = @SupplierId");
                        // RestrictionValue is passed as the parameter value in its string form.
                        command.Parameters.AddWithValue("@SupplierId", searchArgument.Restriction.RestrictionValue);
                        break;

                    case "ArticleSearchForTenderOrIndentPosition":
                        AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[SupplierIsActiv] = 1");
                        AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[IsBetterment] = 0");
                        break;

                    case "ArticleSearchForAutomaticLink":
                        AppendToBuilderWithAndIfNotEmpty(sb, "[ArticleListView_Part1].[IsProductionArticle] = 0");
                        break;

                    case "ArticleIdString":
                        // Unlike the articleIds field, this list arrives as text, so
                        // SanitizeIdString keeps only entries that parse as long before they are
                        // placed in the SQL.
                        action = string.Format("[ArticleListView_Part1].[ArticleId] IN ({0})", SanitizeIdString(searchArgument.Restriction.RestrictionValue));
                        AppendToBuilderWithAndIfNotEmpty(sb, action);
                        break;

                    case "":
                        break;

                    default:
                        // Should actually never be reached
                        // This is sort of a 2nd fail save
                        // This avoids hazardous results when new filteroptions would have not been implemented into this place of the code
                        throw new NotImplementedException(string.Format("Restriction {0} is not Implementet", searchArgument.Restriction.RestrictionType));
                }
                // The search text is matched as a substring against article numbers, supplier name
                // and both localized names; the OR group is parenthesized because it is joined to
                // the other fragments with AND.
                if (!string.IsNullOrEmpty(searchArgument.SearchString))
                {
                    #region txt 
                    action =
    @"
(
		[ArticleListView_Part1].[ArticleNumber] LIKE @SearchString
	OR
		[ArticleListView_Part1].[MyArticleNumber] LIKE @SearchString
	OR
		[ArticleListView_Part1].[SupplierName] LIKE @SearchString
	OR
		[al1].[Value] LIKE @SearchString --OR CONTAINS ([al1].[Value], @SearchString2)
	OR
		[al2].[Value] LIKE @SearchString --OR CONTAINS ([al2].[Value], @SearchString2)
	--OR
		--[ArticleListView_Part1].[ArticleId] IN (SELECT [ArticleId] FROM [LinkArticleColorSize] WITH(NOLOCK) WHERE [EanCode] LIKE @SearchString)
)";
                    #endregion
                    AppendToBuilderWithAndIfNotEmpty(sb, action);
                    // Wrapping in % makes LIKE match anywhere, e.g. 'pen' becomes '%pen%'; any %
                    // or _ in the user's text still acts as a wildcard.
                    var searchString = string.Format("%{0}%", searchArgument.SearchString);
                    command.Parameters.AddWithValue("@SearchString", searchString);

                    var searchString2 = string.Format("FORMSOF(INFLECTIONAL, \"{0}\")", searchArgument.SearchString);
                    command.Parameters.AddWithValue("@SearchString2", searchString2);
                }

                string viewPart2;
                
                // A table name cannot be a SQL parameter, so the view name is built from a fixed
                // set of language codes; any other language, such as 'it', falls back to the
                // English view.
                switch ((string)_language)
                {
                    case "en":
                    case "fr":
                    case "nl":
                    case "de":
                        viewPart2 = string.Format("ArticleListView_Part2_{0}", _language);
                        break;
                    default:
                        viewPart2 = "ArticleListView_Part2_en";
                        break;
                }
                

                // The fixed query joins the al1 and al2 name rows and the selling and buying price
                // tiers of one color/size link, then keeps only the highest tier whose quantity
                // does not exceed @Quantity.
                StringBuilder query = new StringBuilder();

                // Example: selling tiers at quantities 1, 100 and 500 with @Quantity 250 means
                // tiers 1 and 100 qualify. Tier 1 finds tier 100 as SellingPrice2 and is dropped,
                // while tier 100 finds nothing and stays; buying prices use the same pattern.
                query.AppendLine(@"
SELECT 
	 [ArticleListView_Part1].[ArticleId]
	,[ArticleListView_Part1].[ArticleNumber]
	,[ArticleListView_Part1].[MyArticleNumber]
	,[ArticleListView_Part1].[SupplierName]
	,[ArticleListView_Part1].[SupplierId]
	,[ArticleListView_Part1].[SupplierIsActiv]
	,[ArticleListView_Part1].[IsBetterment]
	,[ArticleListView_Part1].[ArticleDate]
	,[ArticleListView_Part1].[HasSubArticle]
	,[ArticleListView_Part1].[IsInUse]
	,[ArticleListView_Part1].[ImportSourceId]
	,[ArticleListView_Part1].[IsExpense]
	,[ArticleListView_Part1].[IsActive]
	,[ArticleListView_Part1].[StockType]
	,[ArticleListView_Part1].[IsProductionArticle]
	,[ArticleListView_Part1].[ArticleUpdateDate]
	,[al1].[Value] as ArticleName1
	,[al2].[Value] AS ArticleName2
	,[SellingPrice].[Price] AS SellingPrice
	,[BuyingPrice].[Price] AS BuyingPrice
	,[Currency].[BuyingFactor] AS BuyingPriceFactor
	,[ArticleListView_Part1].[SellingPriceBaseQuantityAmount]
	,[ArticleListView_Part1].[SellingPriceBaseQuantityUnit]
	,[SellingPrice].[CurrencyId]
	,[BuyingPrice].[CurrencyId]
	,[ArticleListView_Part1].[ProductIdentifier]
FROM
	[ArticleListView_Part1] WITH (NOLOCK)
		LEFT OUTER JOIN [" + viewPart2 + @"] AS al1 WITH (NOLOCK)
			ON
					[al1].[ArticleId] = [ArticleListView_Part1].[ArticleId] 
				AND
					[al1].[ArticleLanguageTypeId] = 1 
		LEFT OUTER JOIN [" + viewPart2 + @"] AS al2 WITH (NOLOCK)
			ON
					[al2].[ArticleId] = [ArticleListView_Part1].[ArticleId] 
				AND
					[al2].[ArticleLanguageTypeId] = 2 
		LEFT OUTER JOIN [LinkArticleColorSize] AS lacs WITH (NOLOCK)
			ON
					[ArticleListView_Part1].[ArticleId] = [lacs].[ArticleId]
				AND
					[lacs].[ColorId] = @ColorId
				AND
					[lacs].[SizeId] = @SizeId
				AND 
					[lacs].[HandleLacs] = 0
		LEFT OUTER JOIN [Relay] AS SellingPrice WITH (NOLOCK)
			ON 
					[SellingPrice].[TargetId] = [lacs].[LinkArticleColorSizeId]
				AND
					[SellingPrice].[IsSellingRelay] = 1
				AND 
					[SellingPrice].[Quantity] <= @Quantity
		LEFT OUTER JOIN [Relay] AS SellingPrice2 WITH (NOLOCK)
			ON
					[SellingPrice2].[TargetId] = [lacs].[LinkArticleColorSizeId]
				AND
					[SellingPrice2].[IsSellingRelay] = 1
				AND 
					[SellingPrice2].[Quantity] <= @Quantity
				AND 
					[SellingPrice].[Quantity] < [SellingPrice2].[Quantity]
					
					
		LEFT OUTER JOIN [Relay] AS BuyingPrice WITH (NOLOCK)
			ON 
					[BuyingPrice].[TargetId] = [lacs].[LinkArticleColorSizeId]
				AND
					[BuyingPrice].[IsSellingRelay] = 0
				AND 
					[BuyingPrice].[Quantity] <= @Quantity
		LEFT OUTER JOIN [Relay] AS BuyingPrice2 WITH (NOLOCK)
			ON
					[BuyingPrice2].[TargetId] = [lacs].[LinkArticleColorSizeId]
				AND
					[BuyingPrice2].[IsSellingRelay] = 0
				AND 
					[BuyingPrice2].[Quantity] <= @Quantity
				AND 
					[BuyingPrice].[Quantity] < [BuyingPrice2].[Quantity]
		LEFT OUTER JOIN [Currency] WITH (NOLOCK)
		    ON [BuyingPrice].[CurrencyId] = [Currency].[CurrencyId]
WHERE
	[SellingPrice2].[RelayId] IS NULL AND [BuyingPrice2].[RelayId] IS NULL");

                
                // These three parameters are referenced by the fixed query, so they are added on
                // every run, even when no optional condition applies.
                command.Parameters.AddWithValue("@Quantity", searchArgument.AdvancedSearchOption.PriceQuantity);
                // Without a ColorId or SizeId the value 1 is used, so the join always compares
                // against a value.
                command.Parameters.AddWithValue("@ColorId", searchArgument.AdvancedSearchOption.ColorId.HasValue ? (object)searchArgument.AdvancedSearchOption.ColorId.Value : (object)1);
                command.Parameters.AddWithValue("@SizeId", searchArgument.AdvancedSearchOption.SizeId.HasValue ? (object)searchArgument.AdvancedSearchOption.SizeId.Value : (object)1);

                // The fixed WHERE already has a condition, so fragments are attached with a
                // leading AND only when at least one exists.
                if (sb.Length > 0)
                {
                    query.AppendFormat(" AND {0}", sb);
                }

                command.CommandText = query.ToString();
                command.CommandType = CommandType.Text;

                // Runs while the connection manager and command are still open, since both are
                // disposed when the using blocks end.
                searchResult = ArticleSearchResultList.CreateFromSearch(command);
            }
        }

        /// <summary>
        /// Joins IDs with commas and no spaces, e.g. 3, 14, 15 becomes '3,14,15'; an empty sequence
        /// gives an empty string.
        /// </summary>
        static string CreateIdString(IEnumerable<long> articleIds)
        {
            var sb = new StringBuilder();
            foreach (var articleId in articleIds)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                sb.Append(articleId);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits on commas, trims each part and drops anything that does not parse as long, e.g. '
        /// 12, x,7' becomes '12,7'; null or empty input gives an empty string.
        /// </summary>
        static string SanitizeIdString(string idString)
        {
            var ids = new List<long>();
            if (!string.IsNullOrEmpty(idString))
            {
                foreach (var part in idString.Split(','))
                {
                    long id;
                    if (long.TryParse(part.Trim(), out id))
                    {
                        ids.Add(id);
                    }
                }
            }
            return CreateIdString(ids);
        }

        /// <summary>
        /// Puts an AND line between fragments but not before the first, so no leading AND appears
        /// and the call order decides the order of conditions.
        /// </summary>
        static void AppendToBuilderWithAndIfNotEmpty(StringBuilder stringBuilder, string text)
        {
            if (stringBuilder.Length > 0)
            {
                stringBuilder.AppendLine(" AND ");
            }
            stringBuilder.AppendLine(text);
        }
    }
}
