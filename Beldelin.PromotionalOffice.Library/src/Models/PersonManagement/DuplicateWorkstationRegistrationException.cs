/*
 * Serializable exception type that carries only a message and an optional inner exception. Every
 * constructor passes straight to Exception, and the protected one rebuilds an instance from
 * serialization data.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class DuplicateWorkstationRegistrationException:Exception
    {
        public DuplicateWorkstationRegistrationException(){}
        public DuplicateWorkstationRegistrationException(string message):base(message){}
        public DuplicateWorkstationRegistrationException(string message, Exception innerException):base(message, innerException){}
        protected DuplicateWorkstationRegistrationException(SerializationInfo info, StreamingContext context):base(info,context){}
    }
}
