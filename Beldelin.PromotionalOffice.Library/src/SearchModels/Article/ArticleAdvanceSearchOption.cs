/*
 * Defines the article search argument and its advanced options. Arguments are created only through
 * static factories, each of which sets up a filter list, the default selected filter, an optional
 * restriction and the active-article setting. ShowActivArticleSelection can be locked: once
 * ShowActivArticleSelectionFixed is true its setter ignores new values, so the factories assign
 * the value before setting the flag. Some filter entries are added only when the current user's
 * company rights allow them, which shifts the positions of later entries.
 * GetAdvancedSearchOptionExceptionString renders the option values as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchArgument;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
	/// <summary>
	/// Empty subclass that fixes the generic base to ShowActivArticleSelectionEnum.
	/// </summary>
	[Serializable]
	public class ShowActivArticleSelectionEnumBindingList : POEnumBindingListBase<ShowActivArticleSelectionEnum>
	{
	}

	[Serializable]
	public class ArticleAdvancedSearchOption
	{
		#region Fields

		private ShowActivArticleSelectionEnum showActivArticleSelection;

		#endregion

		public ArticleAdvancedSearchOption()
		{
            // Runs while ShowActivArticleSelectionFixed is still false, so the default of only
            // active articles is actually stored.
            ShowActivArticleSelection = ShowActivArticleSelectionEnum.ShowOnlyActivArticles;
            PriceQuantity = 1;
		}

		#region Properties

		#region ShowActivArticleSelection / ShowActivArticleSelectionFixed

		/// <summary>
		/// Filter: Show only activ articles
		/// </summary>
		public ShowActivArticleSelectionEnum ShowActivArticleSelection
		{
			get
			{
				return this.showActivArticleSelection;
			}
			set
			{
				// Writes while the option is fixed are dropped without an error; setting
				// ShowAllArticles after a factory has fixed the option leaves
				// ShowOnlyActivArticles in place.
				if (!this.ShowActivArticleSelectionFixed)
				{
					this.showActivArticleSelection = value;
				}
			}
		}

		/// <summary>
		/// "Show only activ articles" can't be changed by the user
		/// </summary>
		public bool ShowActivArticleSelectionFixed { get; internal set; }

		#endregion

		/// <summary>
		/// Defaults to 1 from the constructor; the nullable options start as null.
		/// </summary>
		public int PriceQuantity { get; set; }
		public decimal? MinimumPrice { get; set; }
		public decimal? MaximumPrice { get; set; }
		public int? ColorId { get; set; }
		public int? SizeId { get; set; }
		public int? DutyId { get; set; }
		public long? ArticleGroupId { get; set; }
		public int? IdeaId { get; set; }
		public int? CatalogPage { get; set; }
		public string Notice { get; set; }

		#endregion
	}

	[Serializable]
	public class ArticleSearchArgument : SearchBaseArgument
	{
		#region Fields

		/// <summary>
		/// Created with each argument and never replaced, so every argument starts from the option
		/// constructor's defaults.
		/// </summary>
		private readonly ArticleAdvancedSearchOption advancedSearchOption = new ArticleAdvancedSearchOption();

		#endregion

	    /// <summary>
	    /// Private, so instances come only from the static factories below.
	    /// </summary>
	    private ArticleSearchArgument()
		{
		}

		#region Properties

		public ArticleAdvancedSearchOption AdvancedSearchOption
		{
			get
			{
				return this.advancedSearchOption;
			}
		}

        public Boolean ShowAllRows { get; set; }

		#endregion

		#region Factories

		/// <summary>
		/// Adds up to seven filters in a fixed order, with "All" first so it becomes the default
		/// selection. The promotional content and production article entries depend on the current
		/// user's company rights; a user with neither right gets five entries.
		/// </summary>
		public static ArticleSearchArgument CreateNonRestricted()
		{
			var argument = new ArticleSearchArgument();

			argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_All"));
			
			// Evaluated on each call against the current principal, so the list can differ between
			// users.
			if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.PromotionalContent))
			{
				argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_PromotionalContent"));
			}

			argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlySimpleArticles"));
			argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyBetterments"));
			argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyPackets"));
			argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyExpenses"));
			if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.CanUseProductionArticle))
			{
				argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyProductionArticles"));
			}
			
            argument.SelectedFilter = argument.FilterList[0]; // select first entry as default
			return argument;
		}


        /// <summary>
        /// Creates a search argument for pure articlesearch for the online arrticle search 
        /// </summary>
        /// <param name="showActivArticleSelection">Determines show all articles or only active</param>
        /// <param name="searchString">string from user search</param>
    	/// <returns>created search argument</returns>
        public static ArticleSearchArgument CreateNonRestricted(string searchString, ShowActivArticleSelectionEnum showActivArticleSelection)
        {
            // CreateNonRestricted leaves the option unfixed, so the passed selection is stored.
            var argument = CreateNonRestricted();
            argument.AdvancedSearchOption.ShowActivArticleSelection = showActivArticleSelection;
            argument.SearchString = searchString;
            return argument;
        }

        /// <summary>
        /// Offers only the betterments filter and locks the search to active articles. The ids are
        /// comma-joined into the restriction value: 3 and 7 give "3,7", and an empty list gives an
        /// empty value.
        /// </summary>
        public static ArticleSearchArgument CreateForUseInTenderOrIndentAsBetterment(List<long> articleIds, string infoText)
		{
			var argument = new ArticleSearchArgument();

			argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyBetterments"));

			argument.SelectedFilter = argument.FilterList[0]; 

			// The value is set before the lock; in the reverse order the setter would ignore it.
			argument.AdvancedSearchOption.ShowActivArticleSelection = ShowActivArticleSelectionEnum.ShowOnlyActivArticles;
			argument.AdvancedSearchOption.ShowActivArticleSelectionFixed = true;

			var sb = new StringBuilder();
			foreach (var articleId in articleIds)
			{
				if (sb.Length != 0)
				{
					sb.Append(",");
				}
				sb.Append(articleId);
			}
			argument.Restriction.RestrictionType = "SearchForUseInTenderOrIndentAsBetterment";
			argument.Restriction.RestrictionValue = sb.ToString();
			argument.Restriction.ShowTextTranslated = "SearchFilteredForArticle";
			argument.Restriction.ShowTextNonTranslated = infoText;

			return argument;
		}

        /// <summary>
        /// Five filters without any rights check, and a restriction type without a value; only
        /// active articles, locked.
        /// </summary>
        public static ArticleSearchArgument CreateForAddAsAutomaticLink()
        {
            var argument = new ArticleSearchArgument();
            argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_All"));
            argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlySimpleArticles"));
			argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyBetterments"));
            argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyPackets"));
            argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyExpenses"));

            argument.SelectedFilter = argument.FilterList[0];

            argument.AdvancedSearchOption.ShowActivArticleSelection = ShowActivArticleSelectionEnum.ShowOnlyActivArticles;
            argument.AdvancedSearchOption.ShowActivArticleSelectionFixed = true;

            argument.Restriction.RestrictionType = "ArticleSearchForAutomaticLink";
            argument.Restriction.ShowTextTranslated = "ArticleSearchForAutomaticLink";
            return argument;
        }

		/// <summary>
		/// Like the automatic link search but without the betterments filter, and with the
		/// production article filter depending on the user's right.
		/// </summary>
		public static ArticleSearchArgument CreateForUseInTenderOrIndentAsPosition()
		{
			var argument = new ArticleSearchArgument();
			argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_All"));
			argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlySimpleArticles"));
			argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyPackets"));
            argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyExpenses"));
            if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.CanUseProductionArticle))
            {
                argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyProductionArticles"));
            }

            argument.SelectedFilter = argument.FilterList[0];

			argument.AdvancedSearchOption.ShowActivArticleSelection = ShowActivArticleSelectionEnum.ShowOnlyActivArticles;
			argument.AdvancedSearchOption.ShowActivArticleSelectionFixed = true;

            argument.Restriction.RestrictionType = "ArticleSearchForTenderOrIndentPosition";
            argument.Restriction.ShowTextTranslated = "ArticleSearchForTenderOrIndentPosition";
			return argument;
		}

        /// <summary>
        /// Unlike the other supplier factory, this one offers only simple articles and locks the
        /// active-only setting. The value is assigned before the lock, so it is kept.
        /// </summary>
        public static ArticleSearchArgument CreateSupplierRestrictedOnlyActivSimpleArticles(long supplierId, string infoText)
        {
            var argument = new ArticleSearchArgument();

            argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlySimpleArticles"));

            argument.SelectedFilter = argument.FilterList[0];
            argument.Restriction.RestrictionType = "Supplier";
            argument.Restriction.RestrictionValue = supplierId.ToString();
            argument.Restriction.ShowTextTranslated = "SearchFilteredForSupplier";
            argument.Restriction.ShowTextNonTranslated = infoText;
            argument.AdvancedSearchOption.ShowActivArticleSelection = ShowActivArticleSelectionEnum.ShowOnlyActivArticles;
            argument.AdvancedSearchOption.ShowActivArticleSelectionFixed = true;
            return argument;
        }

		/// <summary>
		/// Takes the supplier id and name from a supplier search result.
		/// </summary>
		public static ArticleSearchArgument CreateSupplierRestricted(SearchModels.Supplier.SupplierSearchResultItem item)
		{
			return CreateSupplierRestricted(item.SupplierId, item.Name);
		}

		/// <summary>
		/// Starts from CreateNonRestricted, so it keeps the full rights-dependent filter list, and
		/// leaves the active-only setting unlocked for the user to change.
		/// </summary>
		private static ArticleSearchArgument CreateSupplierRestricted(long supplierId, string infoText)
		{
            var argument = CreateNonRestricted();
			argument.Restriction.RestrictionType = "Supplier";
			argument.Restriction.RestrictionValue = supplierId.ToString();
			argument.Restriction.ShowTextTranslated = "SearchFilteredForSupplier";
			argument.Restriction.ShowTextNonTranslated = infoText;

            argument.AdvancedSearchOption.ShowActivArticleSelection = ShowActivArticleSelectionEnum.ShowOnlyActivArticles;
            argument.AdvancedSearchOption.ShowActivArticleSelectionFixed = false;
		    return argument;
		}

        /// <summary>
        /// Offers only the expenses filter, with the active-only setting locked and no restriction.
        /// </summary>
        public static ArticleSearchArgument CreateActiveExpenseRestricted()
        {
            var argument = new ArticleSearchArgument();
            argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlyExpenses"));
            argument.SelectedFilter = argument.FilterList[0];
            argument.AdvancedSearchOption.ShowActivArticleSelection = ShowActivArticleSelectionEnum.ShowOnlyActivArticles;
            argument.AdvancedSearchOption.ShowActivArticleSelectionFixed = true;
            return argument;
        }

        /// <summary>
        /// Sets no active-article value, so the constructor default of only active articles applies
        /// and stays changeable.
        /// </summary>
        public static ArticleSearchArgument CreatePromotionalContentRestricted()
        {
            var argument = new ArticleSearchArgument();
            argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_PromotionalContent"));
            argument.SelectedFilter = argument.FilterList[0];
            return argument;
        }

        /// <summary>
        /// Same lock as CreateActiveExpenseRestricted, but with only the simple articles filter.
        /// </summary>
        public static ArticleSearchArgument CreateSimpleActivArticles()
        {
            var argument = new ArticleSearchArgument();
            argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_OnlySimpleArticles"));
            argument.SelectedFilter = argument.FilterList[0];
            argument.AdvancedSearchOption.ShowActivArticleSelection = ShowActivArticleSelectionEnum.ShowOnlyActivArticles;
            argument.AdvancedSearchOption.ShowActivArticleSelectionFixed = true;
            return argument;
        }

		/// <summary>
		/// Writes one line per option in the form Name = 'value'. A null option prints as empty
		/// quotes, for example AdvancedSearchOption.MinimumPrice = ''. CatalogPage and Notice are
		/// not included.
		/// </summary>
		protected internal override string GetAdvancedSearchOptionExceptionString()
		{
			var sb = new StringBuilder();

			sb.AppendLine(string.Format("AdvancedSearchOption.ShowActivArticleSelection = '{0}'", this.AdvancedSearchOption.ShowActivArticleSelection));
			sb.AppendLine(string.Format("AdvancedSearchOption.ShowActivArticleSelectionFixed = '{0}'", this.AdvancedSearchOption.ShowActivArticleSelectionFixed));
			sb.AppendLine(string.Format("AdvancedSearchOption.PriceQuantity = '{0}'", this.AdvancedSearchOption.PriceQuantity));
			sb.AppendLine(string.Format("AdvancedSearchOption.MinimumPrice = '{0}'", this.AdvancedSearchOption.MinimumPrice));
			sb.AppendLine(string.Format("AdvancedSearchOption.MaximumPrice = '{0}'", this.AdvancedSearchOption.MaximumPrice));
			sb.AppendLine(string.Format("AdvancedSearchOption.ColorId = '{0}'", this.AdvancedSearchOption.ColorId));
			sb.AppendLine(string.Format("AdvancedSearchOption.SizeId = '{0}'", this.AdvancedSearchOption.SizeId));
			sb.AppendLine(string.Format("AdvancedSearchOption.ArticleGroupId = '{0}'", this.AdvancedSearchOption.ArticleGroupId));
			sb.AppendLine(string.Format("AdvancedSearchOption.DutyId = '{0}'", this.AdvancedSearchOption.DutyId));
			sb.AppendLine(string.Format("AdvancedSearchOption.IdeaId = '{0}'", this.AdvancedSearchOption.IdeaId));

			return sb.ToString();
		}

        /// <summary>
        /// Restricts the search to the given ids and shows all articles, active or not, without
        /// locking that choice; the restriction texts are empty.
        /// </summary>
        public static ArticleSearchArgument CreateArticleIdRestricted(List<long> articleIds)
        {
            var argument = new ArticleSearchArgument();
            argument.FilterList.Add(new FilterOptionItem("ArticleFilterOption_All"));

            argument.SelectedFilter = argument.FilterList[0];
            argument.Restriction.RestrictionType = "ArticleIdString";
            argument.Restriction.RestrictionValue = CreateIdString(articleIds);
            argument.Restriction.ShowTextTranslated = string.Empty;
            argument.Restriction.ShowTextNonTranslated = string.Empty;
            argument.AdvancedSearchOption.ShowActivArticleSelection = ShowActivArticleSelectionEnum.ShowAllArticles;
            argument.AdvancedSearchOption.ShowActivArticleSelectionFixed = false;
            return argument;
        }

        /// <summary>
        /// Joins ids with commas and no spaces: 12, 5 and 40 give "12,5,40", and an empty sequence
        /// gives an empty string.
        /// </summary>
        private static string CreateIdString(IEnumerable<long> articleIds)
        {
            var sb = new StringBuilder();
            foreach (var articleId in articleIds)
            {
                if (sb.Length != 0)
                {
                    sb.Append(",");
                }
                sb.Append(articleId);
            }
            return sb.ToString();
        }
        #endregion
    }
}
