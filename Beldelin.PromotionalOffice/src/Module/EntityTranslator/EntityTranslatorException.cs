/*
 * Exception thrown by EntityMapperTranslator.Translate for a target type it does not handle. It
 * adds no data of its own, offering the usual message and inner-exception constructors plus the
 * protected serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Module.EntityTranslator
{
	[Serializable]
    public class EntityTranslatorException : Exception
    {
		public EntityTranslatorException()
        {
        }

		public EntityTranslatorException(string message)
            : base(message)
        {
        }

		public EntityTranslatorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

		protected EntityTranslatorException(SerializationInfo info,
                                         StreamingContext context)
            : base(info, context)
        {
        }
    }
}
