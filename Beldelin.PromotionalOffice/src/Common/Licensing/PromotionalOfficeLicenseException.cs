/*
 * Exception for licensing failures, thrown for example by CertificateStoreSource when the
 * certificate or public key is missing. The protected serialization constructor lets this
 * Serializable type be deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Common.Licensing
{
    [Serializable]
	public class PromotionalOfficeLicenseException :Exception
    {
        public PromotionalOfficeLicenseException()
        {
        }

		public PromotionalOfficeLicenseException(string message) : base(message)
        {
        }

		public PromotionalOfficeLicenseException(string message, Exception innerException) : base(message, innerException)
        {
        }

		protected PromotionalOfficeLicenseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
