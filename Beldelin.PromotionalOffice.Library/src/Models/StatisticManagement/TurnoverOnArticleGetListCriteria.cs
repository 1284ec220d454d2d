/*
 * Holds the filter values for a turnover-by-article listing: a date range, a language, a search
 * text and several string filters. The private constructor leaves CreateDefault as the only public
 * way shown to obtain one. CreateDefault builds the object directly rather than through the data
 * portal. It presets the range to the current calendar year, the language from the default
 * language, and an empty search text.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement{
	#region << Using >>

	using System;
    using System.Xml.Serialization;

    using Csla;
    using Csla.Data;
    using Csla.Core;
    using Csla.Rules;
    using Csla.Rules.CommonRules;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Properties;

    using Devart.Data.SqlServer;

    #endregion

    [Serializable]
    public class TurnoverOnArticleGetListCriteria : DisposableBusinessBase<TurnoverOnArticleGetListCriteria>
    {
		#region << fields >>
		
		private static readonly PropertyInfo<PODate> StartDateProperty = RegisterProperty<PODate>(p => p.StartDate);
		private static readonly PropertyInfo<PODate> EndDateProperty = RegisterProperty<PODate>(p => p.EndDate);
		private static readonly PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(p => p.Language);
		private static readonly PropertyInfo<string> SearchStringProperty = RegisterProperty<string>(p => p.SearchString);
		/// <summary>
		/// These filters are plain strings with no format rule declared here, and CreateDefault
		/// leaves them at their registered defaults.
		/// </summary>
		private static readonly PropertyInfo<string> TenderCategoriesProperty = RegisterProperty<string>(p => p.TenderCategories);
		private static readonly PropertyInfo<string> IndentCategoriesProperty = RegisterProperty<string>(p => p.IndentCategories);
		private static readonly PropertyInfo<string> CustomerSignsProperty = RegisterProperty<string>(p => p.CustomerSigns);
		private static readonly PropertyInfo<string> CustomerSelectableInfosProperty = RegisterProperty<string>(p => p.CustomerSelectableInfos);
		private static readonly PropertyInfo<string> CustomerAdditionalSignsProperty = RegisterProperty<string>(p => p.CustomerAdditionalSigns);
		private static readonly PropertyInfo<string> ArticleGroupsProperty = RegisterProperty<string>(p => p.ArticleGroups);

		#endregion

		#region << properties >>

		public PODate StartDate
		{
			get { return GetProperty(StartDateProperty); }
			set { SetProperty(StartDateProperty, value); }
		}

		public PODate EndDate
		{
			get { return GetProperty(EndDateProperty); }
			set { SetProperty(EndDateProperty, value); }
		}

		public Language Language
		{
			get { return GetProperty(LanguageProperty); }
			set { SetProperty(LanguageProperty, value); }
		}

		public string SearchString
		{
			get { return GetProperty(SearchStringProperty); }
			set { SetProperty(SearchStringProperty, value); }
		}

		public string TenderCategories
		{
			get { return GetProperty(TenderCategoriesProperty); }
			set { SetProperty(TenderCategoriesProperty, value); }
		}

		public string IndentCategories
		{
			get { return GetProperty(IndentCategoriesProperty); }
			set { SetProperty(IndentCategoriesProperty, value); }
		}

		public string CustomerSigns
		{
			get { return GetProperty(CustomerSignsProperty); }
			set { SetProperty(CustomerSignsProperty, value); }
		}

		public string CustomerSelectableInfos
		{
			get { return GetProperty(CustomerSelectableInfosProperty); }
			set { SetProperty(CustomerSelectableInfosProperty, value); }
		}

		public string CustomerAdditionalSigns
		{
			get { return GetProperty(CustomerAdditionalSignsProperty); }
			set { SetProperty(CustomerAdditionalSignsProperty, value); }
		}

		public string ArticleGroups
		{
			get { return GetProperty(ArticleGroupsProperty); }
			set { SetProperty(ArticleGroupsProperty, value); }
		}

        #endregion

        #region << CSLA Methods >>

        /// <summary>
        /// Private; within this class only CreateDefault calls it.
        /// </summary>
        private TurnoverOnArticleGetListCriteria() { }

        /// <summary>
        /// Returns object rather than the criteria type, so callers must cast the result to use its
        /// properties.
        /// </summary>
        public static object CreateDefault()
        {
            var result = new TurnoverOnArticleGetListCriteria();
            // Covers the whole current year: in year Y the range runs from 1 January Y to 31
            // December Y. Each DateTime is converted to PODate on assignment.
            result.StartDate = new DateTime(DateTime.Today.Year, 1, 1);
            result.EndDate = new DateTime(DateTime.Today.Year, 12, 31);

            var currentLanguage = Language.DefaultLanguage;
            // A specific culture such as de-CH is reduced to its two-letter code, here "de", which
            // is converted to a Language on assignment. A neutral default culture is used
            // unchanged.
            if (!currentLanguage.Culture.IsNeutralCulture)
            {
                result.Language = currentLanguage.Culture.TwoLetterISOLanguageName;
            }
            else
            {
                result.Language = currentLanguage;
            }
            // The search text starts as an empty string rather than null, unlike the other string
            // filters, which are never set here.
            result.SearchString = string.Empty;

            return result;
        }
        #endregion
	}

}
