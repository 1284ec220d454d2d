using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.Exceptions
{
    /// <summary>
    /// The Exception that is thrown, when there is a problem with booking a stock receipt.
    /// </summary>
    [Serializable]
    public class BookStockReceiptException : POExceptionBase
    {
        /// <summary>
        /// Without a reason the message key "UnknownReason" is passed on.
        /// </summary>
        public BookStockReceiptException()
            : base("UnknownReason")
        { }

        public BookStockReceiptException(string reason)
            : base(reason)
        { }

        /// <summary>
        /// Needed so the exception can be deserialized after crossing a remoting or data portal
        /// boundary.
        /// </summary>
        protected BookStockReceiptException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
