/*
 * Declares 55 constants numbered 0 to 54 by position, from InvoiceBettermentId to
 * DoNotPrintIfPriceSummaryOnPosition. Values are implicit, so any insertion renumbers every later
 * member.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum InvoiceBettermentColumns
    {
        InvoiceBettermentId,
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
        UpdateTime,
        ColorId,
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
        /// <summary>
        /// Members 2 to 39, ArticleId through MarginValue, have the same names and numbers as in
        /// IndentBettermentColumns. From 40 on they differ, because TIMESTAMP takes 40 here.
        /// </summary>
        TIMESTAMP,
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
        /// <summary>
        /// BettermentPositionId and BettermentDetailsId take 51 and 52, followed by RelayEK at 53.
        /// </summary>
        BettermentPositionId,
        BettermentDetailsId,
        RelayEK,
        /// <summary>
        /// The last member, at 54, has no trailing comma, so one must be added before another
        /// member is appended.
        /// </summary>
        DoNotPrintIfPriceSummaryOnPosition
    }
}
