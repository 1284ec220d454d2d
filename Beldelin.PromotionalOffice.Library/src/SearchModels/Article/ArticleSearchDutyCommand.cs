/*
 * Looks up the article IDs linked to the duty chosen in the advanced search options and returns
 * them as a list without duplicates. Execute runs the command through the data portal on the
 * client or directly elsewhere, then reads result from the command that ran.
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
using Devart.Data.SqlServer;

#endregion

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    [Serializable]
    class ArticleSearchDutyCommand : POCommandBase<ArticleSearchDutyCommand>
    {
        private readonly ArticleSearchArgument searchArgument;
        /// <summary>
        /// Stays null when no DutyId is set, so Execute then returns null rather than an empty
        /// list; a run with a DutyId but no matches returns an empty list.
        /// </summary>
        private List<long> result;

        private ArticleSearchDutyCommand(ArticleSearchArgument arg)
        {
            this.searchArgument = arg;
        }

        internal static List<long> Execute(ArticleSearchArgument arg)
        {
            var cmd = new ArticleSearchDutyCommand(arg);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                try
                {
                    // The executed command comes back from the portal, so cmd is replaced before
                    // result is read.
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                { throw ex.BusinessException; }
            else
                cmd.DataPortal_Execute();
            return cmd.result;
        }

        protected override void DataPortal_Execute()
        {
            if (!searchArgument.AdvancedSearchOption.DutyId.HasValue)
            {
                return;
            }

            result = new List<long>();

            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;

                cmd.CommandText =
@"
SELECT
	[LinkDuty].[TargetId]
FROM
	[LinkDuty]
WHERE
		[LinkDuty].[SourceId] = @DutyId
	AND
		[LinkDuty].[PrimaryReferenceTypeId] = 8";
                // DutyId is known to have a value here because the method returned early
                // otherwise.
                cmd.Parameters.AddWithValue("@DutyId", searchArgument.AdvancedSearchOption.DutyId.Value);

                using (var reader = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                {
                    while (reader.Read())
                    {
                        long articleId = reader.GetInt64(0);

                        // Contains keeps the first occurrence of each TargetId, so order follows
                        // the reader and a target reached through several link rows appears once.
                        if (!result.Contains(articleId))
                        {
                            result.Add(articleId);
                        }
                    }
                }
            }
        }
    }
}
