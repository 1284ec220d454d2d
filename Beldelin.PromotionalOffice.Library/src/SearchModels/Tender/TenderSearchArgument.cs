/*
 * Builds tender search arguments through factories, since the constructor is private, and holds
 * the tender advanced options. Most factories fill the base filter list with open, closed and all,
 * select one by position, and may fill the base Restriction. The history factory instead sets up a
 * single history filter and restricts by tender number. GetAdvancedSearchOptionExceptionString
 * renders every advanced option as text.
 */
using System;
using System.Text;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchArgument;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Tender
{
	[Serializable]
	public class TenderSearchArgument : SearchBaseArgument
	{
		/// <summary>
		/// Created with the argument and only readable, so options are edited on this one object.
		/// </summary>
		readonly TenderAdvancedSearchOption advancedSearchOption = new TenderAdvancedSearchOption();

		#region Constructor

		TenderSearchArgument()
		{
		}

		#endregion

		#region Properties

		public TenderAdvancedSearchOption AdvancedSearchOption
		{
			get { return advancedSearchOption; }
		}

		#endregion

		/// <summary>
		/// Adds open, closed and all in that order and selects index 0, the only-open filter.
		/// </summary>
		public static TenderSearchArgument CreateNonRestricted()
		{
			TenderSearchArgument searchArgument = new TenderSearchArgument();
			searchArgument.FilterList.Add(new FilterOptionItem("TenderFilterOption_OnlyOpen"));
			searchArgument.FilterList.Add(new FilterOptionItem("TenderFilterOption_OnlyClosed"));
			searchArgument.FilterList.Add(new FilterOptionItem("TenderFilterOption_All"));
			searchArgument.SelectedFilter = searchArgument.FilterList[0];
			return searchArgument;
		}

		/// <summary>
		/// Switches to index 2, the all filter, which depends on the Add order in
		/// CreateNonRestricted.
		/// </summary>
		public static TenderSearchArgument CreateNonRestrictedDefaultAll()
		{
			TenderSearchArgument searchArgument = CreateNonRestricted();
			searchArgument.SelectedFilter = searchArgument.FilterList[2];
			return searchArgument;
		}

		/// <summary>
		/// Starts from the all filter; the id becomes its decimal string and infoText becomes the
		/// display text.
		/// </summary>
		public static TenderSearchArgument CreateArticleRestricted(long articleId, string infoText)
		{
			TenderSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
			searchArgument.Restriction.RestrictionType = "Article";
			searchArgument.Restriction.RestrictionValue = articleId.ToString();

			searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForArticle";
			searchArgument.Restriction.ShowTextNonTranslated = infoText;
			return searchArgument;
		}

		/// <summary>
		/// Unlike the other restricted factories, this one keeps the only-open filter from
		/// CreateNonRestricted, so a customer search starts with open tenders only.
		/// </summary>
		public static TenderSearchArgument CreateCustomerRestricted(long customerId, string customerName)
		{
			TenderSearchArgument searchArgument = CreateNonRestricted();
			searchArgument.Restriction.RestrictionType = "Customer";
			searchArgument.Restriction.RestrictionValue = customerId.ToString();
			searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForCustomer";
			searchArgument.Restriction.ShowTextNonTranslated = customerName;
			return searchArgument;
		}

		/// <summary>
		/// The nested initializers add to the existing FilterList and set properties on the
		/// existing Restriction rather than replacing either object. The value is the tender number
		/// itself, not an id, and only the history filter is offered.
		/// </summary>
		public static TenderSearchArgument HistoryRestricted(string tenderNumber)
		{
			TenderSearchArgument searchArgument = new TenderSearchArgument
			{                
				FilterList = { new FilterOptionItem("TenderFilterOption_TenderHistory") },
				Restriction = {RestrictionType = "HistorySearch", RestrictionValue = tenderNumber, ShowTextTranslated = "SearchFilteredForTenderHistory", ShowTextNonTranslated = tenderNumber},
			};
			// Must follow the initializer, since FilterList is empty until the initializer has
			// added the history filter.
			searchArgument.SelectedFilter = searchArgument.FilterList[0];
			return searchArgument;
		}

		public static TenderSearchArgument CreateIndentRestricted(long indentId, string indentNumberFull)
		{
			// Starts from the all filter, so tenders of one indent show in every state.
			TenderSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
			searchArgument.Restriction.RestrictionType = "Indent";
			searchArgument.Restriction.RestrictionValue = indentId.ToString();
			searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForIndent";
			searchArgument.Restriction.ShowTextNonTranslated = indentNumberFull;
			return searchArgument;

		}

		/// <summary>
		/// Writes all six advanced options as name = 'value' lines; a null NumberRangeId prints as
		/// empty quotes.
		/// </summary>
		protected internal override string GetAdvancedSearchOptionExceptionString()
		{
			var sb = new StringBuilder();
			sb.AppendLine(String.Format("AdvancedSearchOption.ArticleText = '{0}'", AdvancedSearchOption.ArticleText));
			sb.AppendLine(String.Format("AdvancedSearchOption.BettermentDetailName = '{0}'", AdvancedSearchOption.BettermentDetailName));
			sb.AppendLine(String.Format("AdvancedSearchOption.DebitorNumber = '{0}'", AdvancedSearchOption.DebitorNumber));
			sb.AppendLine(String.Format("AdvancedSearchOption.SupplierName = '{0}'", AdvancedSearchOption.SupplierName));
			sb.AppendLine(String.Format("AdvancedSearchOption.ArticleNumbers = '{0}'", AdvancedSearchOption.ArticleNumbers));
			sb.AppendLine(String.Format("AdvancedSearchOption.NumberRangeId = '{0}'", AdvancedSearchOption.NumberRangeId));
			return sb.ToString();
		}
	}
}
