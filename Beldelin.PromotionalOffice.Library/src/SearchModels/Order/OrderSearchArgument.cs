/*
 * Builds order search arguments from a fixed set of factory methods and holds the order-specific
 * advanced options. Each factory fills the base filter list, picks the selected filter by
 * position, and restricted variants also fill the base Restriction with a type name, an id string
 * and display texts. The constructor is private, so the factories are the only way to obtain an
 * instance. GetAdvancedSearchOptionExceptionString renders some of the advanced options as text.
 */
using System;
using System.Globalization;
using System.Text;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchArgument;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
	[Serializable]
	public class OrderSearchArgument : SearchBaseArgument
	{
		/// <summary>
		/// Created with the argument and exposed read-only, so callers change the options in place
		/// and never swap the object.
		/// </summary>
		readonly OrderAdvancedSearchOption advancedSearchOption = new OrderAdvancedSearchOption();

		#region Constructor

		OrderSearchArgument()
		{
		}

		#endregion

		#region Properties

		public OrderAdvancedSearchOption AdvancedSearchOption
		{
			get { return advancedSearchOption; }
		}

		#endregion

		/// <summary>
		/// Offers open, closed and all, in that order, and selects index 0, the only-open filter.
		/// </summary>
		public static OrderSearchArgument CreateNonRestricted()
		{
			OrderSearchArgument searchArgument = new OrderSearchArgument();
			searchArgument.FilterList.Add(new FilterOptionItem("OrderFilterOption_OnlyOpen"));
			searchArgument.FilterList.Add(new FilterOptionItem("OrderFilterOption_OnlyClosed"));
			searchArgument.FilterList.Add(new FilterOptionItem("OrderFilterOption_All"));
			searchArgument.SelectedFilter = searchArgument.FilterList[0];
			return searchArgument;
		}

		/// <summary>
		/// Same three filters, but selects index 2, the all filter; this depends on the order of
		/// the Add calls.
		/// </summary>
		public static OrderSearchArgument CreateNonRestrictedDefaultAll()
		{
			OrderSearchArgument searchArgument = new OrderSearchArgument();
			searchArgument.FilterList.Add(new FilterOptionItem("OrderFilterOption_OnlyOpen"));
			searchArgument.FilterList.Add(new FilterOptionItem("OrderFilterOption_OnlyClosed"));
			searchArgument.FilterList.Add(new FilterOptionItem("OrderFilterOption_All"));
			searchArgument.SelectedFilter = searchArgument.FilterList[2];
			return searchArgument;
		}

		/// <summary>
		/// A single filter, so the user cannot choose closed or all orders.
		/// </summary>
		public static OrderSearchArgument CreateOnlyOpenRestricted()
		{
			OrderSearchArgument searchArgument = new OrderSearchArgument();
			searchArgument.FilterList.Add(new FilterOptionItem("OrderFilterOption_OnlyOpen"));
			searchArgument.SelectedFilter = searchArgument.FilterList[0];
			return searchArgument;
		}

		/// <summary>
		/// Starts from the all filter, so the restricted search covers orders in every state. The
		/// id is stored as an invariant-culture string, e.g. 1234 becomes "1234".
		/// ShowTextTranslated receives a key text, and ShowTextNonTranslated receives the caller's
		/// info text unchanged.
		/// </summary>
		public static OrderSearchArgument CreateArticleRestricted(long articleId, string infoText)
		{
			OrderSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
			searchArgument.Restriction.RestrictionType = "Article";
			searchArgument.Restriction.RestrictionValue = Convert.ToString(articleId, CultureInfo.InvariantCulture);
			searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForArticle";
			searchArgument.Restriction.ShowTextNonTranslated = infoText;
			return searchArgument;
		}

		/// <summary>
		/// Same pattern as the article restriction, with type "Indent"; the full indent number is
		/// used as the display text.
		/// </summary>
		public static OrderSearchArgument CreateIndentRestricted(long indentId, string indentNumberFull)
		{
			OrderSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
			searchArgument.Restriction.RestrictionType = "Indent";
			searchArgument.Restriction.RestrictionValue = Convert.ToString(indentId, CultureInfo.InvariantCulture);
			searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForIndent";
			searchArgument.Restriction.ShowTextNonTranslated = indentNumberFull;
			return searchArgument;

		}

		/// <summary>
		/// Writes four of the advanced options as name = 'value' lines; e.g. ArticleText "pen"
		/// gives AdvancedSearchOption.ArticleText = 'pen', and a null value gives empty quotes.
		/// </summary>
		protected internal override string GetAdvancedSearchOptionExceptionString()
		{
			var sb = new StringBuilder();
			sb.AppendLine(String.Format("AdvancedSearchOption.ShowOrdersAtProductionSuppliers = '{0}'", AdvancedSearchOption.ShowOrdersAtProductionSuppliers));
			sb.AppendLine(String.Format("AdvancedSearchOption.ArticleOrderNumber = '{0}'", AdvancedSearchOption.ArticleOrderNumber));
			sb.AppendLine(String.Format("AdvancedSearchOption.ArticleText = '{0}'", AdvancedSearchOption.ArticleText));
			sb.AppendLine(String.Format("AdvancedSearchOption.IndentCategorieId = '{0}'", AdvancedSearchOption.IndentCategorieId));		
			return sb.ToString();
		}

		#region Lazy methods

		/// <summary>
		/// Shortcut that passes the item's ArticleId and uses its ArticleNumber as the info text.
		/// </summary>
		public static OrderSearchArgument CreateArticleRestricted(Article.ArticleSearchResultItem articleSearchResultItem)
		{
			return OrderSearchArgument.CreateArticleRestricted(articleSearchResultItem.ArticleId, articleSearchResultItem.ArticleNumber);
		}

		/// <summary>
		/// Shortcut that takes the indent id and full number from an overview item.
		/// </summary>
		public static OrderSearchArgument CreateIndentRestricted(Models.IndentManagement.IndentPositionStateOverviewItem indentPositionStateOverviewItem)
		{
			return OrderSearchArgument.CreateIndentRestricted(indentPositionStateOverviewItem.IndentId, indentPositionStateOverviewItem.IndentNumberFull);
		}

		/// <summary>
		/// Shortcut that takes the indent id and full number from an indent search result item.
		/// </summary>
		public static OrderSearchArgument CreateIndentRestricted(Indent.IndentSearchResultItem indentSearchResultItem)
		{
			return OrderSearchArgument.CreateIndentRestricted(indentSearchResultItem.IndentId, indentSearchResultItem.IndentNumberFull);
		}

		#endregion
	}
}
