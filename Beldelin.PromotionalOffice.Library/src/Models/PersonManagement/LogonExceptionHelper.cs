/*
 * Throws LogonFailedException with a message translated and formatted by a translator module. That
 * module is either passed in or resolved from POServiceProvider.
 */
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public class LogonExceptionHelper
    {
        private readonly ITranslatorModule _translator;


        public LogonExceptionHelper(ITranslatorModule translator)
        {
            _translator = translator;
        }

        public LogonExceptionHelper()
        {
            _translator = POServiceProvider.GetService<ITranslatorModule>();
        }

        public void ThrowLogonFailedException(string errorMessage, params object[] arguments)
        {
            // The message key and arguments are formatted by the translator first; the method
            // never returns normally.
            throw new LogonFailedException(_translator.GetLanguageStringFormat(errorMessage, arguments));

        }
    }
}
