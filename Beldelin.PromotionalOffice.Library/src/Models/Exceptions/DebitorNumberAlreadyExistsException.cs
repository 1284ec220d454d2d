using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.Exceptions
{
    /// <summary>
    /// The Exception that is thrown, when the debitor number is already assigned.
    /// </summary>
    [Serializable]
    public class DebitorNumberAlreadyExistsException : POExceptionBase
    {
        /// <summary>
        /// Without a reason the message key "UnknownReason" is passed on.
        /// </summary>
        public DebitorNumberAlreadyExistsException()
            : base("UnknownReason")
        { }

        public DebitorNumberAlreadyExistsException(string reason)
            : base(reason)
        { }

        /// <summary>
        /// Needed so the exception can be deserialized after crossing a remoting or data portal
        /// boundary.
        /// </summary>
        protected DebitorNumberAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
