/*
 * Runs an article search through the provider chosen from the selected filter and returns its
 * result list. Execute goes through the CSLA data portal on the client or calls DataPortal_Execute
 * directly, and turns any failure into the exception built by
 * SearchException.CreateSearchException with the search argument.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
	[Serializable]
	class ArticleSearchCommand : POCommandBase<ArticleSearchCommand>
	{
		readonly ArticleSearchArgument _searchArgument;
		ArticleSearchResultList _searchResult;

		#region Constructor

		private ArticleSearchCommand(ArticleSearchArgument searchArgument)
		{
			_searchArgument = searchArgument;
		}

		#endregion

		internal static ArticleSearchResultList Execute(ArticleSearchArgument arg)
		{
			try
			{
				ArticleSearchCommand newObj = new ArticleSearchCommand(arg);

				if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
				{
					try
					{
						newObj = DataPortal.Execute(newObj);
					}
					catch (DataPortalException ex)
					{
						throw ex.BusinessException;
					}
				}
				else
				{
					newObj.DataPortal_Execute();
				}

				return newObj._searchResult;
			}
			catch (Exception ex)
			{
				// Catches every exception, including a business exception rethrown just above, and
				// wraps it with the argument that produced it.
				throw SearchException.CreateSearchException(arg, ex);
			}
		}

		#region Command methods

		protected override void DataPortal_Execute()
		{
			var searcherInstance = ArticleSearchProvider.GetSearchProvider(GetProductSearchProvider());
			IArticleSearchResult searchResult = searcherInstance.Search(_searchArgument);

			// Results over 300 rows are cut down to a small list unless ShowAllRows is set; 301
			// rows give the small list, while 300 rows pass through whole.
			if (searchResult.Result.Count > 300 && !_searchArgument.ShowAllRows)
			{
				_searchResult = ArticleSearchResultList.CreateSmallList(searchResult.Result);
				return;
			}

			_searchResult = searchResult.Result;
		}

		ArticleSearchProviders GetProductSearchProvider()
		{
			// The name is compared ignoring case under the invariant culture; any other filter
			// name selects the database provider.
			if (_searchArgument.SelectedFilter.FilterName.Equals("articlefilteroption_promotionalcontent",
					StringComparison.InvariantCultureIgnoreCase))
				return ArticleSearchProviders.PromotionalContent;

			return ArticleSearchProviders.PromotionalOfficeDatabase;
		}

		#endregion
	}
}
