/*
 * Gives 72 names implicit values from 0 (TenderPositionId) to 71 (StockPrice). With no explicit
 * numbers, a member's value equals the number of members declared before it; for example, Quantity
 * is 35 and SellingPricePosition is 40.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum TenderPositionColumns
    {
        TenderPositionId,

        TenderId,

        ArticleId,

        LinkArticleColorSizeId,

        SortNumber,

        ArticleNumber,

        MyArticleNumber,

        /// <summary>
        /// HaveBetterment and HaveSubArticle are 7 and 8, where TenderBettermentColumns has
        /// ShowBetterment and DateInsert, so the positions in the two enums no longer line up from
        /// here on.
        /// </summary>
        HaveBetterment,

        HaveSubArticle,

        ShowBetterment,

        DateInsert,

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
        /// Quantity is 35 here, 0 in TenderPositionEnums and 28 in TenderBettermentColumns.
        /// </summary>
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

        CustomerToAppoint,

        ToHoldOutForCustomer,

        IsTemp,

        RelayEK,

        StockType,

        BelongsToPosition,

        UseMarginCalculation,

        PrintBettermentPriceSummary,

        TreeNodeId,

        DirectDispatch,

        IsProductionArticle,

        BelongsToQuantity,

        BelongsToQuantityType,

        /// <summary>
        /// StockPrice comes last; adding members after it is the only way to extend the list
        /// without renumbering the 72 existing values.
        /// </summary>
        StockPrice,
    }
}
