using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Common.Configuration
{
    /// <summary>
    /// Thrown when the runtime is used before a required part of it has been set up.
    /// </summary>
    [Serializable]
    public class PromotionalOfficeRuntimeConfigurationException : Exception
    {
        public PromotionalOfficeRuntimeConfigurationException(string message) : base(message)
        {
        }

        protected PromotionalOfficeRuntimeConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
