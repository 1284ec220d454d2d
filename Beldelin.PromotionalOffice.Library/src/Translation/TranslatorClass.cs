using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Module.Translator;
using Microsoft.Practices.Unity;

namespace Beldelin.PromotionalOffice.Library.Translation
{
    /// <summary>
    /// Kept for older callers; new code should resolve ITranslatorModule from the context instead.
    /// </summary>
    [System.Obsolete("Use e.g.: var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();")]
    public static class TranslatorClass
    {
        /// <summary>
        /// Resolved lazily on first use and kept for the life of the process.
        /// </summary>
        private static ITranslatorModule _translatorModule;

        /// <summary>
        /// Used internally to get the TranslationModul
        /// </summary>
        private static ITranslatorModule TranslatorInstance
        {
            get
            {
                // Resolution runs only while nothing is cached. After the fallback is set, the
                // real module is never tried again.
                if (_translatorModule == null)
                {
                    try
                    {
                        // Unity throws ResolutionFailedException when no module is registered,
                        // which is caught below.
                        _translatorModule = POServiceProvider.GetService<ITranslatorModule>();
                    }
                    catch (ResolutionFailedException)
                    {
                        // Fallback: If we did not find a TranslatorModule we will use the DummyTranslator
                        _translatorModule = new DummyTranslator();
                    }
                }
                return _translatorModule;
            }
        }

        /// <summary>
        /// Gets a desired language Tag in the given language
        /// </summary>
        /// <param name="translationTag">Text tag</param>
        /// <param name="language">Language</param>
        public static string GetLanguageString(string translationTag, Language language)
        {
            // Uses the explicit language and ignores the module's current default.
            return TranslatorInstance.GetLanguageString(translationTag, language);
        }

        /// <summary>
        /// Gets a desired language Tag with the default language
        /// </summary>
        /// <param name="translationTag">Textag</param>
        public static string GetLanguageString(string translationTag)
        {
            // Uses whatever language the translator module currently treats as its default.
            return TranslatorInstance.GetLanguageString(translationTag);
        }
    }
}
