/*
 * Lists four insert parameters: SourceId is 0, TargetId is 1, PrimaryReferenceTypeId is 2 and
 * ArticleGroupId is 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkIndentArticleGroup_InsertParameter
    {
        SourceId,
        TargetId,
        PrimaryReferenceTypeId,
        ArticleGroupId
    }
}
