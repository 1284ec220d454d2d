using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.Exceptions
{
    /// <summary>
    /// Thrown when a supplier cannot be found. It adds no members, so callers can catch it by type
    /// and still use Objects from the base class.
    /// </summary>
    [Serializable]
    public class SupplierNotFoundException : POExceptionBase
    {
        /// <summary>
        /// builds an SupplierNotFoundException from serialization data
        /// </summary>
        /// <param name="info">serialization info of the exception</param>
        /// <param name="context">context of the exception</param>
        public SupplierNotFoundException(SerializationInfo info, StreamingContext context): base(info, context) { }

        /// <summary>
        /// builds an SupplierNotFoundException with message and innerException
        /// </summary>
        /// <param name="message">message of the exception</param>
        /// <param name="innerException">inner exception</param>
        public SupplierNotFoundException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// builds an SupplierNotFoundException with message
        /// </summary>
        /// <param name="message">message of the exception</param>
        public SupplierNotFoundException(string message) : base(message) { }
     
        /// <summary>
        /// builds an SupplierNotFoundException
        /// </summary>
        public SupplierNotFoundException() : base() { }
    }  
}
