/*
 * Exception raised when a logon fails, carrying a translated message. It offers the usual
 * exception constructors and is serializable.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class LogonFailedException : Exception
    {
        public LogonFailedException()
        {
        }

        public LogonFailedException(string message) : base(message)
        {
        }

        public LogonFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data so it can cross serialization boundaries.
        /// </summary>
        protected LogonFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
