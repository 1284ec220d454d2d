/*
 * Parameters for a sub-article lookup by color-size link, language and Quantity.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Article_GetSubArticleByArticleIdParameter
    {
        LinkArticleColorSizeId,
        LanguageId,
        Quantity
    }
}
