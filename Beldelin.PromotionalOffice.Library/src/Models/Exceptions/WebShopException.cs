/*
 * Separate exception type deriving from POExceptionBase that only forwards a reason string,
 * letting callers catch this case apart from others.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Beldelin.PromotionalOffice.Library.Models.Exceptions
{
    [Serializable]
    public class WebShopException : POExceptionBase
    {
        /// <summary>
        /// Without a reason, the literal "UnknownReason" is passed to the base.
        /// </summary>
        public WebShopException()
            : base("UnknownReason")
        {
        }

        public WebShopException(string reason)
            : base(reason)
        {
        }

        protected WebShopException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
