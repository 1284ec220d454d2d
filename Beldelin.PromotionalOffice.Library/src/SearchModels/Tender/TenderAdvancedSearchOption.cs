/*
 * Holds the advanced options for a tender search.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Tender
{
	[Serializable]
	public class TenderAdvancedSearchOption
	{
		/// <summary>
		/// Sets every text option to empty so none reads as null. NumberRangeId stays null until it
		/// is assigned.
		/// </summary>
		public TenderAdvancedSearchOption()
		{
			this.BettermentDetailName = string.Empty;
			this.DebitorNumber = string.Empty;
			this.SupplierName = string.Empty;
			this.ArticleText = string.Empty;
			this.ArticleNumbers = string.Empty;
		}
		public string ArticleText { get; set; }
		public string SupplierName { get; set; }
		public string DebitorNumber { get; set; }
		public string BettermentDetailName { get; set; }
		public string ArticleNumbers { get; set; }
		public Guid? NumberRangeId { get; set; }
	}
}
