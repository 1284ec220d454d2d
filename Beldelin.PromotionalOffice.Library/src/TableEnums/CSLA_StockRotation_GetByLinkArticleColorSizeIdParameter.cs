/*
 * Declares one constant, LinkArticleColorSizeId, with underlying value 0.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StockRotation_GetByLinkArticleColorSizeIdParameter
    {
        LinkArticleColorSizeId,
    }
}
