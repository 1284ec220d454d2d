/*
 * Enumerates the packing list betterment insert parameters with the values 0 to 42 in declaration
 * order, from PackingListPositionId at 0 to NewTIMESTAMP at 42. Its names largely follow the
 * Lieferschein betterment insert enum, but the two lists differ, so a shared name can carry a
 * different value: Quantity is 14 here and 20 there.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PackingListBetterment_InsertParameter
    {
        PackingListPositionId,
        ArticleId,
        LinkArticleColorSizeId,
        SortNumber,
        ArticleNumber,
        MyArticleNumber,
        ShowBetterment,
        QuantityPriceValue,
        QuantityPackValue,
        QuantityUnitShow,
        ColorId,
        ColorName,
        SizeId,
        SizeName,
        Quantity,
        BuyingPriceList,
        BuyingPricePosition,
        SellingPriceList,
        SellingPricePosition,
        SellingPriceDiscountValue,
        SellingPriceDiscountType,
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
        DirectDispatch,
        DetailsId,
        /// <summary>
        /// ToString returns BettermenpositionId exactly as written, the same spelling used in the
        /// Lieferschein and order betterment enums.
        /// </summary>
        BettermenpositionId,
        SetupCostDescription,
        SetupCostEK,
        SetupCostVK,
        RelayEK,
        NewPackingListBettermentId,
        NewTIMESTAMP
    }
}
