/*
 * Signals that the licensed user count has been reached. Its default message is the translated
 * LicenseExceeded string.
 */
using System;
using System.Runtime.Serialization;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class LicenseExceededException : Exception
    {
        /// <summary>
        /// Needs an ITranslatorModule to be registered with POServiceProvider when the exception is
        /// created.
        /// </summary>
        public LicenseExceededException() : this(POServiceProvider.GetService<ITranslatorModule>().GetLanguageString("LicenseExceeded"))
        {
            
        }

        LicenseExceededException(string message) : base(message)
        {
        }

        public LicenseExceededException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets the exception be rebuilt from serialized data when it crosses a boundary.
        /// </summary>
        protected LicenseExceededException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
