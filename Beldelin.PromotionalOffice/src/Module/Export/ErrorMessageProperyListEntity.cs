/*
 * Records an export error for one property list entry of an article. The entry is identified by
 * the article's id and number plus its group key and key.
 */
namespace Beldelin.PromotionalOffice.Module.Export
{
    public class ErrorMessageProperyListEntity
    {
        /// <summary>
        /// The group key comes before the key in the argument order, while the properties declare
        /// Key first.
        /// </summary>
        public ErrorMessageProperyListEntity(long articleId, string articleNumber, string groupKey, string key)
        {
            ArticleId = articleId;
            ArticleNr = articleNumber;
            GroupKey = groupKey;
            Key = key;
        }

        public long ArticleId { get; set; }
        public string ArticleNr { get; set; }
        public string Key { get; set; }
        public string GroupKey { get; set; }
    }
}
