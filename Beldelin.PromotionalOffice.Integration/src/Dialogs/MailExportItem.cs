namespace Beldelin.PromotionalOffice.Integration.Dialogs
{
    using Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// A mail chosen for export to the program, holding the Outlook mail item it stands for.
    /// </summary>
    public class MailExportItem
    {
        private readonly MailItem _item;

        public MailExportItem(MailItem item)
        {
            _item = item;
        }

        public MailItem Item
        {
            get
            {
                return _item;
            }
        }
    }
}
