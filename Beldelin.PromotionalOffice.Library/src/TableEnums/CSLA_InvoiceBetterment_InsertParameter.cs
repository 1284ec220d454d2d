/*
 * Parameters for inserting a betterment on an invoice position. The list largely mirrors the
 * indent betterment list, but also carries supplier names and display names for color and size.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_InvoiceBetterment_InsertParameter {
		InvoicePositionId,
		ArticleId,
		LinkArticleColorSizeId,
		SortNumber,
		ArticleNumber,
		MyArticleNumber,
		ShowBetterment,
		DateInsert,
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
		/// <summary>
		/// Color and size each come with customer, agent and contact-person names. The indent
		/// betterment list holds only ColorId and SizeId.
		/// </summary>
		CustomerColorName,
		AgentColorName,
		ContactPersonColorName,
		SizeId,
		CustomerSizeName,
		AgentSizeName,
		ContactPersonSizeName,
		Quantity,
		BuyingPriceList,
		BuyingPricePosition,
		SellingPriceList,
		SellingPricePosition,
		DiscountValue,
		DiscountType,
		SupplierId,
		SupplierName,
		SupplierNameAffex,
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
		BettermentPositionId,
		BettermentDetailsId,
		RelayEK,
		NewInvoiceBettermentId,
		NewTIMESTAMP,
        DoNotPrintIfPriceSummaryOnPosition,
	}
}
