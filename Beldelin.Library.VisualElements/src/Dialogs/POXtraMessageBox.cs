/*
 * Wraps XtraMessageBox so callers pass translation keys instead of display text. Each overload
 * rejects null text and caption, translates them through TranslatorClass, and forwards buttons,
 * icon and default button unchanged. The overloads mirror XtraMessageBox.Show, from text only up
 * to a default button, and return the button the user chose.
 */
#region

using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Beldelin.PromotionalOffice.Library.Translation;

#endregion

namespace Beldelin.Library.VisualElements.Dialogs
{
    public class POXtraMessageBox
    {
        public static DialogResult Show(string text)
        {
            // Null is rejected before translation, so the translator never receives it and the
            // caller gets ArgumentNullException naming the parameter.
            if (text == null)
                throw new ArgumentNullException("text");
            return XtraMessageBox.Show(TranslatorClass.GetLanguageString(text));
        }

        public static DialogResult Show(string text, string caption)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            if (caption == null)
                throw new ArgumentNullException("caption");
            // The caption is translated as well, so keys like "Error" work for both the text and
            // the caption.
            return XtraMessageBox.Show(TranslatorClass.GetLanguageString(text), TranslatorClass.GetLanguageString(caption));
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            if (caption == null)
                throw new ArgumentNullException("caption");
            return XtraMessageBox.Show(TranslatorClass.GetLanguageString(text), TranslatorClass.GetLanguageString(caption), buttons);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            if (caption == null)
                throw new ArgumentNullException("caption");
            return XtraMessageBox.Show(TranslatorClass.GetLanguageString(text), TranslatorClass.GetLanguageString(caption), buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
                                        MessageBoxDefaultButton defaultButton)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            if (caption == null)
                throw new ArgumentNullException("caption");
            return XtraMessageBox.Show(TranslatorClass.GetLanguageString(text), TranslatorClass.GetLanguageString(caption), buttons, icon, defaultButton);
        }
    }
}
