/*
 * Enumerates the order betterment update parameters, from OrderBettermentId at 0 to SetupCostEK at
 * 23. NewTIMESTAMP (21) is not the last member, because SetupCostDescription (22) and SetupCostEK
 * (23) follow it. SetupCostDescription is 18 in the insert enum, so a shared name does not carry
 * the same value in both enums.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_OrderBetterment_UpdateParameter
    {
        OrderBettermentId,
        TIMESTAMP,
        OrderPositionId,
        LinkArticleColorSizeId,
        ArticleNumber,
        MyArticleNumber,
        OrderedAmount,
        DeliveredAmount,
        ColorId,
        ColorName,
        SizeId,
        SizeName,
        BuyingPriceTotal,
        EarlyDeliveryDate,
        LatestDeliveryDate,
        IsExisting,
        WhoIsTheSupplier,
        ArticleName,
        ArticleDescription,
        ArticleOrderText,
        QuantityPriceValue,
        NewTIMESTAMP,
        SetupCostDescription,
        SetupCostEK
    }
}
