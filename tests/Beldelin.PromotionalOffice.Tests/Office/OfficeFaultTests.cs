using System;
using System.Collections.Generic;
using System.IO;
using Beldelin.PromotionalOffice.Client.OfficeUtils;
using Beldelin.PromotionalOffice.Tests.Start;
using ZenteVel;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace Beldelin.PromotionalOffice.Tests.Office
{
    // The branches the Office helpers and the Word add-in rest on: Word or Outlook without the add-in (Outlook's failure is shown
    // to the user); a save before and after template data (only a filled document goes to the file
    // store's service, which does not run here).
    public class OfficeFaultTests
    {
        [Fact]
        public void WordHelperWithoutTheAddinFails()
        {
            var word = new Word.Application();

            var ex = Assert.Throws<InvalidOperationException>(() =>
                OfficeHost.CancellingDialogs(() => new WordHelper().SetTemplateData(OfficeHost.TemplateData())));
            Assert.Equal("Com Addin is not registered.", ex.Message);
            Assert.Equal(1, word.Documents.Count);
        }

        [Fact]
        public void OutlookWithoutTheAddinIsReportedToTheUser()
        {
            _ = ClientStart.Context;
            var outlook = new Outlook.Application();

            List<string> dialogs = OfficeHost.CancellingDialogs(() => new OutlookHelper().SendEmail(new Email("john.smith@example.com", "Your offer", null)));
            Assert.Equal(new[] { "Error" }, dialogs);
            Assert.Null(outlook.ActiveInspector());
        }

        [Fact]
        public void SaveBeforeTemplateDataIsWordsOwn()
        {
            var word = new Word.Application();
            AddinModule module = OfficeHost.LoadAddin(word);
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "To: ");
            Word.Document document = OfficeHost.Open(word, path);
            word.Selection.Start = word.Selection.End = 4;
            OfficeHost.PickField(module, FieldTypes.CompanyName);

            document.Save();
            Assert.Equal("To: CompanyName", File.ReadAllText(path));
        }

        [Fact]
        public void SaveAfterTemplateDataGoesToTheFileStoreService()
        {
            var word = new Word.Application();
            OfficeHost.LoadAddin(word);
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "To: ");
            Word.Document document = OfficeHost.Open(word, path);
            OfficeHost.CancellingDialogs(() => new WordHelper().SetTemplateData(OfficeHost.TemplateData()));

            // No service listens at the add-in's pipe; Mono's WCF has no client for its duplex
            // session channel and says so before the ping.
            var ex = Assert.Throws<InvalidOperationException>(() => document.Save());
            Assert.Contains("IDuplexSessionChannel", ex.Message);
            Assert.Equal("To: ", File.ReadAllText(path));
        }
    }
}
