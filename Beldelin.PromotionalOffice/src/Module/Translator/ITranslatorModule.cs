/*
 * Looks up translated strings by tag, with or without an explicit language, formats them with
 * arguments, and returns a language's file as bytes.
 */
using System;
using System.ComponentModel;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Translator
{
    /// <summary>
    /// Localizable(false) marks the interface and its tag strings as text that localization tools
    /// should not translate.
    /// </summary>
    [Localizable(false)]
    public interface ITranslatorModule
    {
        String GetLanguageString(String translationTag, Language language);
        String GetLanguageStringFormat(string translationTag, params object[] arguments);
        /// <summary>
        /// Despite the blank line after it, this attribute applies to the GetLanguageString
        /// overload that follows.
        /// </summary>
        [Localizable(false)]

        String GetLanguageString([Localizable(false)] String translationTag);

        [Localizable(false)]
        byte[] GetFile(Language language);
    }
}
