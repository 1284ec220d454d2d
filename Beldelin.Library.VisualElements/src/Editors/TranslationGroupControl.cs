/*
 * A group control whose caption is translated on each read. A non-empty Tag is the translation
 * key, otherwise the stored text is, and empty text stays empty. The setter stores the key
 * untranslated.
 */
using Beldelin.PromotionalOffice.Library.Translation;
using DevExpress.XtraEditors;

namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// Control group, translated.
    /// </summary>
    public class TranslationGroupControl : GroupControl
    {
        #region Methods

        /// <summary>
        /// Call the translation to get the text.
        /// </summary>
        public override string Text
        {
            get
            {
                if (Tag != null && Tag.ToString().Length > 0)
                {
                    return TranslatorClass.GetLanguageString(Tag.ToString());
                }
                else
                {
                    return base.Text.Length > 0 ? TranslatorClass.GetLanguageString(base.Text) : "";
                }
            }
            set
            {
                base.Text = value;
            }
        }

        #endregion
    }
}
