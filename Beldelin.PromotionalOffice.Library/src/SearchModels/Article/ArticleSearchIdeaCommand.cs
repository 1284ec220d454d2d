/*
 * Finds the ids of articles linked to the idea set in the search argument's advanced options.
 * Execute sends the command through the CSLA data portal on the client or runs DataPortal_Execute
 * directly, then returns the result field. Without an idea id the query is skipped and the result
 * is null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
	[Serializable]
	class ArticleSearchIdeaCommand : POCommandBase<ArticleSearchIdeaCommand>
	{
		readonly ArticleSearchArgument searchArgument;
		/// <summary>
		/// Null if no idea id was given; otherwise the distinct target ids of the matching link
		/// rows.
		/// </summary>
		List<long> result;

		#region Constructor

		ArticleSearchIdeaCommand(ArticleSearchArgument arg)
		{
			this.searchArgument = arg;
		}

		#endregion

		#region Command launcher

		internal static List<long> Execute(ArticleSearchArgument arg)
		{
			ArticleSearchIdeaCommand newObj = new ArticleSearchIdeaCommand(arg);

			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					newObj = DataPortal.Execute(newObj);
				}
				catch (DataPortalException ex)
				{
					// Rethrows the exception raised inside the portal call rather than the portal
					// wrapper.
					throw ex.BusinessException;
				}
			}
			else
			{
				newObj.DataPortal_Execute();
			}

			return newObj.result;
		}

		#endregion

		protected override void DataPortal_Execute()
		{
			if (!searchArgument.AdvancedSearchOption.IdeaId.HasValue)
			{
				return;
			}

			result = new List<Int64>();

			using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
			using (SqlCommand cmd = cm.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				// Reads only link rows whose source is the idea and whose PrimaryReferenceTypeId
				// is 8; each row's TargetId is taken as an article id.
				cmd.CommandText =
					@"
SELECT
	[LinkIdea].[TargetId]
FROM
	[LinkIdea]
WHERE
		[LinkIdea].[SourceId] = @IdeaId
	AND
		[LinkIdea].[PrimaryReferenceTypeId] = 8";

				cmd.Parameters.AddWithValue("@IdeaId", searchArgument.AdvancedSearchOption.IdeaId.Value);
				using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dr.Read())
					{
						long articleId = dr.GetInt64(0);

						// Skips an id already collected, so each article appears once.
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
