/*
 * Declares ten constants numbered 0 to 9; AmountArray is 4 and StorageAreaIdArray is 5, adjacent
 * in declaration order.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StockReceipt_BookByLinkArticleColorSizeIdParameter
    {
        LinkArticleColorSizeId,
        TargetId,
        PrimaryReferenceTypeId,
        StorageLocationId,
        AmountArray,
        StorageAreaIdArray,
        DeliveryReceiptNummer,
        Notice,
        HandleLacs,
        StockReceiptCollectionId,
    }
}
