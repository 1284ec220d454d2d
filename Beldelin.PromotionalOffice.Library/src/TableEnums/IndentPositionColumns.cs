/*
 * Declares 78 constants numbered 0 to 77 by declaration order, from IndentPositionId to
 * BelongsToQuantityType. IndentPositionEnums is marked obsolete in favor of this enum, yet the
 * values differ: Quantity is 35 here but 0 there.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum IndentPositionColumns
    {
        IndentPositionId,
        IndentId,
        ArticleId,
        LinkArticleColorSizeId,
        SortNumber,
        ArticleNumber,
        MyArticleNumber,
        HaveBetterment,
        HaveSubArticle,
        ShowBetterment,
        DateInsert,
        ParentArticle,
        /// <summary>
        /// The four weight members hold 12 to 15; the next group, the quantity price, pack and unit
        /// members, starts at 16.
        /// </summary>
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
        Absolute,
        BuyingPriceList,
        BuyingPricePosition,
        SellingPriceList,
        SellingPricePosition,
        DiscountValue,
        DiscountType,
        SupplierId,
        SupplierName,
        SupplierNameAffex,
        MarginValue,
        IsExpense,
        SaleTaxId,
        SalePercent,
        SaleTaxIsActive,
        Relay,
        RelayComplete,
        EarlyDeliveryDate,
        LatestDeliveryDate,
        PrintPosition,
        PrintPositionOnlyPrice,
        HandleLacs,
        /// <summary>
        /// The four position-state ids take 58 to 61, directly after HandleLacs at 57.
        /// </summary>
        DeliveryPositionStateId,
        OrderPositionStateId,
        DeliveredPositionStateId,
        CalculatedPositionStateId,
        DirectDispatch,
        DeliveredAmount,
        OrderedAmount,
        CustomerToAppoint,
        ToHoldOutForCustomer,
        IsTemp,
        RelayEK,
        StockType,
        BelongsToPosition,
        UseMarginCalculation,
        TreeNodeId,
        PrintBettermentPriceSummary,
        DoNotPrintIfPriceSummaryOnPosition,
        /// <summary>
        /// The last three members, 75 to 77, follow DoNotPrintIfPriceSummaryOnPosition at 74.
        /// Appending further members leaves every earlier value unchanged.
        /// </summary>
        IsProductionArticle,
        BelongsToQuantity,
        BelongsToQuantityType,
    }
}
