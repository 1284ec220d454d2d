/*
 * Memo editor whose context menu gets an extra item for inserting a stored text block. Choosing it
 * opens a selector, loads the chosen block and takes its translation in TextBlockLanguage. If that
 * translation is missing, the user may enter one, which is added and saved before it is inserted.
 * The language defaults to the current user's language, or to the default language when that
 * lookup fails. SetTextBlock and InsertTextBlock insert text at a position, padding it with spaces
 * where needed.
 */
using System.ComponentModel;
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Utils.Menu;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Library.Models.Textbausteine;
using Beldelin.PromotionalOffice.Common;
using Beldelin.Library.VisualElements.Dialogs;
using Beldelin.PromotionalOffice.Common.Security;
namespace Beldelin.Library.VisualElements.Editors
{
    public class TextBlockMemoEdit 
        :
        MemoEdit
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.Utils.Menu.DXMenuItem getTextBlockMenuItem;
        private int selectionStart;

        private Language _textBlockLanguage;

        /// <summary>
        /// The menu caption is translated once, when the control is created.
        /// </summary>
        public TextBlockMemoEdit()
        {
            components = new System.ComponentModel.Container();
            getTextBlockMenuItem = new DXMenuItem(TranslatorClass.GetLanguageString("GetTextBlock"));
            this.Menu.Items.Add(getTextBlockMenuItem);
            getTextBlockMenuItem.Click += new EventHandler(getTextBlockMenuItem_Click);
        }

        protected override void InitializeDefaultProperties()
        {
            base.InitializeDefaultProperties();
            try
            {
                // The user's two-letter ISO language name is converted to a Language; any
                // exception on the way falls back to the default language's code.
                TextBlockLanguage = (Language)PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;
            }
            catch (Exception)
            {
                TextBlockLanguage = (Language)Language.DefaultLanguage.Culture.TwoLetterISOLanguageName;
            }
        }


        [Bindable(false), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Language TextBlockLanguage
        {
            get
            {
                return _textBlockLanguage;
            }
            set
            {
                _textBlockLanguage = value;
            }
        }

        void getTextBlockMenuItem_Click(object sender, EventArgs e)
        {
            using (TextBlockSelector textBlockSelector = new TextBlockSelector())
            {
                if (textBlockSelector.ShowDialog() == DialogResult.OK)
                {
                    var textBlockEdit = TextBlockEdit.Load(textBlockSelector.SelectedTextBaustein.TextBlockId);

                    // A null result is treated as no translation existing for that language.
                    var translation = textBlockEdit.Translations[_textBlockLanguage];

                    if (translation == null)
                    {
                        var result = POXtraMessageBox.Show("MissingTextBockTranslationCreateOneQuestion",
                            "Question",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question);

                        if (result != DialogResult.Yes)
                        {
                            return;
                        }

                        // Declining the question or cancelling the text prompt ends the operation
                        // with nothing inserted and nothing saved.
                        using (var getStringForm = new GetStringDialog())
                        {
                            if (getStringForm.ShowDialog() == DialogResult.Cancel)
                            {
                                return;
                            }

                            translation = textBlockEdit.AddTranslation(_textBlockLanguage, getStringForm.EnteredString);
                        }

                        textBlockEdit.Save();
                    }

                    var selectStart = this.SelectionStart;
                    // The selected text is replaced by the translation without any added spaces,
                    // and the caret is left at the start of the inserted text.
                    this.Text = this.Text.Substring(0, this.SelectionStart) + translation.Value + this.Text.Substring(this.SelectionStart + this.SelectionLength);
                    this.Select(selectStart, 0);
                }
            }
        }

        /// <summary>
        /// Unlike the menu path, this inserts at the caret without removing any selection and pads
        /// with spaces; the caret position is kept in selectionStart.
        /// </summary>
        public void SetTextBlock(string textBlock)
        {
            selectionStart = this.SelectionStart;
            int selectionLength = textBlock.Length;
            this.Text = InsertTextBlock(this.Text, textBlock, selectionStart);
        }

        /// <summary>
        /// Null or empty text yields just insertString; otherwise the position must lie within the
        /// text, or Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public static string InsertTextBlock(string origString, string insertString, int insertStartPosition)
        {
            string left;
            string right;

            if (string.IsNullOrEmpty(origString))
            {
                left = string.Empty;
                right = string.Empty;
            }
            else
            {
                left = origString.Substring(0, insertStartPosition);
                right = origString.Substring(insertStartPosition);
            }

            return CreateText(left, right, insertString);
        }

        /// <summary>
        /// A space is added on each side only where the neighbouring part is non-empty and lacks
        /// one: "Hello" and "world" with "dear" give "Hello dear world", while a left part of
        /// "Hello " keeps its single space.
        /// </summary>
        static string CreateText(string left, string right, string textBlockText)
        {
            string returnValue = string.Empty;

            returnValue += left;

            if (!left.EndsWith(" ") && (left.Length != 0))
                returnValue += " ";

            returnValue += textBlockText;

            if (!right.StartsWith(" ") && (right.Length != 0))
                returnValue += " ";

            returnValue += right;

            return returnValue;
        }
    }
}
