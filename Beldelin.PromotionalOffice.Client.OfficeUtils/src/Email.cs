/*
 * Describes an outgoing email as a serializable object: an address, a subject, a sender account
 * and a list of attachments. Each attachment copies its content into a file under the system temp
 * folder, so that a file path can be handed on. Disposing an Email disposes every attachment, and
 * an attachment deletes its file on dispose only when it was built from a stream. Build the
 * attachments, add them to Attachments, hand the Email on, then dispose it.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Extensions;

namespace Beldelin.PromotionalOffice.Client.OfficeUtils
{
    [Serializable]
    public class Email : IDisposable
    {
        private readonly string emailAddress;

        /// <summary>
        /// Address and subject must not be null, but senderAccount is stored unchecked. Chaining to
        /// the private constructor creates the empty attachment list first.
        /// </summary>
        public Email(string emailAddress, string subject, string senderAccount) : this()
        {
            Guard.IsNotNull(emailAddress, "emailAddress");
            Guard.IsNotNull(subject, "subject");

            Subject = subject;
            this.emailAddress = emailAddress;
            SenderAccount = senderAccount;
        }

        private Email()
        {
            attachments = new List<EmailAttachment>();
        }

        public string EmailAddress
        {
            get { return emailAddress; }
        }
        
        private List<EmailAttachment> attachments;
        public List<EmailAttachment> Attachments
        {
            // Recreates the list whenever the field is null, so callers always get a list they can
            // add to.
            get { return attachments ?? (attachments = new List<EmailAttachment>()); }
        }

        public string Subject { get; set; }

        public string SenderAccount { get; set; }

        public void Dispose()
        {
            if (attachments != null && attachments.Count > 0)
            {
                foreach (EmailAttachment attachment in attachments)
                {
                    attachment.Dispose();
                }
                // Clearing after disposal means a second Dispose call finds an empty list and does
                // nothing more.
                attachments.Clear();
            }
        }
    }

    [Serializable]
    public class EmailAttachment : IDisposable
    {
        private readonly string attachmentName;
        private readonly string fileName;
        /// <summary>
        /// Set only by SaveStreamToFile, and Dispose deletes fileName only when this is true.
        /// </summary>
        private bool tempFile;

        public EmailAttachment(string attachmentName, Stream stream)
        {
            Guard.IsNotNull(attachmentName, "attachmentName");
            Guard.IsNotNull(stream, "stream");

            // The name must carry an extension, so report.pdf is accepted but a bare report throws
            // before any file is written.
            if (!Path.HasExtension(attachmentName))
            {
                throw new InvalidOperationException("File needs an extension.");
            }

            this.attachmentName = attachmentName;
            fileName = SaveStreamToFile(stream);
        }

        public EmailAttachment(string name, byte[] pictureContent)
        {
            Guard.IsNotNull(name, "name");
            Guard.IsNotNull(pictureContent, "pictureContent");

            attachmentName = name;
            string tempPath = Path.Combine(Path.GetTempPath(), name);
            fileName = tempPath;

            using (FileStream outputFile = File.Create(tempPath))
            {
                outputFile.Write(pictureContent, 0, pictureContent.Length);
                outputFile.Close();
            }
        }

        private string SaveStreamToFile(Stream inputStream)
        {

            // Rewinds first so the whole content is copied even if the stream was already read or
            // written, which needs a seekable stream.
            inputStream.Position = 0;
            // The temp file takes the attachment name, so two attachments with the same name write
            // to one path and File.Create overwrites the earlier file.
            string tempPath = Path.Combine(Path.GetTempPath(), attachmentName);

            using (FileStream outputFile = File.Create(tempPath))
            {
                inputStream.Copy(outputFile);
                outputFile.Close();
            }
            tempFile = true;
            return tempPath;
        }

        private EmailAttachment()
        {
        }

        public string AttachmentName
        {
            get { return attachmentName; }
        }

        public string FileName
        {
            get { return fileName; }
        }

        public void Dispose()
        {
            if (tempFile)
            {
                File.Delete(fileName);
            }
        }
    }
}
