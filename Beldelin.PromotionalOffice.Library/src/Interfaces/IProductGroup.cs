/*
 * Minimal contract that exposes only a read-only article group id.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IProductGroup
    {
        long ArticleGroupId { get; }
    }
}
