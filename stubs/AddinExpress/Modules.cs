// Plain stand-in for AddinExpress.MSO written for this project: the add-in module bases and the
// Word application events. A stand-in host loads a module with ConnectToHost and finds the ribbon
// controls of its additional modules in Modules.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public class ADXAddinModule : Component
    {
        public ADXAddinModule()
        {
            CurrentInstance = this;
            Modules = new Collection<ADXAddinAdditionalModule>();
        }

        /// <summary>
        /// The module created last.
        /// </summary>
        public static ADXAddinModule CurrentInstance { get; private set; }

        /// <summary>
        /// The Word or Outlook application the module is loaded into.
        /// </summary>
        public object HostApplication { get; private set; }

        /// <summary>
        /// The additional modules created while this module was the current one.
        /// </summary>
        public Collection<ADXAddinAdditionalModule> Modules { get; private set; }

        public virtual IContainer GetContainer()
        {
            return null;
        }

        /// <summary>
        /// Stand-in host side: the host loads the module. The module is registered as the host's
        /// COM add-in under its ProgID (its class registered as installed), its object being the
        /// module, and its Word event components start to receive the host's events.
        /// </summary>
        public void ConnectToHost(object hostApplication)
        {
            HostApplication = hostApplication;
            var word = hostApplication as Word._Application;
            COMAddIns addIns = word != null ? word.COMAddIns : ((Outlook._Application)hostApplication).COMAddIns;
            string progId = Marshal.GenerateProgIdForType(GetType());
            ComRuntime.RegisterClass(progId, GetType());
            addIns.Add(progId, this);
            if (word != null && GetContainer() != null)
            {
                foreach (ADXWordAppEvents events in GetContainer().Components.OfType<ADXWordAppEvents>())
                {
                    events.Connect(word);
                }
            }
        }
    }

    public class ADXAddinAdditionalModule : Component
    {
        public ADXAddinAdditionalModule()
        {
            ADXAddinModule.CurrentInstance.Modules.Add(this);
        }

        public string ModuleName { get; set; }

        public virtual IContainer GetContainer()
        {
            return null;
        }
    }

    public class ADXHostBeforeSaveEventArgs : EventArgs
    {
        public ADXHostBeforeSaveEventArgs(object hostObject, bool saveAsUI, bool cancel)
        {
            HostObject = hostObject;
            SaveAsUI = saveAsUI;
            Cancel = cancel;
        }

        /// <summary>
        /// The document being saved.
        /// </summary>
        public object HostObject { get; private set; }

        public bool SaveAsUI { get; set; }

        public bool Cancel { get; set; }
    }

    public delegate void ADXHostBeforeSave_EventHandler(object sender, ADXHostBeforeSaveEventArgs e);

    public class ADXWordAppEvents : Component
    {
        public ADXWordAppEvents(IContainer container)
        {
            container.Add(this);
        }

        public event ADXHostBeforeSave_EventHandler DocumentBeforeSave;

        internal void Connect(Word._Application application)
        {
            application.DocumentBeforeSave += OnDocumentBeforeSave;
        }

        private void OnDocumentBeforeSave(Word.Document document, ref bool saveAsUI, ref bool cancel)
        {
            var e = new ADXHostBeforeSaveEventArgs(document, saveAsUI, cancel);
            DocumentBeforeSave?.Invoke(this, e);
            saveAsUI = e.SaveAsUI;
            cancel = e.Cancel;
        }
    }
}
