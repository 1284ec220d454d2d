/*
 * Drives the add-in through Word in one process. It connects a new AddinModule to a Word
 * application and opens a temporary text file. It puts the caret after "To: " and picks
 * CompanyName in the module's only ribbon drop-down. It then sets template data through WordHelper
 * and saves. After each step, Print writes the document text and its custom properties, so the
 * console shows what each step changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using Beldelin.PromotionalOffice.Client.OfficeUtils;
using Microsoft.Office.Core;
using ZenteVel;
using Word = Microsoft.Office.Interop.Word;

namespace WordAddin.Example
{
    /// <summary>
    /// Does Word's part on the stand-in host: loads the add-in, opens a document, picks a field in
    /// the ribbon, has the client's helper fill the template and saves. The helper's file dialog
    /// needs a display (xvfb-run) and is cancelled, so the open document is the one filled.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var word = new Word.Application();
            var module = new AddinModule();
            module.ConnectToHost(word);

            string path = Path.Combine(Path.GetTempPath(), "WordAddin.Example.txt");
            // The text starts with "To: " so the caret can be placed right after it below.
            File.WriteAllText(path, "To: \nThank you for your order.");
            object fileName = path;
            object missing = Type.Missing;
            // Open takes sixteen ref arguments; every one but the file name is Type.Missing, so
            // Word uses its defaults.
            Word.Document document = word.Documents.Open(ref fileName, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
            Print("Opened " + path, document);

            // Both ends are set to 4, the length of "To: ", which collapses the selection to a
            // caret after that text.
            word.Selection.Start = word.Selection.End = "To: ".Length;
            // Searches the components of every module's container. Single throws unless exactly
            // one ADXRibbonDropDown is found among them.
            ADXRibbonDropDown fields = module.Modules.SelectMany(m => m.GetContainer().Components.OfType<ADXRibbonDropDown>()).Single();
            // DoAction gets the index of the item whose Id is CompanyName. Single throws if no
            // item, or more than one, has that Id.
            fields.DoAction(fields.Items.IndexOf(fields.Items.Single(i => i.Id == "CompanyName")));
            Print("Picked CompanyName in the ribbon", document);

            using (var timer = new Timer { Interval = 100 })
            {
                // A modal dialog runs its own message loop, and this timer still ticks inside it.
                // Every 100 ms it closes each open modal form, so the helper's file dialog is
                // cancelled while SetTemplateData waits on it.
                timer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
                timer.Start();
                new WordHelper().SetTemplateData(new WordTemplateData("Example Ltd", "Promotions", "Dear Sir or Madam", "Dear Mr Smith",
                    "Leeds", "United Kingdom", "LS1 1AA", "1 Dock Street", "John", "10001", "Smith", "York", "United Kingdom", "YO1 7HH",
                    "2 High Street", "+44 113 000000", "+44 113 000001", "john.smith@example.com", "www.example.com", Guid.NewGuid(),
                    null, null, null, null, null, null));
            }
            Print("Template data set through WordHelper", document);

            try
            {
                // Any exception from Save is printed instead of ending the program, so the file is
                // still read back below.
                document.Save();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Save stopped: " + ex.GetType().FullName + ": " + ex.Message);
            }
            // Reads the file on disk, showing what the save wrote, or the starting text if the
            // save did not get that far.
            Console.WriteLine("File after the save: " + File.ReadAllText(path));
        }

        private static void Print(string step, Word.Document document)
        {
            Console.WriteLine("== " + step);
            Console.WriteLine(document.Content.Text);
            // The custom properties are cast to the Office DocumentProperties collection to
            // enumerate them. Each is printed as name = value, indented.
            foreach (DocumentProperty property in (DocumentProperties)document.CustomDocumentProperties)
            {
                Console.WriteLine("  " + property.Name + " = " + property.Value);
            }
        }
    }
}
