using System;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    /// <summary>
    /// Arguments for the adding an article event
    /// </summary>
    public class AddingArticleAgainEventArgs : EventArgs
    {

        /// <summary>
        /// Create a new instance of the AddingArticleAgainEventArgs
        /// </summary>
        public AddingArticleAgainEventArgs(string articleName, long lacsIdToInsert)
        {
            // Both values are fixed at construction; only Cancel can be changed by event handlers.
            ArticleName = articleName;
            LacsIdToInsert = lacsIdToInsert;
        }

        /// <summary>
        /// Name of the article
        /// </summary>
        public string ArticleName { get; private set; }
        /// <summary>
        /// Do not add this article name
        /// </summary>
        public bool Cancel { get; set; }
        /// <summary>
        /// Indicates which lacs will be inserted into the offer
        /// </summary>
        public long LacsIdToInsert { get; private set; }
    }
}
