/*
 * Holds one supplier search criterion: a key from SupplierSearcherKeyEnum plus an untyped value
 * that each query formats into its own pattern.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
    [Serializable]
    public class SupplierSearcherParameterItem
    {
        public SupplierSearcherKeyEnum Searchkey { get; set; }
        public object SearchValue { get; set; }

        public SupplierSearcherParameterItem(SupplierSearcherKeyEnum searchkey, object searchValue)
        {
            Searchkey = searchkey;
            SearchValue = searchValue;
        }

        /// <summary>
        /// Enum.Parse matches member names case-sensitively and throws ArgumentException for an
        /// unknown name. It also accepts a numeric string and casts it.
        /// </summary>
        public static SupplierSearcherParameterItem Parse(string searchKey, object searchValue)
        {
            var searcherKey = (SupplierSearcherKeyEnum)Enum.Parse(typeof(SupplierSearcherKeyEnum), searchKey);
            return new SupplierSearcherParameterItem(searcherKey, searchValue);
        }

    }

}
