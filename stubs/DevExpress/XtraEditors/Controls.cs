// Replacement for DevExpress written for this project: XtraForm, XtraMessageBox and the simple
// controls (SimpleButton, LabelControl, GroupControl, CheckEdit, CheckedListBoxControl,
// ComboBoxEdit), each on the matching System.Windows.Forms control.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum ImageLocation { Default, MiddleCenter, MiddleLeft, MiddleRight }

    public enum NavigatorButtonsTextLocation { None, Center, Begin, End }

    /// <summary>
    /// A plain Form with no skin or look-and-feel support in this stub, unlike DevExpress XtraForm,
    /// which paints its frame and client area with the active skin.
    /// </summary>
    public class XtraForm : Form
    {
    }

    /// <summary>
    /// Every overload passes straight to the standard Windows MessageBox in this stub, unlike
    /// DevExpress, whose XtraMessageBox shows its own skinned dialog.
    /// </summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
    }

    public class SimpleButton : Button
    {
        [Browsable(false)]
        public bool IsDesignMode
        {
            get { return DesignMode; }
        }

        /// <summary>The control whose look the button takes; kept as given, WinForms draws the button.</summary>
        public object StyleController { get; set; }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }

    public class GroupControl : GroupBox
    {
    }

    public class CheckEdit : CheckBox
    {
        private System.Windows.Forms.ToolTip toolTip;
        private string toolTipText = "";
        private string toolTipTitle = "";
        private bool loaded;

        [Browsable(false)]
        public bool IsDesignMode
        {
            get { return DesignMode; }
        }

        public virtual string ToolTip
        {
            get { return toolTipText; }
            set
            {
                toolTipText = value ?? "";
                UpdateToolTip();
            }
        }

        public virtual string ToolTipTitle
        {
            get { return toolTipTitle; }
            set
            {
                toolTipTitle = value ?? "";
                UpdateToolTip();
            }
        }

        private void UpdateToolTip()
        {
            if (toolTip == null)
                toolTip = new System.Windows.Forms.ToolTip();
            toolTip.ToolTipTitle = toolTipTitle;
            toolTip.SetToolTip(this, toolTipText);
        }

        /// <summary>Called once, when the control is first created on its form.</summary>
        protected virtual void OnLoaded()
        {
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (!loaded)
            {
                loaded = true;
                OnLoaded();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                toolTip?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Checked list. CheckedListBox allows one selected item only, so SelectionMode is kept as
    /// given; SortOrder sorts ascending for any order but None.
    /// </summary>
    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        private SortOrder sortOrder;

        public bool HotTrackItems { get; set; }

        public new SelectionMode SelectionMode { get; set; } = SelectionMode.One;

        public SortOrder SortOrder
        {
            get { return sortOrder; }
            set
            {
                sortOrder = value;
                Sorted = value != SortOrder.None;
            }
        }

        /// <summary>Raised as an item's check changes, with the state it gets.</summary>
        public new event DevExpress.XtraEditors.Controls.ItemCheckEventHandler ItemCheck;

        /// <summary>
        /// Raised from the WinForms ItemCheck notification, which comes before the item's state
        /// changes, so GetItemChecked still returns the old state inside a handler. DevExpress
        /// raises ItemCheck after the change and has a separate ItemChecking event for before it.
        /// </summary>
        protected override void OnItemCheck(System.Windows.Forms.ItemCheckEventArgs ice)
        {
            base.OnItemCheck(ice);
            ItemCheck?.Invoke(this, new DevExpress.XtraEditors.Controls.ItemCheckEventArgs(ice.Index, ice.NewValue));
        }

        void ISupportInitialize.BeginInit()
        {
            BeginUpdate();
        }

        void ISupportInitialize.EndInit()
        {
            EndUpdate();
        }
    }

    /// <summary>
    /// Combo box whose EditValue is the chosen item, or the typed text when it matches none.
    /// Properties.Items are the list items.
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        private readonly RepositoryItemComboBox properties = new RepositoryItemComboBox();
        private object editValue;
        private bool showingValue;

        public ComboBoxEdit()
        {
            properties.Items.Changed += (sender, e) => ShowItems();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RepositoryItemComboBox Properties
        {
            get { return properties; }
        }

        [Bindable(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object EditValue
        {
            get { return editValue; }
            set
            {
                editValue = value;
                ShowEditValue();
            }
        }

        private void ShowItems()
        {
            showingValue = true;
            try
            {
                Items.Clear();
                foreach (object item in properties.Items)
                    Items.Add(item);
            }
            finally
            {
                showingValue = false;
            }
            ShowEditValue();
        }

        private void ShowEditValue()
        {
            showingValue = true;
            try
            {
                int index = editValue == null ? -1 : Items.IndexOf(editValue);
                SelectedIndex = index;
                if (index < 0)
                    Text = editValue == null ? "" : editValue.ToString();
            }
            finally
            {
                showingValue = false;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (!showingValue && SelectedIndex >= 0)
                editValue = SelectedItem;
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!showingValue && SelectedIndex < 0)
                editValue = Text;
            base.OnTextChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                properties.Dispose();
            base.Dispose(disposing);
        }
    }
}
