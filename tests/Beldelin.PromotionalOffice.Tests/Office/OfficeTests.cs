using System.IO;
using System.Text;
using Beldelin.PromotionalOffice.Client.OfficeUtils;
using ZenteVel;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace Beldelin.PromotionalOffice.Tests.Office
{
    // The Word add-in on the stand-in hosts: the ribbon's field list inserts a DOCPROPERTY field and
    // creates its property; WordHelper hands template data to the add-in, which writes the
    // properties and updates the fields; OutlookHelper hands an e-mail to the add-in, which opens
    // it as a new mail.
    public class OfficeTests
    {
        [Fact]
        public void RibbonFieldShowsTheTemplateData()
        {
            var word = new Word.Application();
            AddinModule module = OfficeHost.LoadAddin(word);
            Word.Document document = OfficeHost.NewDocument(word);

            OfficeHost.PickField(module, FieldTypes.CompanyName);
            Assert.Equal("DOCPROPERTY CompanyName \\* MERGEFORMAT", document.Fields.Item(1).Code.Text);
            Assert.Equal("CompanyName", OfficeHost.Property(document, "CompanyName"));

            // The helper's file dialog is cancelled: the open document is the one filled.
            OfficeHost.CancellingDialogs(() => new WordHelper().SetTemplateData(OfficeHost.TemplateData()));
            Assert.Equal("Example Ltd", document.Content.Text);
            Assert.Equal("10001", OfficeHost.Property(document, "Id"));
            Assert.Equal("YO1 7HH", OfficeHost.Property(document, "PostAddress_PostCode"));
        }

        [Fact]
        public void EmailReachesTheAddinAsNewMail()
        {
            var outlook = new Outlook.Application();
            OfficeHost.LoadAddin(outlook);
            using (var email = new Email("john.smith@example.com", "Your offer", null))
            {
                email.Attachments.Add(new EmailAttachment("Offer.txt", new MemoryStream(Encoding.UTF8.GetBytes("Offer 10001"))));
                new OutlookHelper().SendEmail(email);
            }

            var mail = (Outlook.MailItem)outlook.ActiveInspector().CurrentItem;
            Assert.Equal("john.smith@example.com", mail.To);
            Assert.Equal("Your offer", mail.Subject);
            Outlook.Attachment attachment = mail.Attachments[1];
            Assert.Equal("Offer.txt", attachment.DisplayName);
            string copy = Path.GetTempFileName();
            attachment.SaveAsFile(copy);
            Assert.Equal("Offer 10001", File.ReadAllText(copy));
        }
    }
}
