/*
 * Exception for reference integrity failures, built from nothing, a message, or a message plus
 * inner exception. The protected constructor lets binary serialization rebuild it, as the
 * Serializable attribute requires.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ReferenceIntegrityException : Exception
    {
        public ReferenceIntegrityException()
        {
        }

        public ReferenceIntegrityException(string message) : base(message)
        {
        }

        public ReferenceIntegrityException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ReferenceIntegrityException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
