/*
 * Enumerates the insert parameters for an invoice position as an int-backed enum. Its 74 members
 * take the values 0 to 73 in declaration order, so each value equals the member's position:
 * InvoiceId is 0, Quantity is 32 and StockPrice is 73. Adding or reordering a member shifts the
 * value of every member after it, so any stored or cast number would then name a different member.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_InvoicePosition_InsertParameter
    {
        InvoiceId,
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
        DirectDispatch,
        DeliveredAmount,
        IndentPositionId,
        LieferscheinPositionId,
        IsExpense,
        CustomerToAppoint,
        ToHoldOutForCustomer,
        IsTemp,
        RelayEK,
        PackageExpenseUnit,
        /// <summary>
        /// NewInvoicePositionId (64) and NewTIMESTAMP (65) sit inside the list rather than at its
        /// end, so PrintBettermentPriceSummary (66) through StockPrice (73) come after them in
        /// value.
        /// </summary>
        NewInvoicePositionId,
        NewTIMESTAMP,
        PrintBettermentPriceSummary,
        SaleTaxFree,
        IsProductionArticle,
        BelongsToQuantity,
        BelongsToQuantityType,
        BelongsToPosition,
        StockType,
        StockPrice
    }
}
