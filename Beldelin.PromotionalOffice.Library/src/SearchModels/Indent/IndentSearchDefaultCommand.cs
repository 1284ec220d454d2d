/*
 * Builds and runs the default indent search: one SQL query over IndentListView whose WHERE clause
 * comes from the search argument's selected filter, its restriction, an optional number range and
 * an optional free-text search string. Execute creates the command and either sends it through the
 * CSLA data portal or runs DataPortal_Execute in place, then returns the result list stored on the
 * instance that ran. DataPortal_Execute appends each section's condition to one StringBuilder,
 * prefixing " AND " whenever text is already there. It registers the matching parameters on the
 * same command object before setting its text. The finished command is handed to
 * IndentSearchResultList.CreateFromSearch to produce the result.
 */
using System;
using System.Data;
using System.Resources;
using System.Text;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
	/// <summary>
	/// Marked serializable so the data portal can carry the command, with its argument and the
	/// result filled in by DataPortal_Execute.
	/// </summary>
	[Serializable]
	class IndentSearchDefaultCommand : POCommandBase<IndentSearchDefaultCommand>
	{
		/// <summary>
		/// Search input supplied at construction; it is only read while the query is built.
		/// </summary>
		readonly IndentSearchArgument _searchArgument;
        /// <summary>
        /// Stays null until DataPortal_Execute runs; Execute reads it afterwards.
        /// </summary>
        IndentSearchResultList _searchResult;

        /// <summary>
        /// Private, so instances come only from Execute.
        /// </summary>
        IndentSearchDefaultCommand(IndentSearchArgument searchArgument)
		{
			_searchArgument = searchArgument;
		}

        /// <summary>
        /// Runs through the data portal when the logical location is not Server, otherwise executes in
        /// place; either way the result is read from the command instance that actually ran.
        /// </summary>
        internal static IndentSearchResultList Execute(IndentSearchArgument arg)
        {
            var cmd = new IndentSearchDefaultCommand(arg);

            // Outside the server location the work goes through the data portal; on the server the
            // query runs directly on this instance.
            if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Server)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Rethrows the business exception carried by the portal exception, so callers
                    // see the exception raised during execution rather than the portal wrapper.
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            return cmd._searchResult;
        }

        /// <summary>
        /// The sections run in a fixed order: filter, restriction, number range, then search
        /// string. Whether a section prefixes " AND " depends only on whether an earlier section
        /// wrote anything.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            // The connection manager and command are disposed when the method leaves, including
            // when an unknown filter or restriction throws.
            using (var cm = Database.GetConnectionManager())
            {
                using (var command = cm.CreateCommand())
                {
                    // Holds only the WHERE body; the SELECT part is prepended in the build step.
                    var queryCriteria = new StringBuilder();

                    #region Filter Criteria
                    // Filter names are matched as exact strings; an unknown name throws
                    // NotImplementedException before any SQL runs.
                    switch (_searchArgument.SelectedFilter.FilterName)
                    {
                        // Adds only the condition that IndentSuccessor is 0.
                        case "IndentFilterOption_All":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            queryCriteria.AppendLine("  [IndentListView].[IndentSuccessor] = 0");
                            break;
                        // Example: this filter alone yields "[IsClosed] = 0 AND [IndentSuccessor]
                        // = 0", so only rows with both columns at 0 remain.
                        case "IndentFilterOption_OnlyOpen":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            queryCriteria.AppendLine("  [IndentListView].[IsClosed] = 0");
                            queryCriteria.AppendLine(" AND ");
                            queryCriteria.AppendLine("  [IndentListView].[IndentSuccessor] = 0");
                            break;
                        case "IndentFilterOption_OnlyClosed":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            queryCriteria.AppendLine("  [IndentListView].[IsClosed] = 1");
                            queryCriteria.AppendLine(" AND ");
                            queryCriteria.AppendLine("  [IndentListView].[IndentSuccessor] = 0");
                            break;
                        // Requires IndentCategoriesId to equal 2 and IndentSuccessor to equal 0.
                        case "IndentFilterOption_OnlySampleIndents":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            queryCriteria.AppendLine("  [IndentListView].[IndentCategoriesId] = 2");
                            queryCriteria.AppendLine(" AND ");
                            queryCriteria.AppendLine("  [IndentListView].[IndentSuccessor] = 0");
                            break;
                        // Adds nothing, so unlike the other filters, rows with a non-zero
                        // IndentSuccessor are kept as well.
                        case "IndentFilterOption_IndentHistory":
                            break;
                        default:
                            throw new NotImplementedException(
                                string.Format("Filter {0} is not Implementet",
                                              _searchArgument.SelectedFilter.FilterName));
                    }
                    #endregion
                    #region Restriction
                    // Restriction types are matched as exact strings. Each case appends its
                    // condition and adds the parameter that condition references; an unknown type
                    // throws.
                    switch (_searchArgument.Restriction.RestrictionType)
                    {
                        // A blank restriction type leaves the criteria unchanged.
                        case "":
                            break;
                        case "Article":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            // Matches indents where the article sits on a position or on a
                            // betterment of one of its positions. The parentheses keep the OR
                            // inside this restriction, so it does not bind against filter
                            // conditions joined before it with AND.
                            queryCriteria.AppendLine("(");
                            queryCriteria.AppendLine("  [IndentListView].[IndentId] IN (SELECT [IndentId] FROM [IndentPosition] WHERE [ArticleId] = @ArticleId)");
                            queryCriteria.AppendLine(" OR ");
                            queryCriteria.AppendLine("  [IndentListView].[IndentId] IN (SELECT [IndentId] FROM [IndentBetterment] INNER JOIN [IndentPosition] ON [IndentBetterment].[IndentPositionId] = [IndentPosition].[IndentPositionId] WHERE [IndentBetterment].[ArticleId] = @ArticleId)");
                            queryCriteria.AppendLine(")");

                            // @ArticleId appears twice in the SQL but is registered once;
                            // AddWithValue infers its SQL type from the restriction value.
                            command.Parameters.AddWithValue("@ArticleId", _searchArgument.Restriction.RestrictionValue);
                            break;
                        case "Customer":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            queryCriteria.AppendLine("  [IndentListView].[CustomerId] = @CustomerId");

                            command.Parameters.AddWithValue("@CustomerId", _searchArgument.Restriction.RestrictionValue);
                            break;
                        case "DeliveryNote":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            // Matches indents referenced by the Lieferschein row whose id equals
                            // the restriction value.
                            queryCriteria.AppendLine("  [IndentListView].[IndentId] IN (SELECT [IndentId] FROM [Lieferschein] WHERE [LieferscheinId] = @lieferscheinId)");

                            command.Parameters.AddWithValue("@lieferscheinId", _searchArgument.Restriction.RestrictionValue);
                            break;
                        case "Order":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            // Walks from the order to the indent. It takes the order positions of
                            // @OrderId, then their link rows, then an indent position id. That id
                            // comes from the linked position data, or, when that join finds
                            // nothing, from the position data behind the linked betterment
                            // (COALESCE). Finally it keeps the indents owning those positions.
                            queryCriteria.AppendLine(@"
[IndentListView].[IndentId] IN 
(
    SELECT 
        [IndentId] 
    FROM 
        [IndentPosition] 
    WHERE 
        [IndentPositionId] IN 
            (
                SELECT 
                    COALESCE([IndentManagerPositionData].[IndentPositionId],	res.[IndentPositionId]) AS IndentPositionId
                FROM 
                    [LinkOrderPositionIndentManagementData]
                        LEFT OUTER JOIN [IndentManagerPositionData]
                            ON 
                                    [LinkOrderPositionIndentManagementData].[IndentManagerPositionDataId] = [IndentManagerPositionData].[IndentManagerPositionDataId]
                        LEFT OUTER JOIN [IndentManagerBettermentData] CROSS JOIN [IndentManagerPositionData] AS res
                            ON
                                    [LinkOrderPositionIndentManagementData].[IndentManagerBettermentDataItemId] = [IndentManagerBettermentData].[IndentManagerBettermentDataId]
                                AND
                                    res.[IndentManagerPositionDataId] = [IndentManagerBettermentData].[IndentManagerPositionDataId]
                WHERE
                        [LinkOrderPositionIndentManagementData].[OrderPositionId] IN
                            (
                                SELECT 
                                    [OrderPosition].[OrderPositionId]
                                FROM 
                                    [OrderPosition] 
                                WHERE 
                                    [OrderPosition].[OrderId] = @OrderId
                            )
            )
)");

                            command.Parameters.AddWithValue("@OrderId", _searchArgument.Restriction.RestrictionValue);
                            break;
                        case "Invoice":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            // Matches through LinkIndentInvoiceView by InvoiceId.
                            queryCriteria.AppendLine("[IndentListView].[IndentId] IN ( SELECT [IndentId] FROM [LinkIndentInvoiceView] WHERE [InvoiceId] = @InvoiceId )");

                            command.Parameters.AddWithValue("@InvoiceId", _searchArgument.Restriction.RestrictionValue);
                            break;
                        case "AdvancedInvoice":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            // Reuses the @InvoiceId name; only one restriction case runs per
                            // search, so it never clashes with the Invoice case.
                            queryCriteria.AppendLine("[IndentListView].[IndentId] IN ( SELECT [IndentId] FROM [AdvancedInvoice] WHERE [AdvancedInvoiceId] = @InvoiceId )");

                            command.Parameters.AddWithValue("@InvoiceId", _searchArgument.Restriction.RestrictionValue);
                            break;
                        case "HistorySearch":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            // Exact equality on IndentNumberFull, not a LIKE pattern.
                            queryCriteria.AppendLine("  [IndentListView].[IndentNumberFull] = @IndentNumber");

                            command.Parameters.AddWithValue("@IndentNumber", _searchArgument.Restriction.RestrictionValue);
                            break;
                        case "Tender":
                            if (queryCriteria.Length > 0)
                            {
                                queryCriteria.AppendLine(" AND ");
                            }
                            // Compares IndentNumber rather than IndentId, so every row sharing an
                            // indent number with an indent linked to a matching tender is
                            // returned. Tenders match when their TenderNumber is LIKE the number
                            // of tender @TenderId.
                            queryCriteria.AppendLine(@"[IndentListView].[IndentNumber] IN 
(
	SELECT 
		[Indent].[IndentNumber]
	FROM 
		[TenderToChangeIndent] 
		LEFT OUTER JOIN [Indent] ON [TenderToChangeIndent].[IndentId] = [Indent].[IndentId]
	WHERE 
		[TenderToChangeIndent].[TenderId] IN 
			(
				SELECT 
					[TenderListView].[TenderId] 
				FROM 
					[TenderListView] 
				WHERE 
					[TenderListView].[TenderNumber] LIKE 
						(
							SELECT 
								[Tender].[TenderNumber]
							FROM 
								[Tender] 
							WHERE 
								[Tender].[TenderId] = @TenderId
						)
			)
)");

                            // Unlike the other restrictions, this parameter is typed explicitly as
                            // BigInt.
                            command.Parameters.Add("@TenderId", SqlType.BigInt).Value = _searchArgument.Restriction.RestrictionValue;
                            break;
                        default:
                            throw new NotImplementedException(
                                string.Format("Restriction {0} is not Implementet",
                                              _searchArgument.Restriction.RestrictionType));
                    }

                    #endregion


                    #region Advanced Search Options
                    // NumberRangeId is nullable; a null value adds no condition.
                    if (_searchArgument.AdvancedSearchOption.NumberRangeId != null)
                    {
                        if (queryCriteria.Length > 0)
                        {
                            queryCriteria.AppendLine(" AND ");
                        }
                        queryCriteria.AppendLine("  [IndentListView].[NumberRangeId] = @NumberRangeId");

                        // Typed as UniqueIdentifier and given the unwrapped nullable value.
                        command.Parameters.Add("@NumberRangeId", SqlType.UniqueIdentifier).Value = _searchArgument.AdvancedSearchOption.NumberRangeId.Value;
                    }

                    #endregion 

                    #region Search String
                    // Null and empty search strings are both skipped.
                    if (!string.IsNullOrEmpty(_searchArgument.SearchString))
                    {
                        if (queryCriteria.Length > 0)
                        {
                            queryCriteria.AppendLine(" AND ");
                        }
                        // The parentheses keep the four ORed LIKE comparisons together, so the
                        // whole group is ANDed with the earlier criteria.
                        queryCriteria.AppendLine("(");
                        queryCriteria.AppendLine("[IndentListView].[IndentNumberFull] LIKE @SearchString");
                        queryCriteria.AppendLine("OR");
                        queryCriteria.AppendLine("[IndentListView].[CustomerName] LIKE @SearchString");
                        queryCriteria.AppendLine("OR");
                        queryCriteria.AppendLine("[IndentListView].[CustomerText] LIKE @SearchString");
                        queryCriteria.AppendLine("OR");
                        queryCriteria.AppendLine("[IndentListView].[JobReference] LIKE @SearchString");
                        queryCriteria.AppendLine(")");

                        // Wraps the text in % so it matches anywhere in each column: "abc" becomes
                        // "%abc%". A % or _ inside the text still acts as a LIKE wildcard.
                        var searchString = string.Format("%{0}%", _searchArgument.SearchString);
                        command.Parameters.AddWithValue("@SearchString", searchString);
                    }
                    #endregion


                    #region BuildCommand
                    var commandStringBuilder = new StringBuilder();
                    commandStringBuilder.AppendLine(@"SELECT * FROM [IndentListView]");

                    // With no criteria at all (History filter, blank restriction, no number range,
                    // no search string), the query selects the whole view.
                    if (queryCriteria.Length > 0)
                    {
                        // Example: the OnlyOpen filter plus a Customer restriction gives "SELECT *
                        // FROM [IndentListView] WHERE [IsClosed] = 0 AND [IndentSuccessor] = 0 AND
                        // [CustomerId] = @CustomerId".
                        commandStringBuilder.AppendFormat(" WHERE {0}", queryCriteria);
                    }

                    command.CommandText = commandStringBuilder.ToString();
                    command.CommandType = CommandType.Text;
                    #endregion
                    
                    // The command is passed on while the connection manager and command are still
                    // inside their using blocks.
                    _searchResult = IndentSearchResultList.CreateFromSearch(command);
                }
            }
        }
	}
}
