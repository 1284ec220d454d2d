/*
 * Declares 61 constants numbered 0 to 60, from LieferscheinPositionId to IndentPositionBaseId.
 * Members 2 to 21 share names and numbers with IndentPositionColumns. With only three SelfDefined
 * members, PremiumAllowed is 22 here against 24 there.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum LieferscheinPositionColumns
    {
        LieferscheinPositionId,
        LieferscheinId,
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
        /// <summary>
        /// The discount value member precedes the discount type member here, at 39 and 40.
        /// </summary>
        SellingPriceDiscountValue,
        SellingPriceDiscountType,
        SupplierId,
        SupplierName,
        SupplierNameAffex,
        MarginValue,
        SaleTaxId,
        SalePercent,
        SaleTaxIsActive,
        EarlyDeliveryDate,
        LatestDeliveryDate,
        PrintPosition,
        PrintPositionOnlyPrice,
        HandleLacs,
        DirectDispatch,
        /// <summary>
        /// IndentPositionId takes 54, and IndentPositionBaseId, declared last, takes 60, so adding
        /// members after it leaves both values unchanged.
        /// </summary>
        IndentPositionId,
        CustomerToAppoint,
        ToHoldOutForCustomer,
        IsTemp,
        RelayEK,
        IsProductionArticle,
        IndentPositionBaseId,
    }
}
