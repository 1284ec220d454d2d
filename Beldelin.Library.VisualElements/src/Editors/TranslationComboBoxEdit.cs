/*
 * An internal combo box editor whose caption constructor sets the initial editor text. Its Text
 * override passes values to and from the base unchanged, without translation.
 */
using Beldelin.PromotionalOffice.Library.Translation;
using DevExpress.XtraEditors;


namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// comboBoxEdit control for own style.
    /// </summary>
    internal class TranslationComboBoxEdit : ComboBoxEdit
    {
        #region Constructor

        /// <summary>
        /// Konstruktor
        /// </summary>
        public TranslationComboBoxEdit()
            : base()
        {
        }

        public TranslationComboBoxEdit(string caption)
        {
            // For a combo box editor this sets the edit text, not a separate label.
            this.Text = caption;
        }

        #endregion

        #region Methods

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }
       
        #endregion
    }
}
