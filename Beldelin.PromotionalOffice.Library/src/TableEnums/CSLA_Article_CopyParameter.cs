/*
 * Parameters for copying an article: the source ArticleId and NewArticleId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Article_CopyParameter
    {
        ArticleId,
        NewArticleId
    }
}
