using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Word;
using Beldelin.PromotionalOffice.Client.OfficeUtils;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ZenteVel
{
    /// <summary>
    /// The add-in's main module, loaded by Word and by Outlook. Its COM object is what the client's
    /// WordHelper and OutlookHelper find under this ProgID and call late-bound.
    /// </summary>
    [ComVisible(true), ProgId("ZenteVel.AddinModule"), Guid("43B39084-64C9-4224-B434-9CE469141D09")]
    public class AddinModule : ADXAddinModule
    {
        private IContainer components;
        internal ADXWordAppEvents adxWordEvents;
        private readonly WordAddinModule wordAddinModule;

        public AddinModule()
        {
            InitializeComponent();
            // The Word module hooks adxWordEvents of this instance, so it is created after them.
            wordAddinModule = new WordAddinModule();
        }

        private void InitializeComponent()
        {
            components = new Container();
            adxWordEvents = new ADXWordAppEvents(components);
        }

        public override IContainer GetContainer()
        {
            if (components == null)
                components = new Container();
            return components;
        }

        public static new AddinModule CurrentInstance
        {
            get { return ADXAddinModule.CurrentInstance as AddinModule; }
        }

        public _Application WordApp
        {
            get { return HostApplication as _Application; }
        }

        public void SetTemplateData(WordTemplateData wordTemplateData)
        {
            wordAddinModule.SetTemplateData(wordTemplateData);
        }

        /// <summary>
        /// Opens a new mail to the address with the subject and the attachments for the user to
        /// finish and send.
        /// </summary>
        public void SendNewEmail(Email email)
        {
            var application = (Outlook._Application)HostApplication;
            var mail = (Outlook.MailItem)application.CreateItem(Outlook.OlItemType.olMailItem);
            mail.To = email.EmailAddress;
            mail.Subject = email.Subject;
            foreach (EmailAttachment attachment in email.Attachments)
            {
                mail.Attachments.Add(attachment.FileName, Type.Missing, Type.Missing, attachment.AttachmentName);
            }
            mail.Display(false);
        }
    }
}
