/*
 * Connects a Word add-in ribbon and save hook to a local Promotional Office service reached over a
 * named pipe. A ribbon drop-down inserts DOCPROPERTY fields, creating the matching custom property
 * when it is missing. SetTemplateData fills those properties from a WordTemplateData, stores the
 * target directory and sets the exported flag. From then on, each save of a document asks the user
 * whether to send it to the service. On yes, the document is saved to a temp file and uploaded
 * with the stored target directory, Word's own save is cancelled and the temp file is deleted.
 */
using System;
using AddinExpress.MSO;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Beldelin.PromotionalOffice.Client.OfficeUtils;
using Beldelin.PromotionalOffice.Integration.Dialogs;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows.Forms;

namespace ZenteVel
{
    [ComVisible(true), ProgId("ZenteVel.WordAddinModule"), Guid("F38CF91C-AFEB-4F5D-A9CA-48A8FDF3570E")]
    public class WordAddinModule : AddinExpress.MSO.ADXAddinAdditionalModule
    {
        /// <summary>
        /// Named-pipe binding with no transport security, built once in the constructor and reused
        /// for every channel factory the save handler opens.
        /// </summary>
        private readonly NetNamedPipeBinding binding;
        /// <summary>
        /// Passed by ref for every optional SaveAs argument, so Word uses its defaults.
        /// </summary>
        private object missing = System.Type.Missing;
        /// <summary>
        /// Temp file path chosen for each Document, so the name dialog is shown only on the first
        /// successful upload of that document.
        /// </summary>
        private readonly Dictionary<Document, string> savedDocs = new Dictionary<Document, string>();
        private IContainer components;
        /// <summary>
        /// Stays false until SetTemplateData runs; while false, the save handler returns at once
        /// and Word saves as usual.
        /// </summary>
        private bool exported;
        private ADXRibbonTab adxRibbonTab1;
        private ADXRibbonGroup adxRibbonGroup1;
        private ADXRibbonDropDown adxRibbonDropDown1;
        /// <summary>
        /// Directory id set by SetTemplateData and sent with every upload.
        /// </summary>
        private Guid targetDirectory;

        #region ADX

        public WordAddinModule()
        {
            InitializeComponent();
            FillDropDown();

            // FillDropDown runs after InitializeComponent because it needs adxRibbonDropDown1 to
            // exist.
            binding = new NetNamedPipeBinding(System.ServiceModel.NetNamedPipeSecurityMode.None);
            // TimeSpan(days, hours, minutes, seconds): 99 minutes plus 99 seconds gives 1 h 40 min
            // 39 s for each timeout.
            binding.CloseTimeout = new TimeSpan(0, 0, 99, 99);
            binding.OpenTimeout = new TimeSpan(0, 0, 99, 99);
            binding.ReceiveTimeout = new TimeSpan(0, 0, 99, 99);
            binding.SendTimeout = new TimeSpan(0, 0, 99, 99);

            AddinModule.CurrentInstance.adxWordEvents.DocumentBeforeSave += adxWordEvents_DocumentBeforeSave;

        }

        /// <summary>
        /// Decides whether a save goes to the service or to Word, using e.Cancel: true means the
        /// upload replaced Word's save, and false lets Word's save go ahead.
        /// </summary>
        private void adxWordEvents_DocumentBeforeSave(object sender, ADXHostBeforeSaveEventArgs e)
        {
            // Returns without touching e.Cancel, so Word saves normally.
            if (!exported) return;
            var cf = new ChannelFactory<IFileUploadService>(binding, new EndpointAddress("net.pipe://localhost/Beldelin/PromotionalOffice/WordModuleService/"));
            IFileUploadService chan = cf.CreateChannel();

            bool canConnectToPromotionalOffice;
            // If the service cannot be reached, the factory is aborted and the save falls through
            // to Word unchanged.
            try { canConnectToPromotionalOffice = chan.Ping(); }
            catch (CommunicationException) { cf.Abort(); return; }
            catch (TimeoutException) { cf.Abort(); return; }
            // The prompt appears only when Ping returns true; a false Ping skips the question and
            // goes on to the upload attempt.
            if (canConnectToPromotionalOffice)
                if (System.Windows.Forms.MessageBox.Show(ZenteVel.Properties.Resources.SaveToPromotionalOffice, "Promotional Office", MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    e.Cancel = false;
                    return;
                }

            var document = e.HostObject as Document;
            // An empty name means the user cancelled the name dialog, which is handled just below
            // after the window is restored.
            string filename = GetFileName(document);
            _Application application = AddinModule.CurrentInstance.WordApp;
            WdWindowState currentWindowState = application.WindowState;
            // Word is minimized while the dialogs and the upload run, and the finally block
            // restores the saved state.
            application.WindowState = WdWindowState.wdWindowStateMinimize;
            if (string.IsNullOrEmpty(filename))
            {
                application.WindowState = currentWindowState;
                return;
            }
            object objFilename = filename;
            string originalName = document.FullName;
            string originalPath = document.Path;
            try
            {
                // After this SaveAs the open document points at the temp file, and that file is
                // what gets uploaded.
                document.SaveAs(ref objFilename, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                var saveArgument = new SaveDocumentArgument();
                saveArgument.TargetDirectory = targetDirectory;
                saveArgument.Filename.Add(new SaveDocumentItem(objFilename.ToString()));
                chan.SaveDocument(saveArgument);
                DevExpress.XtraEditors.XtraMessageBox.Show(
                    ZenteVel.Properties.Resources.DocumentSaved,
                    "Promotional Office Word Addin");
                // Cancelling Word's save stops it from writing the document again after the
                // upload.
                e.Cancel = true;
            }
            catch (EndpointNotFoundException)
            {
                // When SaveAs had already moved the document to the temp name, it is saved back
                // under its original full name, but only if it had a path before. A document that
                // was never saved keeps the temp name.
                if (!string.IsNullOrEmpty(originalPath) && document.FullName != originalName)
                {
                    object objOriginalName = originalName;
                    document.SaveAs(ref objOriginalName, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                }
                e.Cancel = false;
                return;
            }
            finally
            {
                application.WindowState = currentWindowState;
                // A failed Close falls back to Abort; for any other exception type the factory is
                // aborted and the exception is rethrown.
                try { cf.Close(); } catch (CommunicationException) { cf.Abort(); } catch (TimeoutException) { cf.Abort(); } catch (Exception) { cf.Abort(); throw; }
                try
                {
                    // Runs on success and after an endpoint failure alike, so the temp copy does
                    // not stay on disk; an IOException from the delete is ignored.
                    File.Delete(objFilename.ToString());
                }
                catch (IOException)
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// Index 0 is a placeholder whose Id is null; each following item's Id is a FieldTypes name
        /// and also the property name inserted later.
        /// </summary>
        private void FillDropDown()
        {
            this.adxRibbonDropDown1.Items.Add(this.CreateDropDownItem("SelectItem", null));
            foreach (string name in Enum.GetNames(typeof (FieldTypes)))
            {
                this.adxRibbonDropDown1.Items.Add(CreateDropDownItem(name, name));
            }
            this.adxRibbonDropDown1.SelectedItemIndex = 0;
        }

        /// <summary>
        /// The caption is looked up in the resources by label; tag becomes the item Id that the
        /// action handler reads.
        /// </summary>
        private ADXRibbonItem CreateDropDownItem(string label, string tag)
        {
            var item = new ADXRibbonItem();
            item.Caption = Properties.Resources.ResourceManager.GetString(label);
            item.Id = tag;
            return item;
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new Container();
            adxRibbonTab1 = new ADXRibbonTab(components);
            adxRibbonGroup1 = new ADXRibbonGroup(components);
            adxRibbonDropDown1 = new ADXRibbonDropDown(components);
            // 
            // adxRibbonTab1
            // 
            this.adxRibbonTab1.Caption = "Beldelin";
            this.adxRibbonTab1.Controls.Add(this.adxRibbonGroup1);
            this.adxRibbonTab1.Id = "adxRibbonTab_04b5e986ae0441cf8a10e5d2dd3ef765";
            this.adxRibbonTab1.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxRibbonGroup1
            // 
            this.adxRibbonGroup1.Caption = "adxRibbonGroup1";
            this.adxRibbonGroup1.Controls.Add(this.adxRibbonDropDown1);
            this.adxRibbonGroup1.Id = "adxRibbonGroup_ef724171d5e246c9ad1f6a120630db9b";
            this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxRibbonDropDown1
            // 
            this.adxRibbonDropDown1.Caption = "Fields";
            this.adxRibbonDropDown1.Id = "adxRibbonDropDown_f22c4ac73e18473c887598cfe47056e6";
            this.adxRibbonDropDown1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonDropDown1.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxRibbonDropDown1.OnAction += new AddinExpress.MSO.ADXRibbonOnActionSelected_EventHandler(this.adxRibbonDropDown1_OnAction);
            // 
            // WordAddinModule
            // 

            this.ModuleName = "WordAddinModule";
        }

        /// <summary>
        /// Creates the container lazily in case it is requested before InitializeComponent has run.
        /// </summary>
        public override IContainer GetContainer()
        {
            if (components == null)
                components = new Container();
            return components;
        }

        #endregion

        /// <summary>
        /// Builds the upload path by joining the temp folder and the name typed in the dialog, for
        /// example temp folder plus "Offer.docx".
        /// </summary>
        private string GetFileName(Document document)
        {
            string filename;
            // Reuses the stored path, so repeated saves of one document go to the same temp file.
            if (savedDocs.ContainsKey(document))
            {
                filename = savedDocs[document];
            }
            else
            {
                using (var emailNameDialog = new GetEmailNameDialog())
                {
                    if (emailNameDialog.ShowDialog() == DialogResult.OK)
                    {
                        filename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), emailNameDialog.EmailName);
                        // Only an OK result is stored; after a cancel the dialog comes back on the
                        // next save.
                        savedDocs.Add(document, filename);
                    }
                    else return string.Empty;
                }
            }
            return filename;
        }

        /// <summary>
        /// Inserts a DOCPROPERTY field for the chosen item at the current selection.
        /// </summary>
        private void adxRibbonDropDown1_OnAction(object sender, IRibbonControl control, string selectedId,
            int selectedIndex)
        {
            Document doc = AddinModule.CurrentInstance.WordApp.ActiveDocument;
            if (doc == null) return;
            Selection selection = AddinModule.CurrentInstance.WordApp.Selection;
            var item = (ADXRibbonItem)this.adxRibbonDropDown1.Items[selectedIndex];
            object fieldName = item.Id;
            // The placeholder has a null Id, so choosing it does nothing.
            if (fieldName == null) return;
            object fieldType = WdFieldType.wdFieldDocProperty;
            object preserveFormatting = true;
            // A missing property is created with its own name as value, so the new field shows
            // that name until SetTemplateData fills in real data.
            if (!DocPropertyExists(fieldName.ToString()))
                CreateDocProperty(fieldName.ToString(), fieldName.ToString());
            doc.Fields.Add(selection.Range, ref fieldType, ref fieldName, ref preserveFormatting);
            // Resets the drop-down to the placeholder, so choosing the same field again fires a
            // new action.
            this.adxRibbonDropDown1.SelectedItemIndex = 0;
        }

        private void CreateDocProperty(string name, string value)
        {
            Document doc = AddinModule.CurrentInstance.WordApp.ActiveDocument;
            if (doc != null)
            {
                DocumentProperties docProperties = (DocumentProperties)doc.CustomDocumentProperties;
                // Adds a text property that is not linked to document content.
                docProperties.Add(name, false, MsoDocProperties.msoPropertyTypeString, value, null);
            }
        }

        private bool DocPropertyExists(string property)
        {
            Document doc = AddinModule.CurrentInstance.WordApp.ActiveDocument;
            if (doc != null)
            {
                DocumentProperties docProperties = (DocumentProperties)doc.CustomDocumentProperties;
                foreach (DocumentProperty docProperty in docProperties)
                {
                    // Linear scan with a case-sensitive ordinal comparison; false is also returned
                    // when no document is active.
                    if (docProperty.Name == property)
                        return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Fills the active document's custom properties, refreshes its fields, brings Word to the
        /// front and turns on the save hook.
        /// </summary>
        public void SetTemplateData(WordTemplateData wordTemplateData)
        {
            WordTemplateData data = wordTemplateData;
            Document doc = AddinModule.CurrentInstance.WordApp.ActiveDocument;

            // Stored here for later; it is only read when the next save uploads the document.
            targetDirectory = data.TargetDirectory;

            doc.SetCustomDocumentProperty(FieldTypes.Id, data.Id);

            doc.SetCustomDocumentProperty(FieldTypes.CompanyName, data.CompanyName);
            doc.SetCustomDocumentProperty(FieldTypes.CompanyNameAffix, data.CompanyNameAffix);

            doc.SetCustomDocumentProperty(FieldTypes.ContactPerson_Salutation, data.ReportSalutation);
            doc.SetCustomDocumentProperty(FieldTypes.ContactPerson_FirstName, data.FirstName);
            doc.SetCustomDocumentProperty(FieldTypes.ContactPerson_LastName, data.LastName);

            doc.SetCustomDocumentProperty(FieldTypes.PostAddress_Street, data.PostAddressStreet);
            doc.SetCustomDocumentProperty(FieldTypes.PostAddress_Line1, data.PostAddressLine1);
            doc.SetCustomDocumentProperty(FieldTypes.PostAddress_Line2, data.PostAddressLine2);
            doc.SetCustomDocumentProperty(FieldTypes.PostAddress_Line3, data.PostAddressLine3);
            doc.SetCustomDocumentProperty(FieldTypes.PostAddress_PostCode, data.PostAddressPostCode);
            doc.SetCustomDocumentProperty(FieldTypes.PostAddress_City, data.PostAddressCity);
            doc.SetCustomDocumentProperty(FieldTypes.PostAddress_Country, data.PostAddressCountry);

            doc.SetCustomDocumentProperty(FieldTypes.DeliverAddress_Street, data.DeliverAddressStreet);
            doc.SetCustomDocumentProperty(FieldTypes.DeliverAddress_Line1, data.DeliverAddressLine1);
            doc.SetCustomDocumentProperty(FieldTypes.DeliverAddress_Line2, data.DeliverAddressLine2);
            doc.SetCustomDocumentProperty(FieldTypes.DeliverAddress_Line3, data.DeliverAddressLine3);
            doc.SetCustomDocumentProperty(FieldTypes.DeliverAddress_PostCode, data.DeliverAddressPostCode);
            doc.SetCustomDocumentProperty(FieldTypes.DeliverAddress_City, data.DeliverAddressCity);
            doc.SetCustomDocumentProperty(FieldTypes.DeliverAddress_Country, data.DeliverAddressCountry);

            doc.SetCustomDocumentProperty(FieldTypes.Address_Salutation, data.ReportAddressSalutation);

            doc.SetCustomDocumentProperty(FieldTypes.PhoneNumber, data.PhoneNumber);
            doc.SetCustomDocumentProperty(FieldTypes.FaxNumber, data.FaxNumber);
            doc.SetCustomDocumentProperty(FieldTypes.EMailAddress, data.EmailAddress);
            doc.SetCustomDocumentProperty(FieldTypes.Homepage, data.HomePage);

            Fields fields = AddinModule.CurrentInstance.WordApp.ActiveDocument.Fields;

            // Updating makes each DOCPROPERTY field show the property values just written.
            fields.Update();
            foreach (Field field in fields)
            {
                // Shows field results instead of field codes.
                field.ShowCodes = false;
            }
            doc.Application.WindowState = WdWindowState.wdWindowStateMaximize;
            doc.Application.Activate();
            // Set last, so the save handler is enabled only after every property and field has
            // been filled.
            this.exported = true;
        }
    }
}
