/*
 * Replaces a DevExpress combo box's items with wrapper objects that keep the original string as
 * Value and show its translation as Text. Items that are already wrappers are reused, so a second
 * call does not translate twice. The current edit value is swapped for its wrapper so the
 * selection survives.
 */
using System.Collections.Generic;
using DevExpress.XtraEditors;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.Library.VisualElements.DialogHelpers
{
    public static class ComboBoxItemTranslator
    {
        #region Public Methods

        public static void TranslateComboBox(ComboBoxEdit comboBoxEdit)
        {
            var comboBoxTranslatedItems = new List<ComboBoxTranslation>();

            foreach (var item in comboBoxEdit.Properties.Items)
            {
                ComboBoxTranslation translated;
                if (item is ComboBoxTranslation)
                {
                    translated = item as ComboBoxTranslation;
                }
                else
                {
                    translated = ComboBoxTranslation.Create(item.ToString(),
                                                            TranslatorClass.GetLanguageString(item.ToString()));
                }

                comboBoxTranslatedItems.Add(translated);

                // Matches by the untranslated text: an edit value "Open" is replaced by the
                // wrapper whose Value is "Open".
                if (comboBoxEdit.EditValue != null && comboBoxEdit.EditValue.ToString() == translated.Value)
                {
                    comboBoxEdit.EditValue = translated;
                }
            }

            comboBoxEdit.Properties.Items.Clear();
            comboBoxEdit.Properties.Items.AddRange(comboBoxTranslatedItems);
        }

        #endregion
    }

    public class ComboBoxTranslation
    {
        public static ComboBoxTranslation Create(string value, string text)
        {
            return new ComboBoxTranslation
                       {
                           Value = value,
                           Text = text,
                       };
        }

        public string Text { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// The combo box shows items by ToString, so this makes the translated text visible.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
