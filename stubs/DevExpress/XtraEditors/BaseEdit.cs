// Replacement for DevExpress written for this project: the text-based editors (TextEdit, MemoEdit,
// ButtonEdit, CalcEdit, LookUpEdit, MemoExEdit) on System.Windows.Forms.TextBox, with the editor
// buttons as Buttons inside the text box and the popups as drop-downs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    public enum PopupCloseMode { Normal, Cancel, Immediate }

    /// <summary>
    /// Editor holding an EditValue. The text shows the value (through the item's FormatEditValue);
    /// typed text becomes the value again through ParseEditValue.
    /// </summary>
    public abstract class BaseEdit : TextBox
    {
        private RepositoryItem properties;
        private BaseEditViewInfo viewInfo;
        private object editValue;
        private bool showingValue;

        /// <summary>
        /// Unlike DevExpress, whose BaseEdit is a BaseControl that draws its own content, every
        /// editor here is a TextBox, so it carries TextBox members such as Multiline and ScrollBars
        /// and keeps its text in the native text box.
        /// </summary>
        protected BaseEdit()
        {
            // The item is made with the editor, so its buttons are there from the start.
            _ = Properties;
            InitializeDefaultProperties();
        }

        public abstract string EditorTypeName { get; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RepositoryItem Properties
        {
            get
            {
                if (properties == null)
                {
                    // The item type comes from the registration under EditorTypeName, so editors
                    // registered by callers get their own repository item.
                    properties = EditorRegistrationInfo.Default.Editors[EditorTypeName].CreateRepositoryItem();
                    properties.Attach(this);
                }
                return properties;
            }
        }

        [Bindable(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object EditValue
        {
            get { return editValue; }
            set { SetEditValue(value, true); }
        }

        public event ChangingEventHandler EditValueChanging;

        /// <summary>Text while typing becomes the value at once; otherwise when the editor is left.</summary>
        protected virtual bool ParsesWhileTyping
        {
            get { return true; }
        }

        public BaseEditViewInfo GetViewInfo()
        {
            return viewInfo ?? (viewInfo = Properties.CreateViewInfo());
        }

        protected virtual void InitializeDefaultProperties()
        {
        }

        /// <summary>Turns the typed text into a value; false when the text gives none.</summary>
        protected virtual bool TryConvertText(string text, out object value)
        {
            value = text;
            var textProperties = Properties as RepositoryItemTextEdit;
            return textProperties == null || textProperties.Mask.IsValid(text);
        }

        private void SetEditValue(object value, bool showText)
        {
            if (!Equals(editValue, value))
            {
                var args = new ChangingEventArgs(editValue, value);
                EditValueChanging?.Invoke(this, args);
                Properties.RaiseEditValueChanging(this, args);
                if (args.Cancel)
                {
                    if (showText)
                        ShowEditValue();
                    return;
                }
                editValue = value;
                if (showText)
                    ShowEditValue();
                Properties.RaiseEditValueChanged(this);
            }
            else if (showText)
            {
                ShowEditValue();
            }
        }

        private void ShowEditValue()
        {
            var args = new ConvertEditValueEventArgs(editValue);
            Properties.RaiseFormatEditValue(this, args);
            string text = Properties.GetDisplayText(args.Value);
            if (Text != text)
            {
                showingValue = true;
                try
                {
                    Text = text;
                }
                finally
                {
                    showingValue = false;
                }
            }
        }

        internal void ParseText(bool showText)
        {
            object value;
            if (TryConvertText(Text, out value))
            {
                var args = new ConvertEditValueEventArgs(value);
                Properties.RaiseParseEditValue(this, args);
                SetEditValue(args.Value, showText);
            }
            else if (showText)
            {
                // Text that gives no value is refused: the editor shows its value again.
                var textProperties = Properties as RepositoryItemTextEdit;
                if (textProperties != null && textProperties.Mask.BeepOnError)
                    SystemSounds.Beep.Play();
                ShowEditValue();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // An empty editor shows the NullText set since it was made.
            if (editValue == null && Text.Length == 0)
                ShowEditValue();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!showingValue && ParsesWhileTyping)
                ParseText(false);
            base.OnTextChanged(e);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            ParseText(true);
            base.OnValidating(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                properties.Dispose();
            base.Dispose(disposing);
        }
    }

    public class TextEdit : BaseEdit
    {
        private readonly DXPopupMenu menu = new DXPopupMenu();

        /// <summary>
        /// The menu holds only these four items with fixed English captions, while the DevExpress
        /// text editor menu also offers Undo and Delete and takes its captions from its localizer.
        /// </summary>
        public TextEdit()
        {
            AddMenuItem("Cut", Cut);
            AddMenuItem("Copy", Copy);
            AddMenuItem("Paste", Paste);
            AddMenuItem("Select All", SelectAll);
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Opening += OnMenuOpening;
        }

        public override string EditorTypeName
        {
            get { return "TextEdit"; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemTextEdit Properties
        {
            get { return (RepositoryItemTextEdit)base.Properties; }
        }

        /// <summary>The items of the context menu; BeforeShowMenu may add more before it opens.</summary>
        protected DXPopupMenu Menu
        {
            get { return menu; }
        }

        private void AddMenuItem(string caption, Action action)
        {
            var item = new DXMenuItem(caption);
            item.Click += (sender, e) => action();
            menu.Items.Add(item);
        }

        private void OnMenuOpening(object sender, CancelEventArgs e)
        {
            Properties.RaiseBeforeShowMenu(this, new BeforeShowMenuEventArgs(menu));
            ContextMenuStrip.Items.Clear();
            foreach (DXMenuItem item in menu.Items)
            {
                DXMenuItem menuItem = item;
                ContextMenuStrip.Items.Add(menuItem.Caption, null, (s, a) => menuItem.PerformClick());
            }
            e.Cancel = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ContextMenuStrip.Dispose();
            base.Dispose(disposing);
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Multiline = true;
            AcceptsReturn = true;
            ScrollBars = ScrollBars.Vertical;
        }

        public override string EditorTypeName
        {
            get { return "MemoEdit"; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemMemoEdit Properties
        {
            get { return (RepositoryItemMemoEdit)base.Properties; }
        }
    }

    public class ButtonEdit : TextEdit
    {
        private readonly List<Button> buttons = new List<Button>();

        public override string EditorTypeName
        {
            get { return "ButtonEdit"; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemButtonEdit Properties
        {
            get { return (RepositoryItemButtonEdit)base.Properties; }
        }

        /// <summary>
        /// Shows the visible editor buttons, in their order, docked at the right of the text box (at
        /// the left for left buttons).
        /// </summary>
        internal void RefreshButtons()
        {
            foreach (Button old in buttons)
            {
                Controls.Remove(old);
                old.Dispose();
            }
            buttons.Clear();
            foreach (EditorButton editorButton in Properties.Buttons.Where(b => b.Visible))
            {
                EditorButton pressed = editorButton;
                var button = new EditorButtonControl
                {
                    Caption = GetButtonText(editorButton),
                    Image = editorButton.Image,
                    Enabled = editorButton.Enabled,
                    Dock = editorButton.IsLeft ? DockStyle.Left : DockStyle.Right,
                    AccessibleName = editorButton.Caption,
                    Tag = editorButton
                };
                button.Width = editorButton.Width > 0 ? editorButton.Width
                    : Math.Max(18, TextRenderer.MeasureText(button.Caption, Font).Width + 8);
                button.MouseDown += (sender, e) => Properties.RaiseButtonPressed(this, new ButtonPressedEventArgs(pressed));
                button.Click += (sender, e) => OnEditorButtonClick(pressed);
                buttons.Add(button);
                Controls.Add(button);
            }
        }

        /// <summary>
        /// Predefined kinds show as plain text characters here, and any kind not listed, Ellipsis
        /// among them, shows as three dots, while DevExpress draws a glyph for each predefined
        /// kind.
        /// </summary>
        private static string GetButtonText(EditorButton button)
        {
            switch (button.Kind)
            {
                case ButtonPredefines.Glyph: return button.Caption;
                case ButtonPredefines.Combo: return "v";
                case ButtonPredefines.Plus: return "+";
                case ButtonPredefines.Close: return "x";
                case ButtonPredefines.Left: return "<";
                case ButtonPredefines.Right: return ">";
                default: return "...";
            }
        }

        internal Rectangle GetButtonBounds(EditorButton editorButton)
        {
            Button button = buttons.FirstOrDefault(b => b.Tag == editorButton);
            return button == null ? Rectangle.Empty : button.Bounds;
        }

        internal virtual void OnEditorButtonClick(EditorButton button)
        {
            Properties.RaiseButtonClick(this, new ButtonPressedEventArgs(button));
        }

        /// <summary>
        /// A button that takes no focus, so typing goes on in the text box. It draws its caption
        /// itself: a Button as low as a text box shows no text of its own under Mono.
        /// </summary>
        private class EditorButtonControl : Button
        {
            public EditorButtonControl()
            {
                SetStyle(ControlStyles.Selectable, false);
                Cursor = Cursors.Default;
                FlatStyle = FlatStyle.Flat;
            }

            public string Caption { get; set; }

            protected override void OnPaint(PaintEventArgs pevent)
            {
                base.OnPaint(pevent);
                TextRenderer.DrawText(pevent.Graphics, Caption, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
        }
    }

    /// <summary>Button editor whose drop-down button opens the popup made by CreatePopupForm.</summary>
    public abstract class PopupBaseEdit : ButtonEdit
    {
        private PopupBaseForm popupForm;
        private bool cancelPopup;

        public void ShowPopup()
        {
            if (popupForm != null && popupForm.Visible)
                return;
            popupForm?.Dispose();
            popupForm = CreatePopupForm();
            if (popupForm == null)
                return;
            PopupBaseForm shown = popupForm;
            shown.Closed += (sender, e) =>
            {
                // Escape or PopupCloseMode.Cancel leave the editor as it was.
                if (!cancelPopup && e.CloseReason != ToolStripDropDownCloseReason.Keyboard)
                    shown.AcceptValue();
                cancelPopup = false;
            };
            shown.Show(this, new Point(0, Height));
        }

        public void DoClosePopup(PopupCloseMode closeMode)
        {
            if (popupForm != null && popupForm.Visible)
            {
                cancelPopup = closeMode == PopupCloseMode.Cancel;
                popupForm.Close();
            }
        }

        protected virtual PopupBaseForm CreatePopupForm()
        {
            return null;
        }

        internal override void OnEditorButtonClick(EditorButton button)
        {
            base.OnEditorButtonClick(button);
            if (button.Kind == ButtonPredefines.Combo)
                ShowPopup();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                popupForm?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Number editor. Its popup writes digits and operators into the text; the text is worked out
    /// as a sum ("12*3+4") when the editor is left, on Enter or on the popup's "=".
    /// </summary>
    public class CalcEdit : PopupBaseEdit
    {
        public override string EditorTypeName
        {
            get { return "CalcEdit"; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemCalcEdit Properties
        {
            get { return (RepositoryItemCalcEdit)base.Properties; }
        }

        protected override bool ParsesWhileTyping
        {
            get { return false; }
        }

        protected override bool TryConvertText(string text, out object value)
        {
            decimal number;
            value = null;
            if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
            {
                value = number;
                return true;
            }
            if (text.Trim().Length == 0)
                return false;
            try
            {
                string expression = text.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
                value = Convert.ToDecimal(new DataTable().Compute(expression, null), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is DataException || e is ArithmeticException || e is InvalidCastException || e is FormatException)
            {
                return false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                ParseText(true);
            base.OnKeyDown(e);
        }

        protected override PopupBaseForm CreatePopupForm()
        {
            return new CalcPopupForm(this);
        }
    }

    /// <summary>
    /// Lookup editor. No caller hands it a list to choose from, so its drop-down button opens no
    /// list; the value is set from code and shown as text (NullText while it is null).
    /// </summary>
    public class LookUpEdit : PopupBaseEdit
    {
        public override string EditorTypeName
        {
            get { return "LookUpEdit"; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemLookUpEdit Properties
        {
            get { return (RepositoryItemLookUpEdit)base.Properties; }
        }

        protected override bool ParsesWhileTyping
        {
            get { return false; }
        }

        protected override bool TryConvertText(string text, out object value)
        {
            value = null;
            return false;
        }
    }

    /// <summary>Text editor whose drop-down opens a memo for longer text.</summary>
    public class MemoExEdit : PopupBaseEdit
    {
        public override string EditorTypeName
        {
            get { return "MemoExEdit"; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemMemoExEdit Properties
        {
            get { return (RepositoryItemMemoExEdit)base.Properties; }
        }

        protected override PopupBaseForm CreatePopupForm()
        {
            return new MemoExPopupForm(this);
        }
    }
}
