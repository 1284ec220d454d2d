/*
 * Looks up the ids of articles whose catalog page equals the page set in the search argument's
 * advanced options. Execute runs the command through the CSLA data portal on the client, or calls
 * DataPortal_Execute directly elsewhere, and returns the result field. When no catalog page is
 * set, no query runs and the returned list is null, not empty.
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
	class ArticleSearchCatalogPageCommand : POCommandBase<ArticleSearchCatalogPageCommand>
	{
		readonly ArticleSearchArgument searchArgument;
		/// <summary>
		/// Null unless a catalog page was given; otherwise a list of distinct article ids.
		/// </summary>
		List<long> result;

		#region Constructor

		ArticleSearchCatalogPageCommand(ArticleSearchArgument arg)
		{
			this.searchArgument = arg;
		}

		#endregion

		#region Command launcher

		internal static List<long> Execute(ArticleSearchArgument arg)
		{
			ArticleSearchCatalogPageCommand newObj = new ArticleSearchCatalogPageCommand(arg);

			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					newObj = DataPortal.Execute(newObj);
				}
				catch (DataPortalException ex)
				{
					// Unwraps the portal error and rethrows the exception raised inside the call.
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
			// Returning here leaves result null, which callers receive as is.
			if (!searchArgument.AdvancedSearchOption.CatalogPage.HasValue)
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
	[Article].[ArticleId] 
FROM 
	[Article] 
WHERE 
	[Article].[CatalogPage] = @CatalogPage";
				cmd.Parameters.AddWithValue("@CatalogPage", searchArgument.AdvancedSearchOption.CatalogPage.Value);

				using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dr.Read())
					{
						long articleId = dr.GetInt64(0);

						// Keeps each id once, in first-seen order; ids 3, 3, 9 give [3, 9].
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
