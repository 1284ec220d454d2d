/*
 * Exception thrown when a size cannot be deleted; it defaults to the message "SizeInUse" and is
 * serializable so it can cross the data portal.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	[Serializable]
    public class SizeInUseException : Exception
	{
        public SizeInUseException() : this("SizeInUse") { }
        public SizeInUseException(string message) : base(message) { }
        public SizeInUseException(string message, Exception innerException) : base(message, innerException) { }
        protected SizeInUseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
