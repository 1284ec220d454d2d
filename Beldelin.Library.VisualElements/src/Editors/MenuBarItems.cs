/*
 * Three DevExpress bar items, a menu button, a bar button and a sub-menu, whose Caption getter
 * resolves the shown text through TranslatorClass on every read. A non-empty Tag is the
 * translation key in preference to the caption. Otherwise the stored caption is the key, and an
 * empty caption yields an empty string. The setter stores the raw key, so a change of language
 * shows up on the next read.
 */
using Beldelin.PromotionalOffice.Library.Translation;
using DevExpress.XtraBars;

namespace Beldelin.Library.VisualElements.Editors
{
    #region MenuBarButtonItem

    /// <summary>
    /// All possible menu items are translated.
    /// </summary>
    public class TranslationMenuBarButtonItem : BarButtonItem
    {
        public override string Caption
        {
            get
            {
                // Tag wins over the stored caption, so an item can show a translation different
                // from its designer caption.
                if (Tag != null && Tag.ToString().Length > 0)
                {
                    return TranslatorClass.GetLanguageString(Tag.ToString());
                }
                else
                {
                    // An empty caption is returned as an empty string without calling the
                    // translator.
                    return base.Caption.Length > 0 ? TranslatorClass.GetLanguageString(base.Caption) : "";
                }
            }
            set
            {
                // Stored untranslated; translation happens only in the getter.
                base.Caption = value;
            }
        }
    }

    #endregion MenuBarButtonItem

    #region BarButtonItem

    /// <summary>
    /// All possible menu items are translated.
    /// </summary>
    public class TranslationBarButtonItem : BarButtonItem
    {
        public override string Caption
        {
            get
            {
                if (Tag != null && Tag.ToString().Length > 0)
                {
                    return TranslatorClass.GetLanguageString(Tag.ToString());
                }
                else
                {
                    return base.Caption.Length > 0 ? TranslatorClass.GetLanguageString(base.Caption) : "";
                }
            }
            set
            {
                base.Caption = value;
            }
        }
    }

    #endregion BarButtonItem

    #region MenuSubItem

    /// <summary>
    /// All possible menu items are translated.
    /// </summary>
    public class TranslationMenuSubItem : BarSubItem
    {
        public override string Caption
        {
            get
            {
                if (Tag != null && Tag.ToString().Length > 0)
                {
                    return TranslatorClass.GetLanguageString(Tag.ToString());
                }
                else
                {
                    return base.Caption.Length > 0 ? TranslatorClass.GetLanguageString(base.Caption) : "";
                }
            }
            set
            {
                base.Caption = value;
            }
        }
    }

    #endregion MenuSubItem

}
