/*
 * Pairs each Outlook attachment with the mail export item it came from, and adds fields that
 * callers set for saving, size and display name. The collection flattens the mail items into one
 * list with one entry per attachment, ordered by mail item and then by attachment.
 */
namespace Beldelin.PromotionalOffice.Integration.Dialogs
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Microsoft.Office.Interop.Outlook;
    using PromotionalOffice.Common;

    public class AttachmentItem
    {
        private readonly MailExportItem _mailItem;
        private readonly Attachment _attachment;

        public AttachmentItem(MailExportItem mailItem, Attachment attachment)
        {
            Guard.IsNotNull(mailItem, "mailItem");
            Guard.IsNotNull(attachment, "attachment");

            _mailItem = mailItem;
            _attachment = attachment;
            // Starts as the attachment's own display name, but stays settable, so it can later
            // differ from the attachment.
            DisplayName = Guard.IsNotNull(attachment.DisplayName);
        }

        public MailExportItem MailItem
        {
            get
            {
                return _mailItem;
            }
        }
        
        public Attachment Attachment
        {
            get
            {
                return _attachment;
            }
        }

        public bool SaveAttachement { get; set; }

        public int AttachmentSize { get; set; }

        public string DisplayName { get; set; }
    }

    public class AttachmentItemCollection : Collection<AttachmentItem>
    {
        public AttachmentItemCollection(IEnumerable<MailExportItem> mailItems)
        {
            foreach (var mailItem in mailItems)
            {
                // foreach casts each element to Attachment; a mail item without attachments adds
                // no entries.
                foreach (Attachment attachment in mailItem.Item.Attachments)
                {
                    Add(new AttachmentItem(mailItem, attachment));
                }
            }
        }
    }
}
