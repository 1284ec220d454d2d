/*
 * Collects the ids of tenders that contain a given article number fragment, either in a tender
 * position or in a betterment row attached to a position. Execute sends the command through the
 * CSLA data portal on the client and runs it in place elsewhere; DataPortal_Execute fills the
 * result list that Execute then returns.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Tender
{
    #region Datenportal

    [Serializable]
    internal class TenderSearchArticleNumbersCommand : POCommandBase<TenderSearchArticleNumbersCommand>
    {
        private readonly TenderSearchArgument searchArgument;

        private List<long> result;

        private TenderSearchArticleNumbersCommand(TenderSearchArgument arg)
            : base()
        {
            searchArgument = arg;
        }

        /// <summary>
        /// A DataPortalException is unwrapped to its business exception; other exceptions pass
        /// through unchanged.
        /// </summary>
        internal static List<long> Execute(TenderSearchArgument arg)
        {
            var cmd = new TenderSearchArticleNumbersCommand(arg);
            if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = Csla.DataPortal.Execute<TenderSearchArticleNumbersCommand>(cmd);
                }
                catch (Csla.DataPortalException exception)
                {
                    throw exception.BusinessException;
                }

            }
            else
            {
                cmd.DataPortal_Execute();
            }
            // On the client, cmd is the instance returned by the data portal, which carries the
            // result.
            return cmd.result;
        }

        protected override void DataPortal_Execute()
        {
            // Both queries add to this list and skip duplicates, so position matches come first
            // and betterment matches only add new tender ids.
            result = new List<long>();

            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandText = @"SELECT [TenderId] FROM [TenderPosition] WHERE [ArticleNumber] LIKE @AdvancedSearchOptionArticleNumbers OR [MyArticleNumber] LIKE @AdvancedSearchOptionArticleNumbers";
                    cmd.CommandType = CommandType.Text;
                    // The fragment is wrapped in % for a contains-match against both ArticleNumber
                    // and MyArticleNumber; a null ArticleNumbers formats as "%%".
                    cmd.Parameters.AddWithValue(@"@AdvancedSearchOptionArticleNumbers", String.Format("%{0}%", searchArgument.AdvancedSearchOption.ArticleNumbers));

                    using (var rd = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (rd.Read())
                        {
                            var id = rd.GetInt64(0);
                            if (!result.Contains(id))
                            {
                                result.Add(id);
                            }
                        }
                    }
                }

                using (var cmd = cm.CreateCommand())
                {
                    // Betterment rows carry no tender id themselves, so the join to TenderPosition
                    // supplies it.
                    cmd.CommandText = @"SELECT [TenderId] FROM [TenderBetterment] INNER JOIN [TenderPosition] ON [TenderBetterment].[TenderPositionId] = [TenderPosition].[TenderPositionId] WHERE [TenderBetterment].[ArticleNumber] LIKE @AdvancedSearchOptionArticleNumbers OR [TenderBetterment].[MyArticleNumber] LIKE @AdvancedSearchOptionArticleNumbers";
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue(@"@AdvancedSearchOptionArticleNumbers", String.Format("%{0}%", searchArgument.AdvancedSearchOption.ArticleNumbers));

                    using (var rd = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (rd.Read())
                        {
                            var id = rd.GetInt64(0);
                            if (!result.Contains(id))
                            {
                                result.Add(id);
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion
}
