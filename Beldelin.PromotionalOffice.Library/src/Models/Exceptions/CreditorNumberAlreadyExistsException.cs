using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.Exceptions
{
    /// <summary>
    /// The Exception that is thrown, when the creditor number is already assigned.
    /// </summary>
    [Serializable]
    public class CreditorNumberAlreadyExistsException : POExceptionBase
    {
        /// <summary>
        /// Without a reason the message key "UnknownReason" is passed on.
        /// </summary>
        public CreditorNumberAlreadyExistsException()
            : base("UnknownReason")
        { }

        public CreditorNumberAlreadyExistsException(string reason)
            : base(reason)
        { }

        /// <summary>
        /// Needed so the exception can be deserialized after crossing a remoting or data portal
        /// boundary.
        /// </summary>
        protected CreditorNumberAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
