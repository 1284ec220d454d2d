namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    /// <summary>
    /// Fixed ids the code writes to the database.
    /// </summary>
    public static class Defines
    {
        /// <summary>
        /// TenderGeneralStatus ids besides 1 (open) and 2 (printed or sent).
        /// </summary>
        public enum DataSeparator
        {
            /// <summary>
            /// A tender closed because it was taken over into an indent.
            /// </summary>
            Ausschreibungen = 3
        }
    }
}
