/*
 * Entry point for customer search; all matching runs in CustomerSearcherCommand.Execute.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
	public static class CustomerSearcher
	{
		public static CustomerSearchResultList DoSearch(CustomerSearcherParameterList customerSearchParameters)
		{
			return CustomerSearcherCommand.Execute(customerSearchParameters);
		}
	}
}
