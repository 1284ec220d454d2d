/*
 * Holds one customer search criterion: a key that picks the id query and a value matched as a
 * substring. Parse maps the key name through case-sensitive Enum.Parse, which throws
 * ArgumentException for unknown names.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
	[Serializable]
	public class CustomerSearcherParameterItem
	{
		public CustomerSearcherKeyEnum Searchkey { get; set; }

		public object SearchValue { get; set; }

		public CustomerSearcherParameterItem(CustomerSearcherKeyEnum searchkey, object searchValue)
		{
			Searchkey = searchkey;
			SearchValue = searchValue;
		}

		public static CustomerSearcherParameterItem Parse(string searchKey, object searchValue)
		{
			var parsedSearchKey = (CustomerSearcherKeyEnum) Enum.Parse(typeof (CustomerSearcherKeyEnum), searchKey);
			return new CustomerSearcherParameterItem(parsedSearchKey, searchValue);
		}
	}
}
