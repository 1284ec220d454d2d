/*
 * Declares sixteen constants numbered 0 to 15; SourceId, TargetId and PrimaryReferenceTypeId take
 * 1 to 3, and TIMESTAMP is last at 15.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum LinkArticleColumns
    {
        LinkArticleId,
        SourceId,
        TargetId,
        PrimaryReferenceTypeId,
        Quantity,
        ColorId,
        SizeId,
        SortNumber,
        ParentLinkArticleId,
        Absolute,
        BettermentId,
        BuyingPrice,
        SellingPrice,
        DiscountValue,
        DiscountType,
        TIMESTAMP,
    }
}
