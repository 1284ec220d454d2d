/*
 * Declares 46 constants numbered 0 to 45 in declaration order, from TenderId through
 * DirectDispatch. Because no member has an explicit value, inserting one anywhere shifts every
 * later value by one.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_TenderBetterment_InsertParameter
    {
        TenderId,
        TenderPositionId,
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
        UseMarginCalculation,
        /// <summary>
        /// newTenderBettermentId starts with a lower-case letter and takes the value 42. Three more
        /// members follow it, so it is not the last one.
        /// </summary>
        newTenderBettermentId,
        DoNotPrintIfPriceSummaryOnPosition,
        TreeNodeId,
        DirectDispatch,
    }
}
