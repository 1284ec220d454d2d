using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.ConnectionLibrary.Common
{
    /// <summary>
    /// Thrown by the service host client when a call to the service host fails.
    /// </summary>
    [Serializable]
    public class PromotionalOfficeServiceHostNotAvailableException : Exception
    {
        public PromotionalOfficeServiceHostNotAvailableException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected PromotionalOfficeServiceHostNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
