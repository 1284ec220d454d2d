/*
 * Drives an Office host from test code the way a user would. It connects an add-in module to a
 * host application object, creates or opens Word documents through the interop calls, fires the
 * ribbon drop-down's action for one field, reads custom document properties, and closes modal
 * dialogs while an action runs. The methods share no state. Tests call LoadAddin before PickField
 * so that the module's ribbon components exist. They wrap helper calls in CancellingDialogs so
 * that a modal dialog cannot block the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using Beldelin.PromotionalOffice.Client.OfficeUtils;
using Microsoft.Office.Core;
using ZenteVel;
using Word = Microsoft.Office.Interop.Word;

namespace Beldelin.PromotionalOffice.Tests.Office
{
    // Word's and the user's part on the stand-in host: loading the add-in, opening a document,
    // picking a ribbon field, answering dialogs.
    internal static class OfficeHost
    {
        public static AddinModule LoadAddin(object host)
        {
            var module = new AddinModule();
            module.ConnectToHost(host);
            return module;
        }

        public static Word.Document NewDocument(Word._Application word)
        {
            // The interop methods take their optional arguments by ref, and Type.Missing in each
            // slot leaves the host's default for that argument.
            object missing = Type.Missing;
            return word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
        }

        public static Word.Document Open(Word._Application word, string path)
        {
            // The path is put into an object local because the interop Open signature takes every
            // argument as a ref object.
            object fileName = path;
            object missing = Type.Missing;
            return word.Documents.Open(ref fileName, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
        }

        public static void PickField(AddinModule module, FieldTypes field)
        {
            // Single throws unless exactly one ribbon drop-down exists across all of the module's
            // containers, so a second drop-down would break every caller of PickField.
            ADXRibbonDropDown fields = module.Modules.SelectMany(m => m.GetContainer().Components.OfType<ADXRibbonDropDown>()).Single();
            // Items are matched by Id against the enum member's name, so FieldTypes.CompanyName
            // picks the item whose Id is "CompanyName". DoAction receives that item's index in the
            // list, not the item itself.
            fields.DoAction(fields.Items.IndexOf(fields.Items.Single(i => i.Id == field.ToString())));
        }

        public static object Property(Word.Document document, string name)
        {
            // The late-bound property collection is cast to the Office core DocumentProperties
            // type so that it can be indexed by name and the stored value read.
            return ((DocumentProperties)document.CustomDocumentProperties)[name].Value;
        }

        // Runs the action while the user cancels every dialog it shows; gives the dialogs' titles.
        public static List<string> CancellingDialogs(Action action)
        {
            var titles = new List<string>();
            // A Windows Forms timer raises Tick only while the thread's message loop runs, so
            // ticks arrive while the action pumps messages, as a modal dialog's own loop does. The
            // using block disposes the timer once the action returns or throws.
            using (var timer = new Timer { Interval = 100 })
            {
                // Every 100 ms the title of each open modal form is recorded and the form is
                // closed. ToList copies the forms first because closing one changes OpenForms
                // while it is being read.
                timer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f =>
                {
                    titles.Add(f.Text);
                    f.Close();
                });
                timer.Start();
                action();
            }
            // The list is empty when the action showed no modal dialog.
            return titles;
        }

        public static WordTemplateData TemplateData()
        {
            return new WordTemplateData("Example Ltd", "Promotions", "Dear Sir or Madam", "Dear Mr Smith", "Leeds", "United Kingdom",
                "LS1 1AA", "1 Dock Street", "John", "10001", "Smith", "York", "United Kingdom", "YO1 7HH", "2 High Street",
                "+44 113 000000", "+44 113 000001", "john.smith@example.com", "www.example.com", Guid.NewGuid(), null, null, null, null, null, null);
        }
    }
}
