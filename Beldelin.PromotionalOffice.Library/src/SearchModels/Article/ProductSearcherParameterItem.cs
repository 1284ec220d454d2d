/*
 * Holds one product search criterion: a key that picks the id query and a value matched as a
 * substring. Parse maps the key name through case-sensitive Enum.Parse, which throws
 * ArgumentException for unknown names.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
	[Serializable]
	public class ProductSearcherParameterItem
	{
		public ProductSearcherKeyEnum Searchkey { get; set; }

		public object SearchValue { get; set; }

		public ProductSearcherParameterItem(ProductSearcherKeyEnum searchkey, object searchValue)
		{
			Searchkey = searchkey;
			SearchValue = searchValue;
		}

		public static ProductSearcherParameterItem Parse(string searchKey, object searchValue)
		{
			var parsedSearchKey = (ProductSearcherKeyEnum)Enum.Parse(typeof(ProductSearcherKeyEnum), searchKey);
			return new ProductSearcherParameterItem(parsedSearchKey, searchValue);
		}
	}
}
