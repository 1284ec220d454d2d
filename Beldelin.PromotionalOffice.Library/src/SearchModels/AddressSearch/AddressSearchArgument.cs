/*
 * Address search criteria: free text plus an optional country filter.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.AddressSearch
{
    [Serializable]
    public class AddressSearchArgument
    {
        public string SearchString { get; set; }

        public int? CountryId { get; set; }
    }
}
