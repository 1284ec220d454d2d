/*
 * Enumerates the packing list position create parameters with the values 0 to 54 in declaration
 * order, starting with PackingListId at 0. NewPackingListPositionId (51) and NewTIMESTAMP (52) are
 * followed by IsProductionArticle (53) and IndentPositionBaseId (54), so those two come after them
 * in value.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PackingListPosition_CreateNewParameter
    {
        PackingListId,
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
        DiscountArticle,
        ColorId,
        ColorName,
        SizeId,
        SizeName,
        Quantity,
        Absolute,
        BuyingPriceList,
        BuyingPricePosition,
        SellingPriceList,
        SellingPricePosition,
        SellingPriceDiscountValue,
        SellingPriceDiscountType,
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
        /// <summary>
        /// PackingAmount (44) and PackingAmountAbsolute (45) are separate members, and the update
        /// enum carries only PackingAmountAbsolute, at the value 2.
        /// </summary>
        PackingAmount,
        PackingAmountAbsolute,
        IndentPositionId,
        CustomerToAppoint,
        ToHoldOutForCustomer,
        IsTemp,
        RelayEK,
        NewPackingListPositionId,
        NewTIMESTAMP,
        IsProductionArticle,
        IndentPositionBaseId
    }
}
