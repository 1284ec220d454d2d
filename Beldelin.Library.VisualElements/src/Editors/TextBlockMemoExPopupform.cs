/*
 * A popup form for a MemoExEdit that adds a context-menu item for inserting a text block into the
 * memo. Clicking the item opens TextBlockSelector, loads the chosen block and takes its
 * translation for TextBlockLanguage. If that translation is missing, the user can enter one in
 * GetStringDialog, and the block is saved with it. The text is then inserted at the caret, and
 * TextblockSelectionActiv is true while this runs.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using Beldelin.Library.VisualElements.Dialogs;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Textbausteine;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.Library.VisualElements.Editors
{
    public class TextBlockMemoExPopupForm : MemoExPopupForm
    {
        private readonly MemoExEdit memoExEdit;
        private readonly DXMenuItem mnuGetTextBlockPopup;

        private Language _textBlockLanguage;

        public TextBlockMemoExPopupForm(MemoExEdit memoExEdit)
            : base(memoExEdit)
        {
            this.memoExEdit = memoExEdit;
            // Defaults to the two-letter ISO code of the default language's culture, converted
            // back to a Language.
            _textBlockLanguage = (Language)Language.DefaultLanguage.Culture.TwoLetterISOLanguageName;
            // Create a menu item to get a TextBlock
            mnuGetTextBlockPopup = new DXMenuItem();
            mnuGetTextBlockPopup.Caption = TranslatorClass.GetLanguageString("GetTextBlock");
            mnuGetTextBlockPopup.Click += new EventHandler(mnuGetTextBlockPopup_Click);
            // Adding an handler for the 'last chance' to 
            // add the item to the context menu of the control.
            Memo.Properties.BeforeShowMenu += new DevExpress.XtraEditors.Controls.BeforeShowMenuEventHandler(this.Properties_BeforeShowMenu);
        }

        /// <summary>
        /// Language to get translated textblock
        /// </summary>
        public Language TextBlockLanguage
        {
            get
            {
                return _textBlockLanguage;
            }
            set
            {
                Guard.IsNotNull(value, "value");
                // Stored as the Language converted from the value's two-letter culture code, as in
                // the constructor.
                _textBlockLanguage = (Language)value.Culture.TwoLetterISOLanguageName;
            }
        }

        public bool TextblockSelectionActiv { get; private set; }

        private void mnuGetTextBlockPopup_Click(object sender, EventArgs e)
        {
            TextblockSelectionActiv = true;
            var memoEdit = EmbeddedControl as MemoEdit;
            // Captured before any dialog opens, so the text goes where the caret was when the item
            // was clicked.
            int insertStart = memoEdit.SelectionStart;
            using (var textBausteinAuswahl = new TextBlockSelector())
            {
                if (textBausteinAuswahl.ShowDialog() == DialogResult.OK)
                {
                    TextBlockInfo textBlockInfo = textBausteinAuswahl.SelectedTextBaustein;
                    TextBlockEdit textblock = TextBlockEdit.Load(textBlockInfo.TextBlockId);
                    TextBlockEditLanguage textblockLang = textblock.Translations[_textBlockLanguage];
                    // A null entry means the block has no text in this language yet.
                    if (textblockLang == null)
                    {
                        DialogResult result = POXtraMessageBox.Show("MissingTextBockTranslationCreateOneQuestion",
                                                    "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result != DialogResult.Yes)
                        {
                            // Each early exit resets the flag, so it is true only while the
                            // selection runs.
                            TextblockSelectionActiv = false;
                            return;
                        }
                        using (var getStringDialog = new GetStringDialog())
                        {
                            if (getStringDialog.ShowDialog() == DialogResult.Cancel)
                            {
                                TextblockSelectionActiv = false;
                                return;
                            }
                            textblockLang = textblock.AddTranslation(_textBlockLanguage, getStringDialog.EnteredString);
                        }
                        // The block is saved only on this path, after a translation was added.
                        textblock.Save();
                    }
                    // Inserts without replacing any selection and puts the caret at the start of
                    // the inserted text.
                    memoEdit.Text = memoEdit.Text.Insert(insertStart, textblockLang.Value);
                    memoEdit.SelectionStart = insertStart;
                }
            }
            TextblockSelectionActiv = false;
        }

        private void Properties_BeforeShowMenu(object sender, DevExpress.XtraEditors.Controls.BeforeShowMenuEventArgs e)
        {
            // The menu may already hold the item from an earlier opening, so it is added only
            // once.
            foreach (object menuItem in e.Menu.Items)
            {
                if (menuItem == mnuGetTextBlockPopup)
                {
                    return;
                }
            }
            e.Menu.Items.Add(mnuGetTextBlockPopup);
        }

        /// <summary>
        /// Set the languages dependet textblock
        /// </summary>
        /// <param name="textBlock">TextBlockText</param>
        public void SetTextBlock(string textBlock)
        {
            // Goes through the clipboard, replacing its contents, and pastes at the memo's current
            // caret.
            Clipboard.SetText(textBlock);
            Memo.Paste();
        }
    }
}
