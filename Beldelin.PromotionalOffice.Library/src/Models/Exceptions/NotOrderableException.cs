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
    public class NotOrderableException : POExceptionBase
    {
        /// <summary>
        /// Without a reason, the literal "UnknownReason" is passed to the base.
        /// </summary>
        public NotOrderableException()
            : base("UnknownReason")
        {
        }

        public NotOrderableException(string reason)
            : base(reason)
        {
        }

        protected NotOrderableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
