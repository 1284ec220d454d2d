/*
 * Builds stock receipt search arguments through factories, since the constructor is private. The
 * filters are non-canceled, canceled and all, and the order variant also fills the base
 * Restriction.
 */
using System;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchArgument;

namespace Beldelin.PromotionalOffice.Library.SearchModels.StockReceipt
{
	[Serializable]
	public class StockReceiptSearchArgument : SearchBaseArgument
	{
		#region Constructor

		StockReceiptSearchArgument()
		{
		}

		#endregion

		/// <summary>
		/// Filters are added in the order non-canceled, canceled, all, and index 0 is selected.
		/// </summary>
		public static StockReceiptSearchArgument CreateNonRestricted()
		{
			StockReceiptSearchArgument searchArgument = new StockReceiptSearchArgument();
			searchArgument.FilterList.Add(new FilterOptionItem("StockReceiptFilterOption_OnlyNonCanceled"));
			searchArgument.FilterList.Add(new FilterOptionItem("StockReceiptFilterOption_OnlyCanceled"));
			searchArgument.FilterList.Add(new FilterOptionItem("StockReceiptFilterOption_All"));
			searchArgument.SelectedFilter = searchArgument.FilterList[0];
			return searchArgument;
		}

		/// <summary>
		/// Picks index 2, the all filter, relying on the order used in CreateNonRestricted.
		/// </summary>
		public static StockReceiptSearchArgument CreateNonRestrictedDefaultAll()
		{
			StockReceiptSearchArgument searchArgument = CreateNonRestricted();
			searchArgument.SelectedFilter = searchArgument.FilterList[2];
			return searchArgument;
		}

		/// <summary>
		/// Shows receipts of one order in every state; the order id becomes its decimal string and
		/// the order number becomes the display text.
		/// </summary>
		public static StockReceiptSearchArgument CreateOrderRestricted(long orderId, string orderNumber)
		{
			StockReceiptSearchArgument searchArgument = CreateNonRestrictedDefaultAll();
			searchArgument.Restriction.RestrictionType = "Order";
			searchArgument.Restriction.RestrictionValue = orderId.ToString();
			searchArgument.Restriction.ShowTextTranslated = "SearchFilteredForOrder";
			searchArgument.Restriction.ShowTextNonTranslated = orderNumber;
			return searchArgument;
		}
	}
}
