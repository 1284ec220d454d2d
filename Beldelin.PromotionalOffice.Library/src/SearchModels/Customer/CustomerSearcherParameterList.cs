/*
 * Ordered list of customer criteria, each of which must match.
 */
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
	[Serializable]
	public class CustomerSearcherParameterList : List<CustomerSearcherParameterItem>
	{

	}
}
