/*
 * Columns of an article minimum amount row: its id, storage location, color-size link and
 * TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum ArticleMinimumAmountColumns {
        ArticleMinimumAmountId,
        StorageLocationId,
        LinkArticleColorSizeId,
        TIMESTAMP
    }
}
