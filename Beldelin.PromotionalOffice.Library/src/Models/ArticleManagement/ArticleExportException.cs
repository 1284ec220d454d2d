/*
 * Exception type for article export failures, offering the usual message, inner-exception and
 * serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleExportException :Exception
    {
        #region Constructors

        public ArticleExportException()
            : base()
        {
        }

        public ArticleExportException(string message)
            : base(message)
        {
        }

        public ArticleExportException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets the exception be rebuilt during deserialization, so it can cross serialization
        /// boundaries with its message intact.
        /// </summary>
        protected ArticleExportException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion Constructors
    }
}
