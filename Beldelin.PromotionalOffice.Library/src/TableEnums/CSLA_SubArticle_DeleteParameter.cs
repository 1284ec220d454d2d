/*
 * Declares one constant, LinkArticleSubArticleId, whose underlying value is 0.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_SubArticle_DeleteParameter
    {
        LinkArticleSubArticleId,
    }
}
