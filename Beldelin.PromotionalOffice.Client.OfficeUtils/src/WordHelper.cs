/*
 * Pushes a set of company and address fields into Word through a COM add-in. WordHelper builds a
 * WordImpl for one call. Its constructor attaches to or starts Word, lets the user pick a file to
 * open, makes Word visible and resolves the add-in's automation object. SetTemplateData then
 * passes a serializable WordTemplateData to that object by late binding. Unlike the Outlook path,
 * Word is never quit on dispose, and the plain-text exceptions are not caught here, so they reach
 * the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Office.Interop.Word;

namespace Beldelin.PromotionalOffice.Client.OfficeUtils
{
    public class WordHelper
    {
        /// <summary>
        /// Each call opens a fresh WordImpl and releases its COM references afterwards, which
        /// leaves Word and the opened document running.
        /// </summary>
        public void SetTemplateData(WordTemplateData templateData)
        {
            using (WordImpl impl = new WordImpl())
            {
                impl.SetTemplateData(templateData);
            }
        }
    }

    internal class WordImpl : IDisposable
    {
        private const string WordProgId = "Word.Application";
        private const string WordModuleName = "ZenteVel.AddinModule";

        private readonly _Application app;
        private readonly Microsoft.Office.Core.COMAddIn addin;
        private readonly object module;
        private readonly Microsoft.Office.Core.COMAddIns addins;
        private readonly Type wordType;
        /// <summary>
        /// Passed by reference for every optional parameter that the interop signatures require.
        /// </summary>
        readonly object missing = Type.Missing;

        public WordImpl()
        {
            wordType = Microsoft.Office.Core.ComRuntime.GetTypeFromProgID(WordProgId);
            // When the Word ProgID is not registered, the constructor returns with every field but
            // missing left null and shows nothing.
            if (wordType != null)
            {
                try
                {
                    app = Microsoft.Office.Core.ComRuntime.GetActiveObject(WordProgId) as _Application;
                }
                catch
                {
                }

                try
                {
                    if (app == null)
                        app = Activator.CreateInstance(wordType) as _Application;
                }
                catch
                {
                }

                if (app == null)
                {
                    throw new InvalidOperationException("Cannot start Word");
                }

                // The dialog runs before the add-in lookup, so the user picks a file before any
                // add-in error can surface. FilterIndex 1 selects the first filter, Word
                // Documents.
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.Filter = "Word Documents|*.doc;*.docx;*.docm|Word Templates|*.dot;*.dotx;*.dotm|All|*.*";
                    dlg.FilterIndex = 1;
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        object newTemplate = dlg.FileName;
                        // The chosen file is opened with all fifteen remaining optional arguments
                        // left missing.
                        app.Documents.Open(ref newTemplate, ref missing, ref missing, ref missing, ref missing, ref missing,
                                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                    }
                    else if (app.Documents.Count == 0)
                    {
                        // Cancelling with no document open adds a blank document, so there is
                        // always a document to work with. If documents are already open, nothing
                        // new is opened.
                        app.Documents.Add(ref missing, ref missing, ref missing, ref missing);
                    }
                }

                // Word started through automation is hidden by default, so it is shown before the
                // add-in is used.
                app.Visible = true;

                addins = app.COMAddIns;
                if (addins != null)
                {
                    object item = WordModuleName;
                    try
                    {
                        addin = addins.Item(ref item);
                    }
                    catch
                    {
                        throw new InvalidOperationException("Com Addin is not registered.");
                    }
                    if (addin != null)
                    {
                        if (!addin.Connect)
                        {
                            throw new InvalidOperationException("Com Addin is not enabled.");
                        }
                        // Waits a fixed 500 ms and then reads the add-in object once. With no
                        // retry, an add-in that is slower than this leads to the Module is null
                        // exception.
                        Thread.Sleep(500);
                        module = addin.Object;
                        if (module == null)
                        {
                            throw new InvalidOperationException("Module is null");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only releases COM references and never calls Quit, so Word and its documents stay open.
        /// </summary>
        public void Dispose()
        {
            if (addin != null)
                Microsoft.Office.Core.ComRuntime.ReleaseComObject(addin);
            if (addins != null)
                Microsoft.Office.Core.ComRuntime.ReleaseComObject(addins);
            if (app != null)
                Microsoft.Office.Core.ComRuntime.ReleaseComObject(app);
        }

        /// <summary>
        /// Expects module to be non-null, which holds only when the constructor found, connected
        /// and read the add-in. The add-in's SetTemplateData method is bound by name at run time.
        /// </summary>
        public void SetTemplateData(WordTemplateData wordTemplateData)
        {
            module.GetType().InvokeMember("SetTemplateData", System.Reflection.BindingFlags.InvokeMethod, null, module, new object[] { wordTemplateData });
        }
    }

    /// <summary>
    /// Serializable carrier handed to the add-in as a single argument.
    /// </summary>
    [Serializable]
    public class WordTemplateData
    {
        public WordTemplateData()
        {
        }

        /// <summary>
        /// Takes 25 strings and one Guid by position. targetDirectory sits between homePage and the
        /// six address-line parameters, an order that differs from the property order, so callers
        /// must match this parameter list exactly.
        /// </summary>
        public WordTemplateData(string companyName, string companyNameAffix, string reportAddressSalutation, string reportSalutation, string deliverAddress_City,
            string deliverAddress_Country, string deliverAddress_PostCode, string deliverAddress_Street, string firstName, string id, string lastName, string postAddress_City, string postAddress_Country,
            string postAddress_PostCode, string postAddress_Street, string phoneNumber, string faxNumber, string emailAddress, string homePage, Guid targetDirectory, string deliverAddressLine1, string deliverAddressLine2, string deliverAddressLine3, string postAddressLine1, string postAddressLine2, string postAddressLine3)
        {
            CompanyName = companyName;
            CompanyNameAffix = companyNameAffix;
            ReportAddressSalutation = reportAddressSalutation;
            ReportSalutation = reportSalutation;
            DeliverAddressCity = deliverAddress_City;
            DeliverAddressCountry = deliverAddress_Country;
            DeliverAddressPostCode = deliverAddress_PostCode;
            DeliverAddressStreet = deliverAddress_Street;
            FirstName = firstName;
            Id = id;
            LastName = lastName;
            PostAddressCity = postAddress_City;
            PostAddressCountry = postAddress_Country;
            PostAddressPostCode = postAddress_PostCode;
            PostAddressStreet = postAddress_Street;
            PhoneNumber = phoneNumber;
            FaxNumber = faxNumber;
            EmailAddress = emailAddress;
            HomePage = homePage;
            TargetDirectory = targetDirectory;
            DeliverAddressLine1 = deliverAddressLine1;
            DeliverAddressLine2 = deliverAddressLine2;
            DeliverAddressLine3 = deliverAddressLine3;
            PostAddressLine1 = postAddressLine1;
            PostAddressLine2 = postAddressLine2;
            PostAddressLine3 = postAddressLine3;
        }

        /// <summary>
        /// CompanyName, Id and TargetDirectory have public setters. Every other property can be set
        /// only through the constructor.
        /// </summary>
        public string CompanyName { get; set; }

        public string CompanyNameAffix { get; private set; }

        public string ReportAddressSalutation { get; private set; }

        public string ReportSalutation { get; private set; }

        public string DeliverAddressCity { get; private set; }

        public string DeliverAddressCountry { get; private set; }

        public string DeliverAddressPostCode { get; private set; }

        public string DeliverAddressStreet { get; private set; }

        public string DeliverAddressLine1 { get; private set; }

        public string DeliverAddressLine2 { get; private set; }

        public string DeliverAddressLine3 { get; private set; }

        public string FirstName { get; private set; }

        public string Id { get; set; }

        public string LastName { get; private set; }

        public string PostAddressCity { get; private set; }

        public string PostAddressCountry { get; private set; }

        public string PostAddressPostCode { get; private set; }

        public string PostAddressStreet { get; private set; }

        public string PostAddressLine1 { get; private set; }

        public string PostAddressLine2 { get; private set; }

        public string PostAddressLine3 { get; private set; }

        public string PhoneNumber { get; private set; }

        public string FaxNumber { get; private set; }

        public string EmailAddress { get; private set; }

        public string HomePage { get; private set; }

        public Guid TargetDirectory { get; set; }
    }
}
