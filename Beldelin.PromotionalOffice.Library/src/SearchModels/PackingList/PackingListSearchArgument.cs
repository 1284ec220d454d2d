/*
 * Builds packing list search arguments through factories, since the constructor is private. Each
 * factory fills the base filter list with open, closed and all, selects one by position, and the
 * indent variant also fills the base Restriction.
 */
using System;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchArgument;

namespace Beldelin.PromotionalOffice.Library.SearchModels.PackingList
{
	[Serializable]
	public class PackingListSearchArgument : SearchBaseArgument
	{
		#region Constructor

		PackingListSearchArgument()
		{
		}

		#endregion

		/// <summary>
		/// Adds the filters in the order open, closed, all and selects index 0, the only-open
		/// filter.
		/// </summary>
		public static PackingListSearchArgument CreateNonRestricted()
		{
			PackingListSearchArgument searchArgument = new PackingListSearchArgument();
			searchArgument.FilterList.Add(new FilterOptionItem("PackingListFilterOption_OnlyOpen"));
			searchArgument.FilterList.Add(new FilterOptionItem("PackingListFilterOption_OnlyClosed"));
			searchArgument.FilterList.Add(new FilterOptionItem("PackingListFilterOption_All"));
			searchArgument.SelectedFilter = searchArgument.FilterList[0];
			return searchArgument;
		}

		/// <summary>
		/// Reuses the three-filter list and switches to index 2, so it depends on the order of the
		/// Add calls in CreateNonRestricted.
		/// </summary>
		public static PackingListSearchArgument CreateNonRestrictedDefaultAll()
		{
			PackingListSearchArgument searchArgument = CreateNonRestricted();
			searchArgument.SelectedFilter = searchArgument.FilterList[2];
			return searchArgument;
		}

		/// <summary>
		/// Restricts to one indent while showing every state; the id is kept as its decimal string
		/// and the full indent number becomes the display text.
		/// </summary>
		public static PackingListSearchArgument CreateIndentRestricted(long indentId, string indentNumberFull)
		{
			PackingListSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
			searchArgument.Restriction.RestrictionType = "Indent";
			searchArgument.Restriction.RestrictionValue = indentId.ToString();
			searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForIndent";
			searchArgument.Restriction.ShowTextNonTranslated = indentNumberFull;
			return searchArgument;
		}
	}
}
