/*
 * Exception for a supplier that cannot be found. It has the standard constructors, including the
 * serialization constructor, so it can be deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class SupplierNotFoundException : Exception
    {
        public SupplierNotFoundException()
        { }

        public SupplierNotFoundException(string message) : base(message) { }
        protected SupplierNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public SupplierNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
