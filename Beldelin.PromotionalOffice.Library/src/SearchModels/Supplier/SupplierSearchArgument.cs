/*
 * Search argument for suppliers that can only be built through its static factories, because the
 * constructor is private. Each factory adds the same three filter options in a fixed order and
 * selects one of them by index; the article variant also sets a restriction. Advanced options live
 * in a nested object that is created once with the argument and exposed read-only.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Supplier
{
    using System;

    using Beldelin.PromotionalOffice.Library.SearchModels;

    [Serializable()]
    public class SupplierSearchArgument : SearchBaseArgument
    {
        public bool ShowAllRows { get; set; }
        private readonly SupplierSearchArgument.SupplierAdvancedSearchOption _advancedSearchOption = new SupplierSearchArgument.SupplierAdvancedSearchOption();

        private SupplierSearchArgument()
        {
        }

        public SupplierSearchArgument.SupplierAdvancedSearchOption AdvancedSearchOption
        {
            get
            {
                return this._advancedSearchOption;
            }
        }

        public static SupplierSearchArgument CreateNonRestricted()
        {
            return CreateNonRestricted(string.Empty);
        }

        public static SupplierSearchArgument CreateNonRestricted(string searchString)
        {
            var argument = new SupplierSearchArgument();

            argument.SearchString = searchString;

            // Positions matter: index 0 is only active, 1 is only not active and 2 is all, and the
            // factories select by index.
            argument.FilterList.Add(new SearchArgument.FilterOptionItem("SupplierFilterOption_OnlyActive"));
            argument.FilterList.Add(new SearchArgument.FilterOptionItem("SupplierFilterOption_OnlyNotActive"));
            argument.FilterList.Add(new SearchArgument.FilterOptionItem("SupplierFilterOption_All"));

            argument.SelectedFilter = argument.FilterList[0];

            return argument;
        }

        public static SupplierSearchArgument CreateNonRestrictedDefaultAll(string searchString)
        {
            var argument = CreateNonRestricted(searchString);

            // Relies on index 2 being the "all" option added by CreateNonRestricted.
            argument.SelectedFilter = argument.FilterList[2];

            return argument;
        }

        public static SupplierSearchArgument CreateForUseInArticle()
        {
            return CreateForUseInArticle(string.Empty);
        }

        public static SupplierSearchArgument CreateForUseInArticle(string searchString)
        {
            var argument = new SupplierSearchArgument();

            argument.SearchString = searchString;

            argument.FilterList.Add(new SearchArgument.FilterOptionItem("SupplierFilterOption_OnlyActive"));
            argument.FilterList.Add(new SearchArgument.FilterOptionItem("SupplierFilterOption_OnlyNotActive"));
            argument.FilterList.Add(new SearchArgument.FilterOptionItem("SupplierFilterOption_All"));

            argument.SelectedFilter = argument.FilterList[0];

            // Same filters as CreateNonRestricted with only-active selected, plus a restriction
            // whose type and translated display text both use the same key.
            argument.Restriction.RestrictionType = "SupplierSearchForUseInArticle";
            argument.Restriction.ShowTextTranslated = "SupplierSearchForUseInArticle";

            return argument;
        }

        [Serializable()]
        public class SupplierAdvancedSearchOption
        {
            /// <summary>
            /// ContactPersonName starts empty rather than null; the other options stay null or at
            /// their defaults until set.
            /// </summary>
            public SupplierAdvancedSearchOption()
            {
                this.ContactPersonName = string.Empty;
            }

            public string ContactPersonName { get; set; }

            public long? AgentId { get; set; }

            public string SignIdList { get; set; }

            public SignSearchType SignIdListType { get; set; }

            public int? CountryId { get; set; }

            public string AddressSearchString { get; set; }
        }
    }
}
