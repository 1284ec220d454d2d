/*
 * Builds and runs one SQL query over [LieferscheinListView] and returns the matching delivery
 * notes as a DeliveryNoteSearchResultList. The static Execute creates the command, then either
 * sends it through the CSLA DataPortal when running on the logical client or calls
 * DataPortal_Execute directly. Either way, the result is read from the _searchResult field of the
 * instance that actually ran. DataPortal_Execute assembles a WHERE text from up to four parts in a
 * fixed order: filter option, restriction, id range and free text. Each part is joined to the
 * previous ones with AND, and its values are bound as named parameters on the same database
 * command. The finished command is then handed to DeliveryNoteSearchResultList.CreateFromSearch.
 */
using System;
using System.Text;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote
{
  /// <summary>
  /// This is a Classic CSLA Command pattern
  /// </summary>

  [Serializable()]
  internal class DeliveryNoteSearchDefaultCommand : POCommandBase<DeliveryNoteSearchDefaultCommand>
  {
        /// <summary>
        /// Search input, set once in the constructor and serialized with the command when it
        /// crosses the data portal.
        /// </summary>
        private readonly DeliveryNoteSearchArgument _searchArgument;
        /// <summary>
        /// Written only by DataPortal_Execute; stays null on any instance that has not been
        /// executed.
        /// </summary>
        private DeliveryNoteSearchResultList _searchResult;

        #region Factory Methods

        /// <summary>
        /// Private, so the only way to create and run the command is the static Execute.
        /// </summary>
        private DeliveryNoteSearchDefaultCommand(DeliveryNoteSearchArgument searchArgument)
        {
            _searchArgument = searchArgument;
        }

        /// <summary>
        /// Runs the search and returns the result list; failures in the filter or restriction
        /// switches surface here as NotImplementedException.
        /// </summary>
        internal static DeliveryNoteSearchResultList Execute(DeliveryNoteSearchArgument arg)
        {
            DeliveryNoteSearchDefaultCommand cmd = new DeliveryNoteSearchDefaultCommand(arg);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The data portal returns the executed instance, which carries the filled
                    // _searchResult, so cmd must be reassigned; the original instance would still
                    // hold null.
                    cmd = DataPortal.Execute<DeliveryNoteSearchDefaultCommand>(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Unwraps the DataPortalException so callers receive the exception thrown
                    // inside DataPortal_Execute rather than the portal wrapper.
                    throw ex.BusinessException;
                }
            }
            else
            {
                // Not on the client, so the query runs in process without another data portal hop.
                cmd.DataPortal_Execute();
            }
            
            return cmd._searchResult;
        }

        #endregion

        protected override void DataPortal_Execute()
        {
            // Connection and command are disposed when the using blocks end, after
            // CreateFromSearch has consumed the command.
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    
                    // Holds only the condition text, without the WHERE keyword; an empty builder
                    // means no condition yet, and every part checks its Length to decide whether
                    // an AND prefix is needed.
                    StringBuilder whereTextBuilder = new StringBuilder();

                    #region FilterCondition
                    // Exactly three filter names are accepted; any other name throws before a
                    // query is sent.
                    switch (_searchArgument.SelectedFilter.FilterName)
                    {
                        case "DeliveryNoteFilterOption_All":
                            //no filter
                            break;
                        case "DeliveryNoteFilterOption_OnlyNotCanceled":
                            // The builder is still empty at this point, so the result is just
                            // "([LieferscheinListView].[IsCanceled] = 0)" with no leading AND.
                            AppendToWhereText(whereTextBuilder, "[LieferscheinListView].[IsCanceled] = 0");
                            break;
                        case "DeliveryNoteFilterOption_OnlyCanceled":
                            AppendToWhereText(whereTextBuilder, "[LieferscheinListView].[IsCanceled] = 1");
                            break;
                        default:
                            throw new NotImplementedException(
                                string.Format("Filter {0} is not Implementet",
                                    _searchArgument.SelectedFilter.FilterName));
                    }
                    #endregion
                    #region RestrictionCondition

                    // An empty string means no restriction; a null RestrictionType matches no case
                    // label and so reaches the default branch and throws.
                    switch (_searchArgument.Restriction.RestrictionType)
                    {
                        case "":
                            //no filter
                            break;
                        case "Article":
                            // Article builds its text by hand instead of through AppendToWhereText
                            // because it needs two subqueries inside one pair of parentheses, but
                            // it follows the same AND rule.
                            if (whereTextBuilder.Length!=0)
                            {
                                whereTextBuilder.AppendLine(" AND ");
                            }
                            whereTextBuilder.AppendLine("(");
                            // First match path: notes having a position whose
                            // LinkArticleColorSizeId belongs to the requested ArticleId.
                            whereTextBuilder.AppendLine(@"  [LieferscheinId] IN 
                                                                (
                                                                    SELECT 
                                                                        [LieferscheinId] 
                                                                    FROM 
                                                                        [LieferscheinPosition] 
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
                                                                )" );
                            // The OR sits inside the parentheses opened before the subqueries, so
                            // the text becomes "(IsCanceled = 0) AND ( A OR B )" and the OR cannot
                            // escape the earlier condition.
                            whereTextBuilder.AppendLine(" OR ");
                            // Second match path: notes with a position that has a
                            // LieferscheinBetterment linked to the article.
                            whereTextBuilder.AppendLine(@"  [LieferscheinId] IN 
                                                                (
                                                                    SELECT 
	                                                                    [LieferscheinId]
                                                                    FROM 
	                                                                    [LieferscheinPosition] 
                                                                    WHERE 
	                                                                    [LieferscheinPositionId] IN 
		                                                                    (
			                                                                    SELECT 
				                                                                    [LieferscheinPositionId] 
			                                                                    FROM 
				                                                                    [LieferscheinBetterment] 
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
                                                                )" 
                                                                );
                            whereTextBuilder.AppendLine(")");
                            // Added once, although @ArticleId appears in both subqueries; the
                            // named parameter serves every occurrence.
                            cmd.Parameters.AddWithValue("@ArticleId", _searchArgument.Restriction.RestrictionValue);

                            break;
                        case "Indent":
                            // Matches notes having at least one position that points to an
                            // IndentPosition of the given IndentId.
                            AppendToWhereText(whereTextBuilder, 
                                @"[LieferscheinId] IN 
                                                            (
                                                                SELECT 
	                                                                [LieferscheinId]
                                                                FROM 
	                                                                [LieferscheinPosition] 
                                                                WHERE 
	                                                                [IndentPositionId] IN 
		                                                                (
			                                                                SELECT
			                                                                    [IndentPositionId]
			                                                                FROM
			                                                                    [IndentPosition]
			                                                                WHERE
			                                                                    [IndentId] = @IndentId
		                                                                )
                                                            )");
                            cmd.Parameters.AddWithValue("@IndentId", _searchArgument.Restriction.RestrictionValue);
                            break;

                        case "Invoice":
                            // Direct match on the note's own InvoiceId column, without a subquery.
                            AppendToWhereText(whereTextBuilder,
                                "[InvoiceId] = @InvoiceId");
                            cmd.Parameters.AddWithValue("@InvoiceId", _searchArgument.Restriction.RestrictionValue);
                            break;

                        default:
                            throw new NotImplementedException(
                                string.Format("Restriction {0} is not Implementet",
                                    _searchArgument.Restriction.RestrictionType));

                    }

                    #endregion
                    #region Logical Range Condition
                    // The range applies only when both bounds are set; with one bound missing it
                    // is ignored entirely. The bounds are inclusive, so StartId 10 and EndId 20
                    // keep ids 10 through 20, and StartId greater than EndId matches nothing.
                    if (_searchArgument.StartId!=null && _searchArgument.EndId!=null)
                    {
                        AppendToWhereText(whereTextBuilder, "( [LieferscheinId] >= @StartId AND [LieferscheinId] <= @EndId )");
                        cmd.Parameters.AddWithValue("@StartId", _searchArgument.StartId.Value);
                        cmd.Parameters.AddWithValue("@EndId", _searchArgument.EndId.Value);
                    }
                    #endregion

                    // Null or empty search text adds no condition.
                    if (!string.IsNullOrEmpty(_searchArgument.SearchString))
                    {
                        //search String condition
                        if (whereTextBuilder.Length != 0)
                        {
                            whereTextBuilder.AppendLine(" AND ");
                        }
                        // The six LIKE tests are ORed inside one pair of parentheses so the whole
                        // block acts as a single AND term.
                        whereTextBuilder.AppendLine(@"
    (
            [LieferscheinNumber] LIKE @SearchString
        OR
            [PackerName] LIKE @SearchString
        OR
            [DispatchCompanyName] LIKE @SearchString
        OR
            [StorageLocationNameBackup] LIKE @SearchString
        OR
            [CustomerName] LIKE @SearchString
        OR
            [DebitorNumber] LIKE @SearchString
    )");
                        // Wraps the text for a contains-match, for example "123" becomes "%123%",
                        // matching any listed column whose value contains 123.
                        var likestring = string.Format("%{0}%", _searchArgument.SearchString);
                        cmd.Parameters.AddWithValue("@SearchString", likestring);

                    }

                    StringBuilder selectTextBuilder = new StringBuilder();
                    // The view is queried directly; the result list receives every column the view
                    // exposes.
                    selectTextBuilder.AppendLine("SELECT * FROM [LieferscheinListView]");

                    if (whereTextBuilder.Length != 0)
                    {
                        // WHERE is added only when at least one condition exists; with filter All,
                        // an empty restriction, no range and no text, the whole view is returned.
                        selectTextBuilder.AppendFormat(" WHERE {0}",whereTextBuilder);
                    }
                    cmd.CommandText = selectTextBuilder.ToString();
                    cmd.CommandType = System.Data.CommandType.Text;
                    // Text, type and every parameter must be set before this call, because
                    // CreateFromSearch receives the finished command to run.
                    _searchResult = DeliveryNoteSearchResultList.CreateFromSearch(cmd);
                }
            }
        }
        #region Helpers
        /// <summary>
        /// Prefixes " AND " when the builder already has content and wraps the condition in
        /// parentheses; for example, with "(A)" present, adding B yields "(A) AND (B)".
        /// </summary>
        private void AppendToWhereText(StringBuilder whereTextBuilder, string coundition)
        {
            if (whereTextBuilder.Length!=0)
            {
                whereTextBuilder.AppendLine(" AND ");
            }
            whereTextBuilder.AppendFormat("({0})", coundition);
        }
        #endregion
    }
}
