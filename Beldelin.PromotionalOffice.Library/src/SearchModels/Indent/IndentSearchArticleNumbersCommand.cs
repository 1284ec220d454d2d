/*
 * Finds the ids of indents that have a position, or a betterment attached to a position, whose
 * article number or own article number contains the search text. It uses the same Execute pattern
 * as the other search commands: through the data portal on the client, and directly anywhere else.
 * DataPortal_Execute runs two queries one after the other on a single connection and merges both
 * into one list without repeats. Ids matched through positions come first, followed by ids found
 * only through betterments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
    /// <summary>
    /// Must be serializable so the data portal can carry the command and its result list.
    /// </summary>
    [Serializable()]
    internal class IndentSearchArticleNumbersCommand : POCommandBase<IndentSearchArticleNumbersCommand>
    {
        #region Properties

        /// <summary>
        /// Only AdvancedSearchOption.ArticleNumbers is read from this argument.
        /// </summary>
        private readonly IndentSearchArgument searchArgument;
        /// <summary>
        /// Null until DataPortal_Execute runs; afterwards it holds each matching indent id once.
        /// </summary>
        private List<long> result;


        #endregion

        #region Constructors

        private IndentSearchArticleNumbersCommand(IndentSearchArgument arg)
        {
            searchArgument = arg;
        }

        #endregion

        #region Factory

        /// <summary>
        /// The returned list may be empty but not null, because it is read from the command that
        /// DataPortal_Execute has filled.
        /// </summary>
        internal static List<long> Execute(IndentSearchArgument arg)
        {
            var res = new IndentSearchArticleNumbersCommand(arg);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The result is read from the command the portal returns, so the reassignment
                    // is needed.
                    res = DataPortal.Execute(res);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                res.DataPortal_Execute();
            }

            return res.result;
        }

      
        #endregion

        #region Data Access

        protected override void DataPortal_Execute()
        {
            // A fresh list on every run keeps ids from earlier executions out of the result.
            result = new List<long>();
            
            using (var ctx = Database.GetConnectionManager())
            {
               using (var cmd = ctx.CreateCommand())
                {
                    // Either the ArticleNumber or the MyArticleNumber of a position may contain
                    // the text for its indent to match.
                    cmd.CommandText = "SELECT [IndentId] FROM [IndentPosition] WHERE [ArticleNumber] LIKE @AdvancedSearchOptionArticleNumbers OR [MyArticleNumber] LIKE @AdvancedSearchOptionArticleNumbers";

                    cmd.CommandType = CommandType.Text;
                    // The text is wrapped in %, so "4711" becomes "%4711%" and matches anywhere
                    // inside the column value.
                    cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleNumbers", string.Format("%{0}%", searchArgument.AdvancedSearchOption.ArticleNumbers));

                    using (SafeDataReader reader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (reader.Read())
                        {
                            var indentId = reader.GetInt64(0);
                            if (!result.Contains(indentId))
                            {
                                result.Add(indentId);
                            }
                        }
                    }
                }

                // The second query reuses the open connection but needs its own command and
                // parameter, since the first command has already been disposed.
                using (var cmd = ctx.CreateCommand())
                {
                    // Betterments carry no indent id of their own, so the join through
                    // IndentPositionId is what links each matching betterment to its indent.
                    cmd.CommandText = "SELECT [IndentId] FROM [IndentBetterment] INNER JOIN [IndentPosition] ON [IndentBetterment].[IndentPositionId] = [IndentPosition].[IndentPositionId] WHERE [IndentBetterment].[ArticleNumber] LIKE @AdvancedSearchOptionArticleNumbers OR [IndentBetterment].[MyArticleNumber] LIKE @AdvancedSearchOptionArticleNumbers";

                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleNumbers", string.Format("%{0}%", searchArgument.AdvancedSearchOption.ArticleNumbers));

                    using (SafeDataReader reader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (reader.Read())
                        {
                            var indentId = reader.GetInt64(0);
                            // An indent that was already found through a position, or through an
                            // earlier betterment, is not added again.
                            if (!result.Contains(indentId))
                            {
                                result.Add(indentId);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
