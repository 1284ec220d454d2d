/*
 * Parameters for inserting an indent position: article identity, sub-article and betterment flags,
 * weight and quantity units, prices, discount, tax, relays, delivery dates, four position states,
 * and expense, stock and production settings.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_IndentPosition_InsertParameter {
		IndentId,
		ArticleId,
		LinkArticleColorSizeId,
		SortNumber,
		ArticleNumber,
		MyArticleNumber,
		HaveBetterment,
		HaveSubArticle,
		ShowBetterment,
		ParentArticle,
		WeightValue,
		WeightUnitId,
		WeightUnitShow,
		WeightUnitFactor,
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
		Absolute,
		BuyingPriceList,
		BuyingPricePosition,
		SellingPriceList,
		SellingPricePosition,
		DiscountValue,
		DiscountType,
		SupplierId,
		MarginValue,
		SaleTaxId,
		SalePercent,
		SaleTaxIsActive,
		Relay,
		RelayComplete,
		EarlyDeliveryDate,
		LatestDeliveryDate,
		PrintPosition,
		PrintPositionOnlyPrice,
		/// <summary>
		/// newIndentPosId has value 45, counting IndentId as 0. The members after it continue from
		/// 46 to 67.
		/// </summary>
		newIndentPosId,
		DeliveryPositionStateId,
		OrderPositionStateId,
		DeliveredPositionStateId,
		CalculatedPositionStateId,
		IsExpense,
        DirectDispatch,
        CustomerToAppoint,
        ToHoldOutForCustomer,
        IsTemp,
		StockType,
		RelayEK,
		BelongsToPosition,
        UseMarginCalculation,
        PackageExpenseUnit,
        PrintBettermentPriceSummary,
        TreeNodeId,
        IsProductionArticle,
        BelongsToQuantity,
        BelongsToQuantityType,
        CalculationCorrectionQuantity,
        CalculationCorrectionBuyingPrice,
        CalculationCorrectionSellingPrice,
	}
}
