/*
 * Builds one PromoBaseForm holding a grid, a quantity editor, a phone editor, a memo and a button,
 * shows it, and drives each control through the dialogs it opens. Every dialog is answered by a
 * WhenShown callback registered before the call that blocks on it: export, phone wizard, text
 * prompt and message box. Click and PressUnitButton raise the editors' button events by
 * reflection, in the way a mouse would. The CSV export goes to a unique temp file, which is read
 * back after the export.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Beldelin.Library.VisualElements;
using Beldelin.Library.VisualElements.DataGrid;
using Beldelin.Library.VisualElements.DataGrid.GridUtils;
using Beldelin.Library.VisualElements.DialogControls;
using Beldelin.Library.VisualElements.Dialogs;
using Beldelin.Library.VisualElements.Editors;
using Beldelin.PromotionalOffice.Common;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Controls
{
    // The controls of VisualElements on a shown PromoBaseForm, used as a client program uses them.
    public class VisualElementsTests
    {
        /// <summary>
        /// The grid's data source type; its property names are the FieldName values of the grid
        /// columns.
        /// </summary>
        public class Row
        {
            public string Number { get; set; }

            public decimal Amount { get; set; }
        }

        [Fact]
        public void ControlsOnAPromoBaseFormFormatSwitchUnitsExportAndAsk()
        {
            // A unique temp path, so the exported file is the only one under that name.
            string file = Path.Combine(Path.GetTempPath(), "po-grid-" + Guid.NewGuid().ToString("N") + ".csv");
            // The dial handler fills this, and the test checks it after the dial button is
            // clicked.
            string dialed = null;
            WinFormsThread.Run(() =>
            {
                using (var form = new PromoBaseForm())
                {
                    var grid = new PromoGridControl { Dock = DockStyle.Top };
                    var amount = new PromoGridColumn { FieldName = "Amount", Caption = "Amount" };
                    ((PromoGridView)grid.MainView).Columns.AddRange(new GridColumn[] { new PromoGridColumn { FieldName = "Number", Caption = "Number" }, amount });
                    // Attaches the quantity format provider to the Amount column, so its cells
                    // show "12.5" and "3.46".
                    QuantityAmountFormatProvider.HandleColumn(amount);
                    grid.DataSource = new BindingList<Row> { new Row { Number = "A", Amount = 12.500m }, new Row { Number = "B", Amount = 3.456m } };
                    var weight = new QuantityEdit { Top = 160, Width = 200 };
                    var phone = new PhoneTextEdit { Top = 190, Width = 200, Text = "+49-30-1234567" };
                    phone.DialClicked += (sender, e) => dialed = e.PhoneNumber;
                    var memo = new TextBlockMemoEdit { Top = 220, Text = "Dear customer" };
                    var button = new PromoSimpleButton("EnterText") { Top = 300 };
                    // Asks for a text, inserts it into the memo only on OK, and then shows the
                    // message box in either case.
                    button.Click += (sender, e) =>
                    {
                        using (var dialog = new GetStringDialog())
                        {
                            if (dialog.ShowDialog() == DialogResult.OK)
                                memo.SetTextBlock(dialog.EnteredString);
                        }
                        POXtraMessageBox.Show("TextInserted", "Information");
                    };
                    form.Controls.AddRange(new Control[] { grid, weight, phone, memo, button });
                    form.Show();
                    // Pumps pending messages so the shown form and its controls are set up before
                    // they are read.
                    Application.DoEvents();

                    // The grid shows the text of the column's format provider.
                    Assert.IsType<PromoGridView>(grid.MainView);
                    // Cell 1 is Amount; its formatted values come from the column's format
                    // provider, not from decimal.ToString.
                    Assert.Equal(new object[] { "12.5", "3.46" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].FormattedValue));

                    // The unit button offers the units of the quantity's kind and converts into the one chosen.
                    weight.EditValue = new Quantity(1.5m, "kg");
                    // Buttons[1] is the unit button, and its caption follows the unit of the
                    // value.
                    EditorButton unitButton = weight.Properties.Buttons[1];
                    Assert.Equal("kg", unitButton.Caption);
                    // kg shows 6 decimals, in line with the unit decimal rules.
                    Assert.Equal("1.500000", weight.Text);
                    ToolStripDropDown menu = PressUnitButton(weight, unitButton);
                    // The menu lists the weight units only, because the value is a weight.
                    Assert.Equal(new[] { "mg", "g", "kg", "t" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
                    menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "g").PerformClick();
                    // Choosing g converts 1.5 kg to 1500 g, and the caption and the 3-decimal text
                    // follow.
                    Assert.Equal(new Quantity(1500m, "g"), weight.EditValue);
                    Assert.Equal("g", unitButton.Caption);
                    Assert.Equal("1500.000", weight.Text);

                    // ExportToAnything writes the rows as CSV under the name chosen in its save dialog.
                    WinFormsThread.WhenShown(f => f.Text == "ExportGrid", dialog =>
                    {
                        // Matching the exact type leaves out any control derived from ComboBox.
                        var boxes = WinFormsThread.AllControls(dialog).Where(c => c.GetType() == typeof(ComboBox)).Cast<ComboBox>().ToList();
                        // Index 1 of the drop-down list is the format whose output is the
                        // semicolon lines checked below.
                        boxes.Single(b => b.DropDownStyle == ComboBoxStyle.DropDownList).SelectedIndex = 1;
                        // The editable box takes the target file name.
                        boxes.Single(b => b.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                        WinFormsThread.AllControls(dialog).OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                    });
                    // The caption passed here is the text the WhenShown match above looks for.
                    grid.ExportToAnything("ExportGrid");
                    // A header line comes first, then one line per row, with amounts written as
                    // the format provider shows them.
                    Assert.Equal(new[] { "Number;Amount", "A;12.5", "B;3.46" }, File.ReadAllLines(file));

                    // The phone editor's wizard puts the number together; its dial button hands it on.
                    WinFormsThread.WhenShown(f => f is CheckPhoneNumber, dialog =>
                    {
                        // The second text editor of the wizard holds the area part: replacing 30
                        // with 40 gives +49-40-1234567.
                        WinFormsThread.AllControls(dialog).OfType<TextEdit>().ElementAt(1).Text = "40";
                        ((CheckPhoneNumber)dialog).AcceptButton.PerformClick();
                    });
                    // Ellipsis opens the wizard, and Right is the dial button whose event hands
                    // the number on.
                    Click(phone, ButtonPredefines.Ellipsis);
                    Click(phone, ButtonPredefines.Right);
                    Assert.Equal("+49-40-1234567", phone.Text);
                    Assert.Equal("+49-40-1234567", dialed);

                    // The button asks for a text, the memo takes it at the caret, a message box confirms.
                    memo.SelectionStart = memo.TextLength;
                    // Answers the prompt that the button's click handler opens.
                    WinFormsThread.WhenShown(f => f is GetStringDialog, dialog =>
                    {
                        WinFormsThread.AllControls(dialog).OfType<MemoEdit>().Single().Text = "thank you";
                        ((GetStringDialog)dialog).AcceptButton.PerformClick();
                    });
                    // The message box is matched by its caption; closing it lets Show return, so
                    // the click handler finishes.
                    string boxCaption = null;
                    WinFormsThread.WhenShown(f => f.Text == "Information", box =>
                    {
                        boxCaption = box.Text;
                        box.Close();
                    });
                    button.PerformClick();
                    Assert.Equal("Information", boxCaption);
                    // The caret sits at the end, so the block is appended with one space: "Dear
                    // customer thank you".
                    Assert.Equal("Dear customer thank you", memo.Text);
                    // With no Tag set, the button's text stays its name.
                    Assert.Equal("EnterText", button.Text);
                }
            });
        }

        // The editor's buttons take no focus, so PerformClick passes them by: the click is raised
        // as the mouse raises it.
        private static void Click(ButtonEdit edit, ButtonPredefines kind)
        {
            // The editor's inner buttons carry their EditorButton in Tag, which is how the button
            // of the given kind is found.
            Button button = edit.Controls.OfType<Button>().Single(b => ((EditorButton)b.Tag).Kind == kind);
            WinFormsThread.Raise(button, "OnClick", EventArgs.Empty);
        }

        // Presses the unit button with the mouse; gives the unit menu it opens.
        private static ToolStripDropDown PressUnitButton(QuantityEdit edit, EditorButton unitButton)
        {
            // Finds the inner button whose Tag is this unit button and raises a mouse-down on it.
            Button button = edit.Controls.OfType<Button>().Single(b => b.Tag == unitButton);
            WinFormsThread.Raise(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
            // The unit menu is reached only through the private field _popupMenu1, so a rename of
            // that field breaks this helper.
            var menu = (ToolStripDropDown)typeof(RepositoryItemQuantityEdit)
                .GetField("_popupMenu1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(edit.Properties);
            Assert.True(menu.Visible);
            return menu;
        }
    }
}
