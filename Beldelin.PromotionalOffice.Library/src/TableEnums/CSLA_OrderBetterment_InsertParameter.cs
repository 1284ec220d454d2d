/*
 * Enumerates the order betterment insert parameters with the values 0 to 26 in declaration order,
 * starting with OrderPositionId at 0. NewOrderBettermentId (25) and NewTIMESTAMP (26) come last,
 * so a member appended after them would take 27. A member inserted before them would shift both.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_OrderBetterment_InsertParameter
    {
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
        DetailsId,
        BettermenpositionId,
        SetupCostDescription,
        SetupCostEK,
        SetupCostVK,
        QuantityPriceValue,
        ArticleDescription,
        ArticleOrderText,
        RelayEK,
        NewOrderBettermentId,
        NewTIMESTAMP
    }
}
