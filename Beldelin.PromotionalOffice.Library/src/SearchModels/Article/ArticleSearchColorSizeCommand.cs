/*
 * Finds the ids of articles linked to a color, a size or both, taken from the search argument's
 * advanced options. Execute routes the command through the CSLA data portal on the client or runs
 * DataPortal_Execute in place, then returns its result. The WHERE clause is assembled from
 * whichever options are set, and each set option adds its own parameter. Unlike the other article
 * lookups, the result list is created before any check, so an empty match yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System.Text;

using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
	[Serializable]
	class ArticleSearchColorSizeCommand : POCommandBase<ArticleSearchColorSizeCommand>
	{
		readonly ArticleSearchArgument searchArgument;
		/// <summary>
		/// Set to a new list at the start of every DataPortal_Execute run, so it is never null
		/// after a run.
		/// </summary>
		List<long> result;

		#region Constructor

		ArticleSearchColorSizeCommand(ArticleSearchArgument arg)
		{
			this.searchArgument = arg;
		}

		#endregion

		#region Command launcher

		internal static List<long> Execute(ArticleSearchArgument arg)
		{
			ArticleSearchColorSizeCommand newObj = new ArticleSearchColorSizeCommand(arg);

			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					newObj = DataPortal.Execute(newObj);
				}
				catch (DataPortalException ex)
				{
					// Rethrows the exception raised inside the portal call instead of the portal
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
			result = new List<Int64>();

			using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
			using (SqlCommand cmd = cm.CreateCommand())
			{
				// Collects one condition per set option; with both set it reads "[ColorId] =
				// @ColorId", then " AND ", then "[SizeId] = @SizeId", each on its own line.
				StringBuilder whereBuilder = new StringBuilder();
				if (searchArgument.AdvancedSearchOption.ColorId.HasValue)
				{
					AppendToBuilderWithAndIfNotEmpty(whereBuilder, "[LinkArticleColorSize].[ColorId] = @ColorId");
					cmd.Parameters.AddWithValue("@ColorId", searchArgument.AdvancedSearchOption.ColorId.Value);
				}
				if (searchArgument.AdvancedSearchOption.SizeId.HasValue)
				{
					AppendToBuilderWithAndIfNotEmpty(whereBuilder, "[LinkArticleColorSize].[SizeId] = @SizeId");
					cmd.Parameters.AddWithValue("@SizeId", searchArgument.AdvancedSearchOption.SizeId.Value);
				}


				cmd.CommandType = CommandType.Text;
				// The built conditions follow WHERE directly, so the query covers exactly the
				// options added above.
				cmd.CommandText =
					@"
SELECT 
	[LinkArticleColorSize].[ArticleId] 
FROM 
	[LinkArticleColorSize] 
WHERE" + whereBuilder;

				using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dr.Read())
					{
						long articleId = dr.GetInt64(0);

						// Each article id is kept once, even if several color/size rows link to
						// it.
						if (!result.Contains(articleId))
						{
							result.Add(articleId);
						}
					}
				}
			}
		}

		/// <summary>
		/// Joins conditions with AND: puts " AND " on its own line before every condition except
		/// the first, then adds the condition followed by a line break.
		/// </summary>
		static void AppendToBuilderWithAndIfNotEmpty(StringBuilder stringBuilder, string text)
		{
			if (stringBuilder.Length != 0)
			{
				stringBuilder.AppendLine(" AND ");
			}

			stringBuilder.AppendLine(text);
		}
	}
}
