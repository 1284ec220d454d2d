/*
 * Drives two Integration mail dialogs and one attachment collection as a user would. The dialog
 * test runs on the STA thread of WinFormsThread.Run. A WhenShown callback, registered before
 * ShowDialog blocks, reads or fills the dialog's controls from the dialog's own message loop and
 * presses its accept button. Values seen inside the thread go into captured locals, which are
 * checked after Run returns. The attachment test builds Outlook mail items through COM interop and
 * checks the order in which attachments are flattened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Beldelin.Library.VisualElements.DataGrid;
using Beldelin.PromotionalOffice.Integration.Dialogs;
using DevExpress.XtraEditors;
using Xunit;
using ZenteVel;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Beldelin.PromotionalOffice.Tests.Controls
{
    // The mail dialogs of Integration shown and answered as a user does, and the attachments of the
    // mails chosen for export.
    public class IntegrationDialogsTests
    {
        [Fact]
        public void MailDialogsReturnTheTickedMailsAndTheTypedName()
        {
            // Row 0 shows the first mail and row 1 the second; the test ticks only the second, so
            // the expected Selected values are false, true.
            var mails = new List<_Email> { new _Email { FileName = "Offer.msg" }, new _Email { FileName = "Order.msg" } };
            string[] shownNames = null;
            string caption = null;
            WinFormsThread.Run(() =>
            {
                using (var dialog = new EditEmailForSaveDialog(mails))
                {
                    // ShowDialog does not return until the form closes, so the callback has to be
                    // queued first; its timer fires from the dialog's modal loop.
                    WinFormsThread.WhenShown(f => f == dialog, f =>
                    {
                        var grid = WinFormsThread.AllControls(f).OfType<PromoGridControl>().Single();
                        shownNames = grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].FormattedValue).ToArray();
                        // Cell 1 of row 1 is the tick box; the value written here reaches
                        // mails[1].Selected, which the check of Selected below depends on.
                        grid.Rows[1].Cells[1].Value = true;
                        f.AcceptButton.PerformClick();
                    });
                    Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                    // The caption is read while the dialog is still undisposed.
                    caption = dialog.Text;
                }
                using (var dialog = new GetEmailNameDialog())
                {
                    WinFormsThread.WhenShown(f => f == dialog, f =>
                    {
                        WinFormsThread.AllControls(f).OfType<TextEdit>().Single().Text = "Offer 4711";
                        f.AcceptButton.PerformClick();
                    });
                    Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                    Assert.Equal("Offer 4711", dialog.EmailName);
                    Assert.Equal("Dateiname", dialog.Text);
                }
            });
            Assert.Equal(new[] { "Offer.msg", "Order.msg" }, shownNames);
            Assert.Equal(new[] { false, true }, mails.Select(m => m.Selected));
            Assert.Equal("E-Mails speichern", caption);
        }

        [Fact]
        public void AttachmentItemsListEveryAttachmentOfTheMailsInOrder()
        {
            // A unique temp file; the same file is attached several times under different display
            // names.
            string file = Path.Combine(Path.GetTempPath(), "po-attachment-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "text");
            var outlook = new Outlook.Application();
            var first = (Outlook.MailItem)outlook.CreateItem(Outlook.OlItemType.olMailItem);
            first.Attachments.Add(file, null, null, "Offer.pdf");
            first.Attachments.Add(file, null, null, "Logo.png");
            // A mail with no attachments adds no items, so the items run Offer.pdf, Logo.png,
            // Order.pdf with no gap.
            var empty = (Outlook.MailItem)outlook.CreateItem(Outlook.OlItemType.olMailItem);
            var last = (Outlook.MailItem)outlook.CreateItem(Outlook.OlItemType.olMailItem);
            last.Attachments.Add(file, null, null, "Order.pdf");
            var mails = new[] { new MailExportItem(first), new MailExportItem(empty), new MailExportItem(last) };

            var items = new AttachmentItemCollection(mails);

            Assert.Equal(new[] { "Offer.pdf", "Logo.png", "Order.pdf" }, items.Select(i => i.DisplayName));
            // Each item points back to the export item of its mail, so the first mail appears
            // twice and the empty one never.
            Assert.Equal(new[] { mails[0], mails[0], mails[2] }, items.Select(i => i.MailItem));
            // Outlook collections are 1-based, so index 1 is the only attachment of the last mail.
            Assert.Same(last.Attachments[1], items[2].Attachment);
            // New items start with SaveAttachement false.
            Assert.False(items[0].SaveAttachement);
        }
    }
}
