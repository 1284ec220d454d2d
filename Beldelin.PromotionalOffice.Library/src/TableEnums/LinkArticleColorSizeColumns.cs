/*
 * Declares fourteen constants numbered 0 to 13; TIMESTAMP is 7, and six more members, from
 * HasBetterment to MainLACSId, follow it.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum LinkArticleColorSizeColumns
    {
        LinkArticleColorSizeId,
        ColorId,
        SizeId,
        ArticleId,
        Notice,
        EanCode,
        UpdateTime,
        TIMESTAMP,
        HasBetterment,
        additionalEk,
        additionalVk,
        IsInUse,
        HandleLacs,
        MainLACSId,
    }
}
