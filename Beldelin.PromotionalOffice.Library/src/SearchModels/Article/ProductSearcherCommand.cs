/*
 * Finds the articles that match every given search criterion and loads their search rows. Each
 * ProductSearcherParameterItem is routed by its key to one SQL id query, and its ids are
 * intersected with the running set. An empty intersection stops the work and leaves the empty
 * result, while a surviving set drives one ArticleSearchResultList search restricted to those ids.
 * Execute either sends the command through the CSLA data portal from the client or runs
 * DataPortal_Execute in place, then reads the _result field that DataPortal_Execute fills.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
	[Serializable]
	public class ProductSearcherCommand : CommandBase<ProductSearcherCommand>
	{
		private readonly ProductSearcherParameterList _productSearcherParameters;

		/// <summary>
		/// Set by DataPortal_Execute; on the client it comes back inside the command instance that
		/// DataPortal.Execute returns.
		/// </summary>
		private ArticleSearchResultList _result;

		private ProductSearcherCommand(ProductSearcherParameterList productSearcherParameters)
		{
			_productSearcherParameters = productSearcherParameters;
		}

		/// <summary>
		/// On the client DataPortal.Execute returns the instance that holds the result, so cmd must
		/// be reassigned, and a DataPortalException is unwrapped so callers get the business
		/// exception itself; elsewhere the query runs in place.
		/// </summary>
		public static ArticleSearchResultList Execute(ProductSearcherParameterList customerSearchParameters)
		{
			var cmd = new ProductSearcherCommand(customerSearchParameters);
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					cmd = DataPortal.Execute(cmd);
				}
				catch (DataPortalException ex)
				{
					throw ex.BusinessException;
				}
			}
			else
			{
				cmd.DataPortal_Execute();
			}
			return cmd._result;
		}

		/// <summary>
		/// The result starts empty so that every early return still gives callers a non-null list.
		/// Example: criteria giving ids [3,5,7] and then [5,7,9] narrow the set to [5,7], and a
		/// third giving [8] empties it and returns. An empty parameter list leaves ids null, and
		/// the second check returns the empty result without a final search.
		/// </summary>
		protected override void DataPortal_Execute()
		{
			_result = ArticleSearchResultList.CreateNew();

			using (var connectionManager = Database.GetConnectionManager())
			{
				List<long> ids = null;

				//first do articles that have a relation to the given search strings
				foreach (var productSearcherParameterItem in _productSearcherParameters)
				{
					var artIds = DoIdSearchForParameter(connectionManager, productSearcherParameterItem);
					ids = CreateCombinedList(ids, artIds);
					// Once the intersection is empty no later criterion can add ids back, so the
					// remaining queries are skipped.
					if (ids == null || ids.Count == 0)
					{
						return;  //if nothing found, we have to do a search for every parameter
					}
				}

				if (ids == null)
				{
					return;
				}

				//then do the final search
				var argument = ArticleSearchArgument.CreateArticleIdRestricted(ids);
				argument.ShowAllRows = true;
				_result = ArticleSearchResultList.Search(argument);
			}
		}

		/// <summary>
		/// Keys outside the three handled here throw NotImplementedException, which aborts the
		/// whole search.
		/// </summary>
		private List<long> DoIdSearchForParameter(ConnectionManager<SqlConnection> connectionManager, ProductSearcherParameterItem productSearcherParameterItem)
		{
			switch (productSearcherParameterItem.Searchkey)
			{
				case ProductSearcherKeyEnum.Idea:
					return DoIdSearchForIdea(connectionManager, productSearcherParameterItem);

				case ProductSearcherKeyEnum.ProductGroup:
					return DoIdSearchForProductGroup(connectionManager, productSearcherParameterItem);

				case ProductSearcherKeyEnum.OwnProductNumber:
					return DoIdSearchForOwnProductNumber(connectionManager, productSearcherParameterItem);

				default:
					throw new NotImplementedException();
			}
		}


		/// <summary>
		/// Returns the targets of LinkIdea rows whose source idea contains the value in Show or
		/// Description. The value is wrapped as %value%, and a null value formats to %%, which
		/// matches any non-null text. Duplicate ids are dropped, keeping first-seen order.
		/// </summary>
		private List<long> DoIdSearchForIdea(ConnectionManager<SqlConnection> connectionManager, ProductSearcherParameterItem productSearcherParameterItem)
		{
			var ids = new List<long>();
			using (var cmd = connectionManager.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = @"
SELECT 
	[LinkIdea].[TargetId] 
FROM 
	[LinkIdea] 
WHERE 
	[LinkIdea].[SourceId] IN 
	(
		SELECT 
			[Idea].[IdeaId] 
		FROM 
			[Idea] 
		WHERE 
			[Idea].[Show] LIKE @searchString OR 
			[Idea].[Description] LIKE @searchString
	)";
				cmd.Parameters.AddWithValue("@searchString", string.Format("%{0}%", productSearcherParameterItem.SearchValue));

				using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dataReader.Read())
					{
						var id = dataReader.GetInt64(0);
						if (!ids.Contains(id))
						{
							ids.Add(id);
						}
					}
				}
			}
			return ids;
		}

		/// <summary>
		/// Same pattern as the idea search, but returns the articles linked through
		/// Article_ProductGroup to any ArticleGroup whose Show or Description contains the value.
		/// </summary>
		private List<long> DoIdSearchForProductGroup(ConnectionManager<SqlConnection> connectionManager, ProductSearcherParameterItem productSearcherParameterItem)
		{
			var ids = new List<long>();
			using (var cmd = connectionManager.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = @"
SELECT 
	[Article_ProductGroup].[ArticleId] 
FROM 
	[Article_ProductGroup]
WHERE 
	[Article_ProductGroup].[ProductGroupId] IN 
	(
		SELECT 
			[ArticleGroup].[ArticleGroupId] 
		FROM 
			[ArticleGroup] 
		WHERE 
			[ArticleGroup].[Show] LIKE @searchString OR 
			[ArticleGroup].[Description] LIKE @searchString
	)";
				cmd.Parameters.AddWithValue("@searchString", string.Format("%{0}%", productSearcherParameterItem.SearchValue));

				using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dataReader.Read())
					{
						var id = dataReader.GetInt64(0);
						if (!ids.Contains(id))
						{
							ids.Add(id);
						}
					}
				}
			}
			return ids;
		}

		/// <summary>
		/// Substring match on MyArticleNumber, so a value of 12 also finds 512 or 1203.
		/// </summary>
		private List<long> DoIdSearchForOwnProductNumber(ConnectionManager<SqlConnection> connectionManager, ProductSearcherParameterItem productSearcherParameterItem)
		{
			var ids = new List<long>();
			using (var cmd = connectionManager.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = @"
SELECT 
	[Article].[ArticleId] 
FROM 
	[Article] 
WHERE 
	[Article].[MyArticleNumber] LIKE @searchString";
				cmd.Parameters.AddWithValue("@searchString", string.Format("%{0}%", productSearcherParameterItem.SearchValue));

				using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dataReader.Read())
					{
						var id = dataReader.GetInt64(0);
						if (!ids.Contains(id))
						{
							ids.Add(id);
						}
					}
				}
			}
			return ids;
		}

		/// <summary>
		/// Intersects two id lists, keeping the order of the first. A null side means no criterion
		/// has been applied yet, so the other list is returned as is.
		/// </summary>
		private static List<long> CreateCombinedList(List<long> articleIds, List<long> resultIds)
		{
			if (articleIds == null)
			{
				return resultIds;
			}
			if (resultIds == null)
			{
				return articleIds;
			}
			var combinedList = new List<long>();
			foreach (var articleId in articleIds)
			{
				if (resultIds.Contains(articleId))
				{
					combinedList.Add(articleId);
				}
			}
			return combinedList;
		}
	}
}
