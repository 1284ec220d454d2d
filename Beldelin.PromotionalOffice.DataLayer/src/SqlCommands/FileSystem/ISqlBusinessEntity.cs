namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

    /// <summary>
    /// Represents the content of a directory node
    /// Can be either IFileListing or IPromotionListing to use it as business entity within files or promotion listing
    /// </summary>
    public interface ISqlBusinessEntity : IDirectoryInfo
    {
        /// <summary>
        /// Holt die Business Entity This must be a card.
        /// </summary>
        PrimaryReferenceType BusinessEntityType { get; }

        /// <summary>
        /// Holt die BusinessEntity (card) id .
        /// </summary>
        long BusinessEntityId { get; }
        
    }
}
