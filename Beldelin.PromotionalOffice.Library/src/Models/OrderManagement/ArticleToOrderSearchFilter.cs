/*
 * Holds the search criteria for articles to order. A null nullable field or an empty string means
 * "no restriction" on that field when PrepareFetch builds its query.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    [Serializable]
    public class ArticleToOrderSearchFilter
    {
        /// <summary>
        /// The strings start empty, so PrepareFetch skips them until they are filled. Both delivery
        /// dates start at DateTime.MinValue instead of null.
        /// </summary>
        public ArticleToOrderSearchFilter()
        {
            this.ArticleNumber = string.Empty;
            this.ArticleOrderNumber = string.Empty;
            this.LastestDeliverydate = new PODate(DateTime.MinValue);
            this.EarlyDeliverydate = new PODate(DateTime.MinValue);
        }

        public int? StorageLocationId { get; set; }
        public long? SupplierId { get; set; }
        public int? IndentCategoriesId { get; set; }
        public PODate EarlyDeliverydate { get; set; }
        public PODate LastestDeliverydate { get; set; }
        public string ArticleOrderNumber { get; set; }
        public string ArticleNumber { get; set; }
        public long? ColorId { get; set; }
        public long? SizeId { get; set; }

        /// <summary>
        /// Null and empty mean different things: null means no group filter, while an empty list
        /// means only articles without any product group.
        /// </summary>
        public List<long> ArticleGroupIdList { get; set; }

        public bool? StockArticle { get; set; }

        public bool CreateStorageOrdersOnFutureStockReceipts { get; set; }
    }
}
