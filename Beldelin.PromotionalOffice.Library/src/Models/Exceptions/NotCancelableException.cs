/*
 * Separate exception type deriving from POExceptionBase that only forwards a reason string,
 * letting callers catch this case apart from other errors.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Beldelin.PromotionalOffice.Library.Models.Exceptions
{
    [Serializable]
    public class NotCancelableException : POExceptionBase
    {
        /// <summary>
        /// Without a reason, the literal "UnknownReason" is passed to the base.
        /// </summary>
        public NotCancelableException()
            : base("UnknownReason")
        {
        }

        public NotCancelableException(string reason)
            : base(reason)
        {
        }

        protected NotCancelableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
