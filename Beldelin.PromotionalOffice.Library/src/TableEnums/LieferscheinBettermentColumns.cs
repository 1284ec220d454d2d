/*
 * Declares 52 constants numbered 0 to 51, with LieferscheinPositionId as 0. Only SelfDefined1 to
 * SelfDefined3 appear, so later members sit lower than in InvoiceBettermentColumns; Quantity, for
 * example, is 25 here and 28 there.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum LieferscheinBettermentColumns
    {
        LieferscheinPositionId,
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
        /// <summary>
        /// SellingPriceDiscountType precedes SellingPriceDiscountValue here, at 30 and 31, while
        /// LieferscheinPositionColumns lists the value member first.
        /// </summary>
        SellingPriceDiscountType,
        SellingPriceDiscountValue,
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
        /// <summary>
        /// Members 44 to 47 sit between PrintPositionOnlyPrice at 43 and the setup-cost members at
        /// 48 to 50.
        /// </summary>
        BettermentDetailsLinkLacsPositionId,
        DirectDispatch,
        DetailsId,
        BettermenpositionId,
        SetupCostDescription,
        SetupCostEK,
        SetupCostVK,
        RelayEK,
    }
}
