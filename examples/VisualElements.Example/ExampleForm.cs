/*
 * Builds a demo window entirely in code, with fixed pixel positions. The constructor defines the
 * grid columns, binds three preset article rows, gives the editors starting values and places them
 * as labelled rows below the grid. It then adds three buttons in a row. The click handlers for
 * text entry and mails write their result into the memo editor or the status label. The rows and
 * mails live in readonly fields for the form's lifetime.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Beldelin.Library.VisualElements;
using Beldelin.Library.VisualElements.DataGrid;
using Beldelin.Library.VisualElements.DataGrid.GridUtils;
using Beldelin.Library.VisualElements.DialogControls;
using Beldelin.Library.VisualElements.Dialogs;
using Beldelin.Library.VisualElements.Editors;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Integration.Dialogs;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ZenteVel;

namespace VisualElements.Example
{
    // One row of the example grid.
    public class ArticleRow
    {
        public string Number { get; set; }

        public string Description { get; set; }

        public decimal Amount { get; set; }

        public Quantity Weight { get; set; }
    }

    // A window of the controls: a grid bound to a list (amounts through QuantityAmountFormatProvider,
    // descriptions through TranslateTextFormatProvider), the editors, and buttons that open
    // GetStringDialog, POXtraMessageBox, the grid export and the mail dialogs.
    public class ExampleForm : PromoBaseForm
    {
        private readonly PromoGridControl grid = new PromoGridControl();
        private readonly PromoLookUpEdit countryEdit = new PromoLookUpEdit();
        private readonly QuantityEdit weightEdit = new QuantityEdit();
        private readonly PhoneTextEdit phoneEdit = new PhoneTextEdit();
        private readonly TextBlockMemoEdit memoEdit = new TextBlockMemoEdit();
        private readonly LabelControl statusLabel = new LabelControl();

        /// <summary>
        /// BindingList raises ListChanged when items are added or removed, so rows changed in code
        /// show up in the bound grid. The amounts carry three decimals, such as 3.456.
        /// </summary>
        private readonly BindingList<ArticleRow> rows = new BindingList<ArticleRow>
        {
            new ArticleRow { Number = "10-100", Description = "Ballpoint pen", Amount = 250.000m, Weight = new Quantity(1.25m, "kg") },
            new ArticleRow { Number = "10-200", Description = "Coffee mug", Amount = 12.500m, Weight = new Quantity(350m, "g") },
            new ArticleRow { Number = "10-300", Description = "Umbrella", Amount = 3.456m, Weight = new Quantity(0.5m, "kg") }
        };

        /// <summary>
        /// SaveMails hands this same list to its dialog and then reads each Selected flag from it.
        /// Only the first mail starts out selected.
        /// </summary>
        private readonly List<_Email> mails = new List<_Email>
        {
            new _Email { FileName = "Offer 4711.msg", Selected = true },
            new _Email { FileName = "Order confirmation.msg" },
            new _Email { FileName = "Delivery note.msg" }
        };

        public ExampleForm()
        {
            Text = "VisualElementsExample";
            ClientSize = new Size(760, 560);
            StartPosition = FormStartPosition.CenterScreen;

            // The cast throws InvalidCastException if the grid's main view is of another type.
            var view = (PromoGridView)grid.MainView;
            view.Columns.AddRange(new[]
            {
                Column("Number", "ArticleNumber"), Column("Description", "Description"),
                Column("Amount", "Amount"), Column("Weight", "Weight")
            });
            // Columns are taken by index, in the order added above: 1 is Description and 2 is
            // Amount. Reordering the AddRange list moves these providers to other columns.
            TranslateTextFormatProvider.HandleColumn((PromoGridColumn)view.Columns[1]);
            QuantityAmountFormatProvider.HandleColumn((PromoGridColumn)view.Columns[2]);
            // Each column's FieldName names an ArticleRow property, which is how the column finds
            // its value.
            grid.DataSource = rows;
            // 736 is the client width of 760 minus a 12-pixel margin on each side. The grid ends
            // at y 212.
            grid.SetBounds(12, 12, 736, 200);

            countryEdit.Properties.NullText = "ChooseCountry";
            // Shows the Name field of the lookup's items under the caption Country, 120 pixels
            // wide.
            countryEdit.Properties.Columns.Add(new LookUpColumnInfo("Name", "Country", 120));
            weightEdit.EditValue = new Quantity(1.5m, "kg");
            phoneEdit.Text = "+49-30-1234567";
            // Writes "Dial " followed by the event's PhoneNumber into the status label.
            phoneEdit.DialClicked += (sender, e) => statusLabel.Text = "Dial " + e.PhoneNumber;
            memoEdit.Text = "Dear customer, thank you for your order.";

            // Rows are 30 pixels apart, starting at 224, just below the grid that ends at 212.
            AddRow("Country", countryEdit, 224);
            AddRow("Weight", weightEdit, 254);
            AddRow("Phone", phoneEdit, 284);
            AddRow("Text", memoEdit, 314);
            // Set after AddRow, because AddRow gives every editor a height of 22. The memo then
            // reaches 314 + 90 = 404, above the buttons at 420.
            memoEdit.Height = 90;

            var textButton = new PromoSimpleButton("EnterText");
            textButton.Click += (sender, e) => EnterText();
            var exportButton = new PromoSimpleButton("ExportGrid");
            exportButton.Click += (sender, e) => grid.ExportToAnything("ExportGrid");
            var mailButton = new PromoSimpleButton("SaveMails");
            mailButton.Click += (sender, e) => SaveMails();
            // Buttons are 140 wide and start every 150 pixels, at x 120, 270 and 420, which leaves
            // 10-pixel gaps.
            int x = 120;
            foreach (var button in new[] { textButton, exportButton, mailButton })
            {
                button.SetBounds(x, 420, 140, 28);
                Controls.Add(button);
                x += 150;
            }

            // Placed below the buttons, which end at 420 + 28 = 448.
            statusLabel.Location = new Point(120, 464);
            Controls.Add(statusLabel);
            Controls.Add(grid);
        }

        /// <summary>
        /// The control name is "col" plus the field name, for example colAmount.
        /// </summary>
        private static PromoGridColumn Column(string fieldName, string caption)
        {
            return new PromoGridColumn { FieldName = fieldName, Caption = caption, Name = "col" + fieldName };
        }

        /// <summary>
        /// Puts the label at x 12, 3 pixels lower than its editor, and the editor at x 120 with a
        /// size of 300 by 22, then adds both to the form.
        /// </summary>
        private void AddRow(string caption, Control editor, int top)
        {
            Controls.Add(new LabelControl { Text = caption, Location = new Point(12, top + 3) });
            editor.SetBounds(120, top, 300, 22);
            Controls.Add(editor);
        }

        // Asks for a text, inserts it into the memo at the caret and confirms with a message box.
        private void EnterText()
        {
            using (var dialog = new GetStringDialog())
            {
                // Cancelling leaves the memo unchanged and shows no message.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                // Read inside the using block, before the dialog is disposed.
                memoEdit.SetTextBlock(dialog.EnteredString);
            }
            POXtraMessageBox.Show("TextInserted", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // Lets the user tick the mails to save, then asks for a file name for each ticked mail.
        private void SaveMails()
        {
            using (var dialog = new EditEmailForSaveDialog(mails))
            {
                // If the dialog is not confirmed, no names are asked for and the label stays as it
                // was.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
            }
            var names = new List<string>();
            // Goes over the Selected flags as they stand after the dialog. With none selected, the
            // label shows "Saved: " and nothing after it.
            foreach (_Email mail in mails.Where(m => m.Selected))
            {
                // The name dialog starts with the mail's file name, such as "Offer 4711.msg".
                // Cancelling it adds nothing, and the loop goes on to the next mail.
                using (var nameDialog = new GetEmailNameDialog { EmailName = mail.FileName })
                {
                    if (nameDialog.ShowDialog() == DialogResult.OK)
                        names.Add(nameDialog.EmailName);
                }
            }
            // Only the label shows the names; each mail's FileName stays as it was.
            statusLabel.Text = "Saved: " + string.Join(", ", names);
        }
    }
}
