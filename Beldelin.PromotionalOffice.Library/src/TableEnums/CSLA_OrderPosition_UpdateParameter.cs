/*
 * Enumerates the order position update parameters with the values 0 to 22, from OrderPositionId
 * first to NewTIMESTAMP last. TIMESTAMP is 1, and IsClosed (18) through IsTemp (21) sit just
 * before NewTIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_OrderPosition_UpdateParameter
    {
        OrderPositionId,
        TIMESTAMP,
        OrderId,
        LinkArticleColorSizeId,
        HandleLacs,
        BuyingPriceTotal,
        EarlyDeliveryDate,
        LatestDeliveryDate,
        ColorId,
        ColorName,
        SizeId,
        SizeName,
        ContainsBetterment,
        WhoIsTheSupplier,
        ArticleName,
        ArticleNumber,
        ArticleDescription,
        ArticleOrderText,
        IsClosed,
        CustomerToAppoint,
        ToHoldOutForCustomer,
        IsTemp,
        NewTIMESTAMP
    }
}
