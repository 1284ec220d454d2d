/*
 * Declares 58 constants numbered 0 to 57 by position, from IndentBettermentId to TreeNodeId. It
 * has no TIMESTAMP member, unlike InvoiceBettermentColumns. Values are implicit, so adding a
 * member in the middle renumbers every member after it.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum IndentBettermentColumns
    {
        IndentBettermentId,
        IndentPositionId,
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
        /// <summary>
        /// Color and size each have three name members, for customer, agent and contact person,
        /// directly after their id.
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
        DirectDispatch,
        /// <summary>
        /// ReceivedState, DeliveredState and OrderedState take 48 to 50, right after DirectDispatch
        /// at 47.
        /// </summary>
        ReceivedState,
        DeliveredState,
        OrderedState,
        SetupCostDescription,
        SetupCostEK,
        SetupCostVK,
        RelayEK,
        UseMarginCalculation,
        DoNotPrintIfPriceSummaryOnPosition,
        TreeNodeId,
    }
}
