/*
 * Minimal contract that exposes only a read-only article id.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IArticleCRM
    {
        long ArticleId { get; }
    }
}
