/*
 * Export entry identified by an article id, which the constructor sets and callers can still
 * change.
 */
namespace Beldelin.PromotionalOffice.Module.Export
{
    public partial class ExportDataItem
    {
        public ExportDataItem(long articleId)
        {
            ArticleId = articleId;
        }

        public long ArticleId { get; set; }
    }
}
