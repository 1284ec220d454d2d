/*
 * Translator that returns each tag unchanged instead of looking up text, and returns an empty file
 * for any language.
 */
using System;
using System.Text.RegularExpressions;
using Beldelin.PromotionalOffice.Common;
namespace Beldelin.PromotionalOffice.Module.Translator{
    public class DummyTranslator : ITranslatorModule{
        public string GetLanguageString(string translationTag, Language language){
            return translationTag;
        }

        public string GetLanguageString(string translationTag, int languageId){
            return translationTag;
        }

        public string GetLanguageStringFormat(string translationTag, params object[] arguments){
            // Single-digit markers such as "_0_" become " {0} " before formatting, so
            // "TaxIDCheckResponse203_0_" with argument X yields "TaxIDCheckResponse203 X ".
            return string.Format(GetLanguageString(Regex.Replace(translationTag, "_(\\d)_", @" {$1} ")), arguments);
        }

        public string GetLanguageString(string translationTag){
            return translationTag;
        }

        public byte[] GetFile(Language language)
        {
            return new byte[0];
        }
    }
}
