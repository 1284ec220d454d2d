/*
 * Defines two serializable exceptions, both derived from POExceptionBase, that report a betterment
 * could not be added or removed. Each one carries a reason string to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.Exceptions
{
    [Serializable]
    public class BettermentNotAddableException : POExceptionBase
    {
        /// <summary>
        /// With no reason given, the fixed text UnknownReason is passed to the base.
        /// </summary>
        public BettermentNotAddableException() : base("UnknownReason")
        {
        }

        public BettermentNotAddableException(string reason) : base(reason)
        {
        }

        /// <summary>
        /// Runs when the exception is deserialized and restores its state through the base class.
        /// </summary>
        protected BettermentNotAddableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

    }

    [Serializable]
    public class BettermentNotRemovableException : POExceptionBase
    {
        public BettermentNotRemovableException() : base("UnknownReason")
        {
        }

        public BettermentNotRemovableException(string reason) : base(reason)
        {
        }

        protected BettermentNotRemovableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

    }
}
