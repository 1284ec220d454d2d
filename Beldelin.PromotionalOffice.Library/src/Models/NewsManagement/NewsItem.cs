/*
 * Carries one feed entry's title, link, description text and publication date.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.NewsManagement
{
    public class NewsItem
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Stays DateTime.MinValue when the item had no pubDate.
        /// </summary>
        public DateTime Date { get; set; }
    }
}
