/*
 * Numbers 56 names by position alone, from TenderBettermentId (0) to DirectDispatch (55). Members
 * 2 to 6, ArticleId through MyArticleNumber, have the same values as in TenderPositionColumns. The
 * two enums differ from 7 onward: here 7 is ShowBetterment, while in TenderPositionColumns it is
 * HaveBetterment.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum TenderBettermentColumns
    {
        TenderBettermentId,

        TenderPositionId,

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

        /// <summary>
        /// Quantity is 28 here but 35 in TenderPositionColumns, so a value taken from one of these
        /// enums must not be cast to the other.
        /// </summary>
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

        BettermentDetailsLinkLacsPositionId,

        SetupCostDescription,

        SetupCostEK,

        SetupCostVK,

        RelayEK,

        UseMarginCalculation,

        TreeNodeId,

        DoNotPrintIfPriceSummaryOnPosition,

        DirectDispatch,
    }
}
