/*
 * A Windows Forms label that returns translated text. A non-empty Tag is the translation key,
 * otherwise the stored text is, and empty text gives an empty string. Setting Text stores the
 * untranslated key.
 */
using System.Windows.Forms;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// label, translated.
    /// </summary>
    public class TranslationWindowsFormLabel : Label
    {
        #region Methods

        /// <summary>
        /// Call the translation to get the text.
        /// </summary>
        public override string Text
        {
            get
            {
                if (this.Tag != null && this.Tag.ToString().Length > 0)
                {
                    return TranslatorClass.GetLanguageString(this.Tag.ToString());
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
