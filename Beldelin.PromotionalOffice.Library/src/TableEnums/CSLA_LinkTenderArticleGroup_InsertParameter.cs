/*
 * Lists four insert parameters, SourceId at 0 through ArticleGroupId at 3, in the same order as
 * the indent article-group enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkTenderArticleGroup_InsertParameter
    {
        SourceId,
        TargetId,
        PrimaryReferenceTypeId,
        ArticleGroupId
    }
}
