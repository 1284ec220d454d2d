/*
 * Finds the IDs of articles whose Warning or Notice text matches the Notice value from the
 * advanced search options. Execute uses the data portal on the client or runs in place, then
 * returns result from the command that ran, with duplicate IDs removed while reading.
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
    class ArticleSearchNoticeCommand : POCommandBase<ArticleSearchNoticeCommand>
    {
        private readonly ArticleSearchArgument searchArgument;
        private List<long> result;

        private ArticleSearchNoticeCommand(ArticleSearchArgument arg)
        {
            this.searchArgument = arg;
        }
        internal static List<long> Execute(ArticleSearchArgument arg)
        {
            var cmd = new ArticleSearchNoticeCommand(arg);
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
            // Created before the query, so a run with no matches returns an empty list, not null.
            result = new List<long>();

            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;

                cmd.CommandText =
@"
SELECT 
	[Article].[ArticleId] 
FROM 
	[Article] 
WHERE 
		[Article].[Warning] LIKE @Notice 
	OR 
		[Article].[Notice] LIKE @Notice";

                // The value goes to LIKE unchanged; no % is added here, so without wildcards of
                // its own it matches only texts equal to it.
                cmd.Parameters.AddWithValue("@Notice", searchArgument.AdvancedSearchOption.Notice);

                using (var reader = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                {
                    while (reader.Read())
                    {
                        long articleId = reader.GetInt64(0);

                        // Keeps each ID once, in the order the reader returns them.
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
