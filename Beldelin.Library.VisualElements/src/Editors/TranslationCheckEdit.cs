/*
 * A DevExpress check editor that translates its Text, ToolTip and ToolTipTitle through
 * TranslatorClass when they are set. The getters return the stored, already translated values.
 * When loaded outside design mode, it also translates the text it holds at that point.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Beldelin.PromotionalOffice.Library.Translation;
using DevExpress.XtraEditors;

namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// Translated CheckEdit Control
    /// </summary>
    [ToolboxItem(true)]
    public class TranslationCheckEdit : CheckEdit
    {
        #region Constructor

        /// <summary>
        /// Translation CheckEdit Control
        /// </summary>
        public TranslationCheckEdit()
            : base()
        {
        }

        /// <summary>
        /// Translated Text
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Translated on assignment, so reading Text returns the translated string rather
                // than the key.
                base.Text = TranslatorClass.GetLanguageString(value);
            }
        }

        /// <summary>
        /// Translated Tooltip
        /// </summary>
        public override string ToolTip
        {
            get
            {
                return base.ToolTip;
            }
            set
            {
                base.ToolTip = TranslatorClass.GetLanguageString(value);
            }
        }

        /// <summary>
        /// Translated ToolTipTitle
        /// </summary>
        public override string ToolTipTitle
        {
            get
            {
                return base.ToolTipTitle;
            }
            set
            {
                base.ToolTipTitle = TranslatorClass.GetLanguageString(value);
            }
        }
        /// <summary>
        /// Set the Text after inilitilation
        /// </summary>
        protected override void OnLoaded()
        {
            // Evaluates as not in design mode; in the designer the stored text stays as entered.
            if (!this.IsDesignMode == true)
            {
                // Writes to base.Text directly, so the value does not also pass through this
                // class's translating setter.
                base.Text = TranslatorClass.GetLanguageString(base.Text);
            }
            base.OnLoaded();
        }

        #endregion
    }
}
