// Replacement for DevExpress written for this project: the editor popups on
// System.Windows.Forms.ToolStripDropDown (the memo popup of MemoExEdit, the calculator of CalcEdit).
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Popup
{
    /// <summary>Drop-down of a popup editor; AcceptValue hands its result to the editor on close.</summary>
    public class PopupBaseForm : ToolStripDropDown
    {
        public PopupBaseForm(PopupBaseEdit ownerEdit)
        {
            OwnerEdit = ownerEdit;
            Padding = Padding.Empty;
        }

        public PopupBaseEdit OwnerEdit { get; }

        public Control EmbeddedControl { get; private set; }

        protected void Embed(Control control, Size size)
        {
            EmbeddedControl = control;
            control.Size = size;
            Items.Add(new ToolStripControlHost(control) { AutoSize = false, Size = size, Margin = Padding.Empty });
        }

        protected internal virtual void AcceptValue()
        {
        }
    }

    /// <summary>Memo under a MemoExEdit; its text becomes the editor's text when the popup closes.</summary>
    public class MemoExPopupForm : PopupBaseForm
    {
        public MemoExPopupForm(MemoExEdit ownerEdit) : base(ownerEdit)
        {
            Memo = new MemoEdit { Text = ownerEdit.Text };
            Embed(Memo, new Size(System.Math.Max(ownerEdit.Width, 200), 120));
        }

        public MemoEdit Memo { get; }

        protected override void OnOpened(System.EventArgs e)
        {
            base.OnOpened(e);
            Memo.Focus();
        }

        protected internal override void AcceptValue()
        {
            OwnerEdit.Text = Memo.Text;
            OwnerEdit.ParseText(true);
        }
    }

    /// <summary>
    /// Calculator keys under a CalcEdit. The keys take no focus; they write into the editor's
    /// text, and "=" works the text out.
    /// </summary>
    internal class CalcPopupForm : PopupBaseForm
    {
        private string lastKey;

        public CalcPopupForm(CalcEdit ownerEdit) : base(ownerEdit)
        {
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            LayoutStyle = ToolStripLayoutStyle.Flow;
            ((FlowLayoutSettings)LayoutSettings).FlowDirection = FlowDirection.LeftToRight;
            AutoSize = false;
            Size = new Size(4 * 32 + 6, 4 * 26 + 6);
            foreach (string key in new[] { "7", "8", "9", "/", "4", "5", "6", "*", "1", "2", "3", "-", "0", separator, "=", "+" })
            {
                var button = new ToolStripButton(key) { AutoSize = false, Size = new Size(30, 24), Margin = new Padding(1) };
                button.Click += (sender, e) => Press(key);
                Items.Add(button);
            }
        }

        private void Press(string key)
        {
            lastKey = key;
            if (key == "=")
            {
                OwnerEdit.ParseText(true);
                OwnerEdit.SelectionStart = OwnerEdit.TextLength;
            }
            else
            {
                OwnerEdit.SelectedText = key;
            }
        }

        protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
        {
            // A key click closes the drop-down only for "=".
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && lastKey != "=")
                e.Cancel = true;
            base.OnClosing(e);
        }

        protected internal override void AcceptValue()
        {
            OwnerEdit.ParseText(true);
        }
    }
}
