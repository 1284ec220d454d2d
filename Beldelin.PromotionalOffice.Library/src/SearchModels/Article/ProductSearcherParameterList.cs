/*
 * Ordered list of product criteria, each of which must match.
 */
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
	[Serializable]
	public class ProductSearcherParameterList : List<ProductSearcherParameterItem>
	{

	}
}
