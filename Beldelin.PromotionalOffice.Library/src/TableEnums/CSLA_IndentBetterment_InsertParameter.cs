/*
 * Parameters for inserting a betterment on an indent position: article identity, quantities and
 * units, five self-defined fields, color and size, list and position prices, discount, supplier,
 * tax, relays and setup costs.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_IndentBetterment_InsertParameter {
		IndentId,
		IndentPositionId,
		ArticleId,
		LinkArticleColorSizeId,
		SortNumber,
		ArticleNumber,
		MyArticleNumber,
		ShowBetterment,
		QuantityPriceValue,
		QuantityPackValue,
		QuantityUnitShow,
		SelfDefined1,
		SelfDefined2,
		SelfDefined3,
		SelfDefined4,
		SelfDefined5,
		PremiumAllowed,
		DiscountArticle,
		ColorId,
		SizeId,
		Quantity,
		BuyingPriceList,
		BuyingPricePosition,
		SellingPriceList,
		SellingPricePosition,
		DiscountValue,
		DiscountType,
		SupplierId,
		BettermentTime,
		MarginValue,
		SaleTaxId,
		SalePercent,
		SaleTaxIsActive,
		Relay,
		RelayComplete,
		PrintPosition,
		PrintPositionOnlyPrice,
		SetupCostDescription,
		SetupCostEK,
		SetupCostVK,
		RelayEK,
		/// <summary>
		/// newIndentBettermentId has value 41. The seven members after it run from 42 to 48.
		/// </summary>
		newIndentBettermentId,
        DirectDispatch,
        UseMarginCalculation,
        TreeNodeId,
        DoNotPrintIfPriceSummaryOnPosition,
        CalculationCorrectionQuantity,
        CalculationCorrectionBuyingPrice,
        CalculationCorrectionSellingPrice,
	}
}
