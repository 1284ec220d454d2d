using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Translation
{
    /// <summary>
    /// To use this Base class create a class e.g.: MyTranslator : TranslatorTagsBase<MyTranslator>
    /// Then add static members like this:
    /// public string MyMessage => GetInstance().Translate("MyTranlationTag");
    /// Now you can use it like this: MyTranslator.MyMessage.
    /// </summary>
    public class TranslatorTagsBase<T> where T : TranslatorTagsBase<T>
    {
        /// <summary>
        /// Holds the translator injected by the container; every Translate call on this instance
        /// goes through it.
        /// </summary>
        private readonly ITranslatorModule _translatorModule;
        /// <summary>
        /// One cached instance per closed generic type T, so each subclass keeps its own singleton.
        /// </summary>
        private static T _instance;

        protected TranslatorTagsBase(ITranslatorModule translatorModule)
        {
            _translatorModule = translatorModule;
        }

        public static T GetInstance()
        {
            // The first call resolves T from the application context and caches it; later calls
            // reuse it. This is not guarded against concurrent first calls.
            return _instance ?? (_instance = DefaultApplicationContext.Current.GetService<T>());
        }

        protected string Translate(string translationTag)
        {
            return _translatorModule.GetLanguageString(translationTag);
        }
    }

    /// <summary>
    /// Standard tags. Each property looks up its tag on every access, so a language change shows up
    /// on the next read.
    /// </summary>
    public class DefaultTranslationTags : TranslatorTagsBase<DefaultTranslationTags>
    {
        public DefaultTranslationTags(ITranslatorModule translatorModule)
            : base(translatorModule)
        {
        }

        public static string Show => GetInstance().Translate("Show");
        public static string Description => GetInstance().Translate("Description");
    }
}
