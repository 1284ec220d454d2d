/*
 * Looks up the ids of articles linked to the product group set in the search argument's advanced
 * options. The static Execute builds the command and sends it through the CSLA data portal when
 * running on the client, or runs DataPortal_Execute in place otherwise, then returns the result
 * field that run filled. With no group id set, the query is skipped and the result stays null
 * rather than an empty list.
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
	class ArticleSearchArticleGroupCommand : POCommandBase<ArticleSearchArticleGroupCommand>
	{
		readonly ArticleSearchArgument searchArgument;
		/// <summary>
		/// Stays null when no group id is given; otherwise holds distinct article ids in the order
		/// the reader returned them.
		/// </summary>
		List<long> result;

		#region Constructor

		ArticleSearchArticleGroupCommand(ArticleSearchArgument arg)
		{
			this.searchArgument = arg;
		}

		#endregion

		#region Command launcher

		internal static List<long> Execute(ArticleSearchArgument arg)
		{
			ArticleSearchArticleGroupCommand newObj = new ArticleSearchArticleGroupCommand(arg);

			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					newObj = DataPortal.Execute(newObj);
				}
				catch (DataPortalException ex)
				{
					// Rethrows the exception raised inside the portal call, so callers see that
					// exception rather than the portal wrapper.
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
			if (!searchArgument.AdvancedSearchOption.ArticleGroupId.HasValue)
			{
				return;
			}

			result = new List<Int64>();

			using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
			using (SqlCommand cmd = cm.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText =
					@"
SELECT
	[ArticleId]
FROM
	[Article_ProductGroup]
WHERE
		[Article_ProductGroup].[ProductGroupId] = @ArticleGroupId";
				cmd.Parameters.AddWithValue("@ArticleGroupId", searchArgument.AdvancedSearchOption.ArticleGroupId.Value);

				using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dr.Read())
					{
						long articleId = dr.GetInt64(0);

						// Drops repeated ids; rows 5, 7, 5 give [5, 7]. Each check scans the whole
						// list.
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
