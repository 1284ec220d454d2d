// Plain stand-in for the Outlook interop written for this project: an in-memory mail client whose
// mail items carry attachments copied from files; a displayed item is the active inspector's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// An in-memory mail client: a created MailItem's Display makes it ActiveInspector's current
    /// item, and attachments copy file bytes.
    /// </summary>
    public enum OlItemType
    {
        olMailItem = 0
    }

    public abstract class _Application
    {
        private Inspector activeInspector;

        protected _Application()
        {
            COMAddIns = new COMAddIns();
            ComRuntime.RegisterActiveObject("Outlook.Application", this);
        }

        public COMAddIns COMAddIns { get; private set; }

        public object CreateItem(OlItemType ItemType)
        {
            return new MailItem(this);
        }

        /// <summary>
        /// The window of the item displayed last; null while none is.
        /// </summary>
        public Inspector ActiveInspector()
        {
            return activeInspector;
        }

        internal void Display(object item)
        {
            activeInspector = new Inspector(item);
        }

        /// <summary>
        /// Empty here; Outlook itself closes the application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Application : _Application
    {
    }

    public class Inspector
    {
        internal Inspector(object currentItem)
        {
            CurrentItem = currentItem;
        }

        public object CurrentItem { get; private set; }
    }

    public class MailItem
    {
        private readonly _Application application;

        internal MailItem(_Application application)
        {
            this.application = application;
            Attachments = new Attachments();
        }

        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public Attachments Attachments { get; private set; }

        public bool Sent { get; private set; }

        public void Display(object Modal)
        {
            application.Display(this);
        }

        /// <summary>
        /// Only sets Sent; nothing is transmitted, whereas Outlook hands the item to its mail
        /// transport.
        /// </summary>
        public void Send()
        {
            Sent = true;
        }
    }

    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> attachments = new List<Attachment>();

        public int Count
        {
            get { return attachments.Count; }
        }

        public Attachment this[object Index]
        {
            get { return attachments[Convert.ToInt32(Index) - 1]; }
        }

        /// <summary>
        /// Copies the file named by Source into the mail; DisplayName defaults to its file name.
        /// </summary>
        public Attachment Add(object Source, object Type, object Position, object DisplayName)
        {
            // Type and Position are ignored here; Outlook uses them for the attachment kind and
            // placement.
            string path = Source.ToString();
            var attachment = new Attachment(Path.GetFileName(path), DisplayName as string ?? Path.GetFileName(path), File.ReadAllBytes(path));
            attachments.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return attachments.GetEnumerator();
        }
    }

    public class Attachment
    {
        private readonly byte[] content;

        internal Attachment(string fileName, string displayName, byte[] content)
        {
            FileName = fileName;
            DisplayName = displayName;
            this.content = content;
        }

        public string FileName { get; private set; }

        public string DisplayName { get; set; }

        public int Size
        {
            get { return content.Length; }
        }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, content);
        }
    }
}
