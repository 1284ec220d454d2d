namespace Beldelin.PromotionalOffice.Integration.Dialogs
{
    /// <summary>
    /// One row of EditEmailForSaveDialog: the file name a mail is saved under and whether it is
    /// saved.
    /// </summary>
    public class _Email
    {
        public string FileName { get; set; }

        public bool Selected { get; set; }
    }
}
