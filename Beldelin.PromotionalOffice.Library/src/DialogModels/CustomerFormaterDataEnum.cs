namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    /// <summary>
    /// Customer fields available to a formatter.
    /// </summary>
    public enum CustomerFormaterDataEnum
    {
        /// <summary>
        /// CustomerName
        /// </summary>
        CustomerName,
        /// <summary>
        /// CustomerNameAffex
        /// </summary>
        CustomerNameAffex,
        /// <summary>
        /// DebitorNumber
        /// </summary>       
        CustomerDebitorNumber
    }
}
