/*
 * A serializable exception with the four usual constructors; the protected SerializationInfo
 * constructor lets it be rebuilt when it is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library
{
    [Serializable]
    public class PromotionalOfficeServerException : Exception
    {
        public PromotionalOfficeServerException()
        {
        }

        public PromotionalOfficeServerException( string message ) : base(message)
        {
        }

        public PromotionalOfficeServerException( string message, Exception innerException ) : base(message, innerException)
        {
        }

        protected PromotionalOfficeServerException( SerializationInfo info, StreamingContext context ) : base(info, context)
        {
        }
    }
}
