/*
 * Maps either an ArticleGroupRelation or an ArticleGroup to a string value.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    public interface IProductGroupMapper
    {
        string GetValue(ArticleGroupRelation articleGroup);
        string GetValue(ArticleGroup articleGroup);
    }
}
