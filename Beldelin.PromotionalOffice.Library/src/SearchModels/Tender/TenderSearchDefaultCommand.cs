/*
 * Builds and runs the default tender search: a SELECT over TenderListView whose WHERE clause comes
 * from the chosen filter, an optional restriction, an optional number range and an optional
 * free-text string. The static Execute entry point wraps the argument in a command. On the client
 * it sends the command through the CSLA data portal; elsewhere it runs DataPortal_Execute in
 * place. It then hands back the result list stored on the command. DataPortal_Execute appends each
 * condition to one StringBuilder joined by AND, and binds every supplied value as a parameter on
 * the same database command. It then passes that command to
 * TenderSearchResultList.CreateFromSearch.
 */
using System;
using System.Text;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.SearchModels;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Tender
{
    /// <summary>
    /// Serializable so the command, with its argument and result, can travel through the data
    /// portal.
    /// </summary>
    [Serializable]
    class TenderSearchDefaultCommand : POCommandBase<TenderSearchDefaultCommand>
    {
        /// <summary>
        /// Read only by DataPortal_Execute, which dereferences SelectedFilter, Restriction and
        /// AdvancedSearchOption directly, so none of them may be null.
        /// </summary>
        readonly TenderSearchArgument searchArgument;
        /// <summary>
        /// Filled by DataPortal_Execute and read back by Execute; it stays null until the command
        /// has run.
        /// </summary>
        TenderSearchResultList searchResult;

        /// <summary>
        /// Private, so instances are only created by Execute.
        /// </summary>
        TenderSearchDefaultCommand(TenderSearchArgument searchArgument)
        {
            this.searchArgument = searchArgument;
        }

        /// <summary>
        /// Unknown filter or restriction names end in NotImplementedException here, whichever
        /// execution path is taken.
        /// </summary>
        internal static TenderSearchResultList Execute(TenderSearchArgument arg)
        {
            var cmd = new TenderSearchDefaultCommand(arg);
            // On the client the query has to run through the data portal; on the server side the
            // method is called directly.
            if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The portal returns the executed command, so cmd is reassigned to read that
                    // instance's searchResult.
                    cmd = Csla.DataPortal.Execute(cmd);
                }
                catch (Csla.DataPortalException e)
                {
                    // Rethrows the exception raised inside the command, so callers see the
                    // original error type rather than the portal wrapper.
                    throw e.BusinessException;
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
            // CreateFromSearch runs inside both using blocks, while the connection and command are
            // still open.
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // Conditions accumulate here; each block puts ' AND ' in front only when
                    // earlier text exists, so the clause never starts with AND.
                    var where = new StringBuilder();
                    var inner = new StringBuilder();

                    //Filter expression
                    switch (searchArgument.SelectedFilter.FilterName)
                    {
                        // All keeps only rows whose TenderSuccessor is 0, whether open or closed.
                        case "TenderFilterOption_All":
                            if (where.Length > 0) { where.AppendLine(" AND "); }
                            where.AppendLine("  [TenderListView].[TenderSuccessor] = 0");
                            break;

                        // OnlyOpen adds IsClosed = 0 on top of the same TenderSuccessor = 0
                        // condition; OnlyClosed below uses IsClosed = 1 instead.
                        case "TenderFilterOption_OnlyOpen":
                            if (where.Length > 0) { where.AppendLine(" AND "); }
                            where.AppendLine("  [TenderListView].[IsClosed] = 0");
                            where.AppendLine(" AND ");
                            where.AppendLine("  [TenderListView].[TenderSuccessor] = 0");
                            break;
                        case "TenderFilterOption_OnlyClosed":
                            if (where.Length > 0) { where.AppendLine(" AND "); }
                            where.AppendLine("  [TenderListView].[IsClosed] = 1");
                            where.AppendLine(" AND ");
                            where.AppendLine("  [TenderListView].[TenderSuccessor] = 0");
                            break;
                        // TenderHistory adds nothing, so rows with any TenderSuccessor value and
                        // either IsClosed state remain.
                        case "TenderFilterOption_TenderHistory":
                            break;
                        default:
                            // Filter names are matched exactly and case-sensitively; any other
                            // name stops the search before a query is sent.
                            throw new NotImplementedException(string.Format("Filter {0} is not Implementet", searchArgument.SelectedFilter.FilterName));
                    }
                    switch (searchArgument.Restriction.RestrictionType)
                    {
                        // Only the empty string means no restriction; a null RestrictionType does
                        // not match this case and reaches the default branch.
                        case "":
                            break;
                        // A tender matches if the article is on one of its positions or on a
                        // betterment tied to one of its positions; both subqueries share the
                        // single @ArticleId parameter.
                        case "Article":
                            if (where.Length > 0) { where.AppendLine(" AND "); }
                            where.AppendLine("(");
                            where.AppendLine("  [TenderListView].[TenderId] IN (SELECT [TenderId] FROM [TenderPosition] WHERE [ArticleId] = @ArticleId)");
                            where.AppendLine(" OR ");
                            where.AppendLine("  [TenderListView].[TenderId] IN (SELECT [TenderId] FROM [TenderBetterment] INNER JOIN [TenderPosition] ON [TenderBetterment].[TenderPositionId] = [TenderPosition].[TenderPositionId] WHERE [TenderBetterment].[ArticleId] = @ArticleId)");
                            where.AppendLine(")");
                                                        
                            // AddWithValue takes the parameter type from RestrictionValue's
                            // runtime type.
                            cmd.Parameters.AddWithValue("@ArticleId", searchArgument.Restriction.RestrictionValue);
                            break;

                        case "Customer":
                            if (where.Length > 0) { where.AppendLine(" AND "); }
                            where.AppendLine("  [TenderListView].[CustomerId] = @CustomerId");
                            
                            cmd.Parameters.AddWithValue("@CustomerId", searchArgument.Restriction.RestrictionValue);
                            break;
                        // The composed tender number is compared for equality: prefix 'T', number
                        // 15 and suffix '-B' give 'T15-B', so the value must be the complete
                        // number.
                        case "HistorySearch":
                            if (where.Length > 0) { where.AppendLine(" AND "); }
                            where.AppendLine("  [TenderListView].[TenderNumberPrefix] + CONVERT(varchar, [TenderListView].[TenderNumber]) + [TenderListView].[TenderNumberSuffix] = @TenderNumber");

                            cmd.Parameters.AddWithValue("@TenderNumber", searchArgument.Restriction.RestrictionValue);
                            break;

                        // Looks up the indent number of @IndentId, then every indent in
                        // IndentListView whose number matches it under LIKE, and keeps tenders
                        // linked to any of those indents through TenderToChangeIndent.
                        case "Indent":
                            if (where.Length > 0) { where.AppendLine(" AND "); }
                            where.AppendLine(@"[TenderListView].[TenderId] IN (
						                                                    SELECT 
							                                                    [TenderId] 
						                                                    FROM 
							                                                    [TenderToChangeIndent] 
						                                                    WHERE 
							                                                    [IndentId] IN 
							                                                    (
							                                                    SELECT 
								                                                    [IndentId] 
							                                                    FROM 
								                                                    [IndentListView] 
							                                                    WHERE 
								                                                    [IndentNumber] LIKE 
									                                                    (
										                                                    SELECT 
											                                                    [IndentNumber] 
										                                                    FROM 
											                                                    [Indent] 
										                                                    WHERE 
											                                                    [IndentId] = @IndentId
									                                                    )
						                                                    ))");

                            // Typed explicitly as BigInt, unlike the AddWithValue parameters, so
                            // RestrictionValue is sent as a 64-bit integer.
                            cmd.Parameters.Add("@IndentId", SqlType.BigInt).Value = searchArgument.Restriction.RestrictionValue;
                            
                            break;
                        default:
                            throw new NotImplementedException(string.Format("Restriction {0} is not Implementet", searchArgument.Restriction.RestrictionType));
                    }

                    // NumberRangeId is nullable; only when it has a value are tenders limited to
                    // that range, bound as a uniqueidentifier.
                    if (searchArgument.AdvancedSearchOption.NumberRangeId != null)
                    {
                        if (where.Length > 0) { where.AppendLine(" AND "); }
                        where.AppendLine("  [TenderListView].[NumberRangeId] = @NumberRangeId");

                        cmd.Parameters.Add("@NumberRangeId", SqlType.UniqueIdentifier).Value = searchArgument.AdvancedSearchOption.NumberRangeId.Value;
                    }


                    //searchstring
                    if (!string.IsNullOrEmpty(searchArgument.SearchString))
                    {
                        if (where.Length > 0) { where.AppendLine(" AND "); }
                        where.AppendLine("(");
                        where.AppendLine("  [TenderListView].[TenderNumberPrefix] + CONVERT(varchar, [TenderListView].[TenderNumber]) + [TenderListView].[TenderNumberSuffix] LIKE @SearchString");
                        where.AppendLine("OR");
                        where.AppendLine("  [TenderListView].[CustomerName] LIKE @SearchString");
                        where.AppendLine("OR");
                        where.AppendLine("  [TenderListView].[ActualStatusName] LIKE @SearchString");
                        where.AppendLine("OR");
                        where.AppendLine("  [TenderListView].[UserEventName] LIKE @SearchString");
                        where.AppendLine("OR");
                        where.AppendLine("  [TenderListView].[ExpectedIndentValue] LIKE @SearchString");
                        where.AppendLine("OR");
                        where.AppendLine("  [TenderListView].[CustomerText] LIKE @SearchString");
                        where.AppendLine("OR");
                        where.AppendLine("  [TenderListView].[JobReference] LIKE @SearchString");
                        where.AppendLine(")");

                        // Wrapping in % wildcards turns 'ab' into '%ab%', which matches 'xabx';
                        // this one parameter serves all seven LIKE comparisons.
                        var val = string.Format("%{0}%", searchArgument.SearchString);
                        cmd.Parameters.AddWithValue("@SearchString", val);
                    }

                    //complete statement
                    var txt = new StringBuilder();
                    // With no conditions (TenderHistory filter, empty restriction, no number
                    // range, no search text), every row of the view is returned.
                    txt.AppendLine("SELECT * FROM [TenderListView]");
                    if (where.Length > 0)
                    {
                        // where already begins with its first condition, so only ' WHERE ' is put
                        // in front of it.
                        txt.AppendFormat(" WHERE {0}", where);
                    }

                    cmd.CommandText = txt.ToString();
                    cmd.CommandType = System.Data.CommandType.Text;

                    // The list built from the parameterized command is stored for Execute to
                    // return.
                    searchResult = TenderSearchResultList.CreateFromSearch(cmd);
                }
            }
        }
    }
}
