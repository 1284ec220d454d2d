/*
 * A lookup editor whose buttons depend on SelectionStyle. A drop-down button comes first and a
 * create button last. Between them sits an assign button in multi-selection mode or a delete
 * button in single-selection mode. The buttons are created once, and BuildLookupEdit rebuilds the
 * list whenever the style changes. In multi-selection mode, changes to the value through the
 * editor are cancelled. Assign and create clicks go out through the ButtonClick event with an
 * EditingMode, while delete clears EditValue.
 */
using System;
using System.ComponentModel;
using Beldelin.PromotionalOffice.Library.Translation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.Library.VisualElements.Editors
{
    [ToolboxItem(true)]
    public class MultiPromoLookUpEdit : LookUpEdit
    {
        #region Constructor & Fields

        private SelectionStyle selectionStyle;
        private EditorButton buttonDropDown;
        private EditorButton buttonCreateLink;
        private EditorButton buttonCreateNew;
        private EditorButton buttonDeleteValue;

        public MultiPromoLookUpEdit()
        {
            InitializeComponent();
            selectionStyle = SelectionStyle.SingleSelection;
            BuildLookupEdit();
            this.EditValueChanging += PromoLookUpEdit_EditValueChanging;
        }

        /// <summary>
        /// Marked obsolete as an error, so any call to it fails to compile.
        /// </summary>
        [Obsolete("Don't use this Konstruktor anymore. Use Standard Konstruktor and then set the Property SelectionStyle afterwards",true)]
        public MultiPromoLookUpEdit(SelectionStyle style)
        {
            InitializeComponent();
            selectionStyle = style;
            BuildLookupEdit();
            this.EditValueChanging += PromoLookUpEdit_EditValueChanging;
        }

        public SelectionStyle SelectionStyle
        {
            get
            {
                return selectionStyle;
            }
            set
            {
                // Setting the same style again skips the rebuild and repaint.
                if (value == selectionStyle)
                {
                    return;
                }
                selectionStyle = value;
                BuildLookupEdit();
                Invalidate();
            }
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Must run before BuildLookupEdit, which adds these button instances; their captions are
        /// translated once here.
        /// </summary>
        private void InitializeComponent()
        {
            // Build the Button
            buttonDropDown = new EditorButton(ButtonPredefines.Combo);
            buttonCreateLink = new EditorButton(ButtonPredefines.Ellipsis, TranslatorClass.GetLanguageString("Assign"));
            buttonCreateNew = new EditorButton(ButtonPredefines.Left, TranslatorClass.GetLanguageString("Create"));
            buttonDeleteValue = new EditorButton(ButtonPredefines.Close, TranslatorClass.GetLanguageString("Delete"));
            // Register Clickhandler
            Properties.ButtonClick += Properties_ButtonClick;
        }

        private void PromoLookUpEdit_EditValueChanging(object sender, ChangingEventArgs e)
        {
            if (selectionStyle == SelectionStyle.MultiSelection)
            {
                // Cancelling stops the editor from changing the value in this mode, so only other
                // code sets it.
                e.Cancel = true;
            }
        }

        private void BuildLookupEdit()
        {
            // Clear Button and add DropDown and CreateNew
            Properties.Buttons.Clear();
            Properties.Buttons.Add(buttonDropDown);
            if (selectionStyle == SelectionStyle.MultiSelection)
            {
                Properties.Buttons.Add(buttonCreateLink);
            }
            else
            {
                // NullText is set only on the single-selection path; a later switch to
                // multi-selection keeps the text set here.
                Properties.NullText = TranslatorClass.GetLanguageString("PleaseSelect");
                Properties.Buttons.Add(buttonDeleteValue);
            }
            Properties.Buttons.Add(buttonCreateNew);
        }

        #endregion

        #region ButtonEvents

        /// <summary>
        /// Toggles the assign button, which is only in the button list in multi-selection mode.
        /// </summary>
        public bool CreateLinkButtonVisible
        {
            get
            {
                return buttonCreateLink.Visible;
            }
            set
            {
                buttonCreateLink.Visible = value;
            }
        }

        /// <summary>
        /// Buttons are matched by reference against the instances created in InitializeComponent.
        /// </summary>
        private void Properties_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (e.Button == buttonCreateLink)
            {
                OnButtonClick(EditingMode.EditLinks);
                return;
            }
            if (e.Button == buttonCreateNew)
            {
                OnButtonClick(EditingMode.CreateNew);
                return;
            }
            if (e.Button == buttonDeleteValue)
            {
                this.EditValue = null;
            }
        }

        public event EventHandler<PromoLookupButtonClickEventArgs> ButtonClick;

        /// <summary>
        /// Copying to a local keeps the handler from being detached between the null check and the
        /// call.
        /// </summary>
        private void OnButtonClick(EditingMode mode)
        {
            EventHandler<PromoLookupButtonClickEventArgs> handler = ButtonClick;
            if (handler != null)
            {
                handler(this, new PromoLookupButtonClickEventArgs(mode));
            }
        }

        #endregion
    }
}
