/*
 * Builds and runs the default order search as one SQL SELECT over the OrderListView view. Its
 * WHERE clause is assembled from the argument's filter name, an optional restriction and an
 * optional free-text term. Execute creates the command and either sends it through the CSLA data
 * portal (at the client location) or calls DataPortal_Execute directly, then returns the list that
 * DataPortal_Execute stored in searchResult. Inside DataPortal_Execute every condition is appended
 * to one StringBuilder and joined with AND, and each value goes in as a named parameter rather
 * than into the SQL text. An unknown filter or restriction name ends the search with
 * NotImplementedException before any SQL is sent.
 */
#region

using System;
using System.Text;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

#endregion

namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
    /// <summary>
    /// Serializable so the data portal can move the command, with its argument and its result,
    /// between client and server.
    /// </summary>
    [Serializable]
    internal class OrderSearchDefaultCommand : POCommandBase<OrderSearchDefaultCommand>
    {
        /// <summary>
        /// Search input, set once by the constructor and read only by DataPortal_Execute.
        /// </summary>
        private readonly OrderSearchArgument searchArgument;

        /// <summary>
        /// Filled by DataPortal_Execute and read back by Execute; it stays null until the command
        /// has run.
        /// </summary>
        private OrderSearchResultList searchResult;

        /// <summary>
        /// Private, so instances come only from Execute.
        /// </summary>
        private OrderSearchDefaultCommand(OrderSearchArgument searchArgument)
        {
            this.searchArgument = searchArgument;
        }

        internal static OrderSearchResultList Execute(OrderSearchArgument arg)
        {
            OrderSearchDefaultCommand cmd = new OrderSearchDefaultCommand(arg);

            // At the client location the work goes through the data portal. Any other location
            // already runs server-side code, so the query runs in-process.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The portal returns the executed command, and the result must be read from
                    // that returned object, which is why cmd is reassigned.
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Rethrows the exception raised inside DataPortal_Execute, so callers see it
                    // rather than the portal's wrapper.
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            return cmd.searchResult;
        }

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    // Collects WHERE conditions only. It stays empty when no condition applies,
                    // and later steps test its length to decide whether an AND separator is
                    // needed.
                    var sb = new StringBuilder();

                    //Default Filter
                    switch (searchArgument.SelectedFilter.FilterName)
                    {
                        // The filter name selects the completion condition; the All option adds
                        // nothing, so orders are not filtered by IsComplete.
                        case "OrderFilterOption_All":
                            //nothing to do
                            break;
                        case "OrderFilterOption_OnlyOpen":
                            AppendToBuilderWithAndIfNotEmpty(sb, "[IsComplete] = 0");
                            break;
                        case "OrderFilterOption_OnlyClosed":
                            AppendToBuilderWithAndIfNotEmpty(sb, "[IsComplete] = 1");
                            break;
                        // Any other filter name, null included, stops the search here.
                        default:
                            throw new NotImplementedException(string.Format("Filter {0} is not Implementet", searchArgument.SelectedFilter.FilterName));
                    }

                    //Additional Restrictions
                    switch (searchArgument.Restriction.RestrictionType)
                    {
                        // An empty restriction type means no restriction; a null type matches no
                        // case and falls to default.
                        case "":
                            //nothing to do
                            break;

                        // Keeps orders that reference the article either through one of their
                        // positions or through a betterment on one of their positions, both
                        // resolved via the article's LinkArticleColorSize rows.
                        case "Article":
                            if (sb.Length != 0)
                            {
                                sb.AppendLine(" AND ");
                            }
                            // The parentheses are needed because SQL binds AND tighter than OR:
                            // without them, 'IsComplete = 0 AND A OR B' would return every order
                            // matching B, whether open or not.
                            sb.AppendLine("(");

                            sb.AppendLine(@"  [OrderId] IN 
                                                                (
                                                                    SELECT 
                                                                        [OrderId] 
                                                                    FROM 
                                                                        [OrderPosition] 
                                                                    WHERE 
                                                                        [LinkArticleColorSizeId] IN 
                                                                            (
                                                                                SELECT 
                                                                                    [LinkArticleColorSizeId] 
                                                                                FROM 
                                                                                    [LinkArticleColorSize] 
                                                                                WHERE 
                                                                                    [ArticleId] = @ArticleId
                                                                            )
                                                                )");
                            sb.AppendLine(" OR ");

                            sb.AppendLine(@"  [OrderId] IN 
                                                                (
                                                                    SELECT 
	                                                                    [OrderId]
                                                                    FROM 
	                                                                    [OrderPosition] 
                                                                    WHERE 
	                                                                    [OrderPositionId] IN 
		                                                                    (
			                                                                    SELECT 
				                                                                    [OrderPositionId] 
			                                                                    FROM 
				                                                                    [OrderBetterment] 
			                                                                    WHERE 
				                                                                    [LinkArticleColorSizeId] IN 
					                                                                    (
						                                                                    SELECT 
							                                                                    [LinkArticleColorSizeId] 
						                                                                    FROM 
							                                                                    [LinkArticleColorSize] 
						                                                                    WHERE 
							                                                                    [ArticleId] = @ArticleId
					                                                                    )
		                                                                    )
                                                                )");
                            sb.AppendLine(")");

                            // Both subqueries read the same @ArticleId, so one parameter serves
                            // them.
                            cmd.Parameters.AddWithValue("@ArticleId", searchArgument.Restriction.RestrictionValue);
                            break;

                        // Keeps orders with a position linked through
                        // LinkOrderPositionIndentManagementData to indent-manager position data,
                        // or to its betterment data, that belongs to a position of the given
                        // indent. This is a single IN expression, so it needs no extra
                        // parentheses.
                        case "Indent":
                            if (sb.Length != 0)
                            {
                                sb.AppendLine(" AND ");
                            }

                            sb.AppendLine(@"[OrderId] IN 
                                                            (
                                                                SELECT 
                                                                    [OrderPosition].[OrderId]
                                                                FROM 
                                                                    [IndentManagerPositionData]
                                                                    LEFT OUTER JOIN [IndentManagerBettermentData]
                                                                        ON [IndentManagerPositionData].[IndentManagerPositionDataId] = [IndentManagerBettermentData].[IndentManagerPositionDataId]
                                                                    LEFT OUTER JOIN [LinkOrderPositionIndentManagementData]
                                                                        ON 
                                                                            [IndentManagerPositionData].[IndentManagerPositionDataId] = [LinkOrderPositionIndentManagementData].[IndentManagerPositionDataId]
                                                                            OR
                                                                            [IndentManagerBettermentData].[IndentManagerBettermentDataId] = [LinkOrderPositionIndentManagementData].[IndentManagerBettermentDataItemId]
                                                                    LEFT OUTER JOIN [OrderPosition]
                                                                        ON [LinkOrderPositionIndentManagementData].[OrderPositionId] = [OrderPosition].[OrderPositionId]
                                                                WHERE
                                                                    [IndentManagerPositionData].[IndentPositionId] IN (SELECT [IndentPosition].[IndentPositionId] FROM [IndentPosition] WHERE [IndentPosition].[IndentId] = @IndentId)
                                                            )");
                            cmd.Parameters.AddWithValue("@IndentId", searchArgument.Restriction.RestrictionValue);
                            break;
                        default:
                            throw new NotImplementedException(string.Format("Restriction {0} is not Implementet", searchArgument.Restriction.RestrictionType));
                    }

                    //Search String
                    if (!String.IsNullOrEmpty(searchArgument.SearchString))
                    {
                        // Matches the term against the order number and three supplier columns,
                        // grouped in parentheses for the same AND/OR reason as the article
                        // restriction.
                        if (sb.Length != 0)
                        {
                            sb.AppendLine(" AND ");
                        }

                        sb.AppendLine("(");
                        sb.AppendLine("  [OrderNumber] LIKE @SearchString");
                        sb.AppendLine("OR");
                        sb.AppendLine("  [SupplierName] LIKE @SearchString");
                        sb.AppendLine("OR");
                        sb.AppendLine("  [SupplierName1] LIKE @SearchString");
                        sb.AppendLine("OR");
                        sb.AppendLine("  [SupplierPhone] LIKE @SearchString");
                        sb.AppendLine(")");

                        // Wraps the term so it matches anywhere in a column; for example 'ab' is
                        // sent as '%ab%'.
                        String searchString = String.Format("%{0}%", searchArgument.SearchString);
                        cmd.Parameters.AddWithValue("@SearchString", searchString);
                    }

                    // Worked example: filter OnlyOpen plus term 'ab' gives 'SELECT * FROM
                    // [OrderListView] WHERE [IsComplete] = 0 AND ( [OrderNumber] LIKE
                    // @SearchString OR ... )' with @SearchString = '%ab%'. Filter All with no
                    // restriction and no term gives the bare SELECT over the whole view.
                    StringBuilder commandBuilder = new StringBuilder();
                    commandBuilder.AppendLine("SELECT * FROM [OrderListView]");
                    if (sb.Length != 0)
                    {
                        commandBuilder.AppendFormat(" WHERE {0}", sb);
                    }

                    cmd.CommandText = commandBuilder.ToString();

                    cmd.CommandType = System.Data.CommandType.Text;

                    // Called inside both using blocks, so the command and its connection are still
                    // open while the result list is built from it.
                    searchResult = OrderSearchResultList.CreateFromSearch(cmd);
                }
            }
        }

        /// <summary>
        /// Appends one condition, preceded by AND when earlier conditions exist, so the caller does
        /// not have to track whether it comes first.
        /// </summary>
        private static void AppendToBuilderWithAndIfNotEmpty(StringBuilder stringBuilder, string text)
        {
            if (stringBuilder.Length != 0)
            {
                stringBuilder.AppendLine(" AND ");
            }
            stringBuilder.AppendLine(text);
        }
    }
}
