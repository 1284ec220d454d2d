/*
 * A DevExpress button whose Text getter returns a translation. A non-empty Tag is the translation
 * key, otherwise the stored text is, and empty text stays empty. In design mode the key is shown
 * untranslated. IconType picks the button image from ButtonImageList.
 */
using System.ComponentModel;
using Beldelin.PromotionalOffice.Library.Translation;
using DevExpress.XtraEditors;

namespace Beldelin.Library.VisualElements.Editors
{
    [ToolboxItem(true)]
    public class PromoSimpleButton : SimpleButton
    {
        #region Constructor

        public PromoSimpleButton()
            : base()
        {
            this.Text = string.Empty;
        }

        /// <summary>
        /// Name is set to the key passed in, and Text stores that same untranslated key.
        /// </summary>
        public PromoSimpleButton(string text)
        {
            this.SetText(text);
            this.Name = text;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// overrides the text to get a translation for the text
        /// </summary>
        public override string Text
        {
            get
            {
                // Recomputed on each read, so the caption follows the current language.
                string value;
                if (Tag != null && Tag.ToString().Length > 0)
                {
                    value = GetTranslatedString(this.Tag.ToString());
                }
                else if (base.Text.Length > 0)
                {
                    value = GetTranslatedString(base.Text);
                }
                else
                {
                    value = "";
                }

                return value;
            }
            set
            {
                base.Text = value;
            }
        }

        IconType iconType;
        [Browsable(true)]
        public IconType IconType
        {
            get
            {
                return iconType;
            }
            set
            {
                iconType = value;
                // The image is looked up on each assignment and the button is repainted.
                Image = ButtonImageList.GetImage(iconType);
                Invalidate();
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// sets the text
        /// </summary>
        /// <param name="text"></param>
        private void SetText(string text)
        {
            Text = text;
        }

        /// <summary>
        /// gets the translated string
        /// </summary>
        /// <param name="translationTag"></param>
        /// <returns></returns>
        private string GetTranslatedString(string translationTag)
        {
            // In the designer the key itself is returned, so stored keys stay visible and
            // editable.
            if (IsDesignMode == true)
            {
                return translationTag;
            }

            return TranslatorClass.GetLanguageString(translationTag);
        }

        #endregion Methods
        
    }
}
