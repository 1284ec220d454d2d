using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// Provides Extensions for ArticleColorSize
    /// </summary>
    public static class ArticleColorSizeExtensions
    {
        /// <summary>
        /// Returns a short "color/size" text for the given color-size combination
        /// </summary>
        public static string ShowShortString(this ArticleColorSize acs)
        {
            // Uses the colour and size names in the default language, even when one of them is the
            // id 1 that ColorSizeName leaves out.
            return string.Format("{0}/{1}", acs.ColorName(), acs.SizeName());
        }

        /// <summary>
        /// Gibt eine Farb-Größen-Kombinationsbezeichnung im Default-Language-Format
        /// </summary>
        public static string ColorSizeName(this ArticleColorSize acs)
        {
            return acs.ColorSizeName(Language.DefaultLanguage);
        }

        /// <summary>
        /// Gibt eine Farb-Größen-Kombinationsbezeichnung in der angegebenen Sprache
        /// </summary>
        public static string ColorSizeName(this ArticleColorSize acs, Language language)
        {
            string strColorSize = string.Empty;
            // Id 1 is treated as "no colour" and left out of the label; the same rule applies to
            // size below.
            if (acs.ColorId != 1L)
                strColorSize = acs.ColorName(language);
            if (acs.SizeId != 1L)
            {
                // The separator is added only when a colour name precedes it, e.g. "Red / XL", or
                // "XL" when there is no colour.
                if (strColorSize != string.Empty) strColorSize += " / ";
                strColorSize += acs.SizeName(language);
            }

            // When both ids are 1 the label is the translated "keine" text instead of an empty
            // string.
            if (strColorSize == string.Empty) strColorSize = TranslatorClass.GetLanguageString("keine");
            return strColorSize;
        }

        /// <summary>
        /// Gibt den Farbnamen im Sprachformat des Internetshops
        /// </summary>
        public static string ColorName(this ArticleColorSize acs)
        {
            return acs.ColorName(Language.DefaultLanguage);
        }

        /// <summary>
        /// Gibt den Farbnamen in der angegebenen Sprache
        /// </summary>
        public static string ColorName(this ArticleColorSize acs, Language language)
        {
            // Colour names depend on the owner type of the parent article, so acs.Article must be
            // set.
            return ColorHelper.GetColorName(acs.ColorId, language, acs.Article.ColorSizeOwnerType);
        }

        /// <summary>
        /// Gibt den Größenamen im Sprachformat des Internetshops
        /// </summary>
        public static string SizeName(this ArticleColorSize acs)
        {
            return acs.SizeName(Language.DefaultLanguage);
        }

        /// <summary>
        /// Gibt den Größenamen in der angegebenen Sprache
        /// </summary>
        public static string SizeName(this ArticleColorSize acs, Language language)
        {
            // Like colours, size names are resolved through the article's owner type; a null
            // Article fails here.
            return SizeHelper.GetSizeName(acs.SizeId, language, acs.Article.ColorSizeOwnerType);
        }
    }
}
