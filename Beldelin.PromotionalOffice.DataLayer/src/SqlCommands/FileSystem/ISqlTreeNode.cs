namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    using Csla;
    using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

    /// <summary>
    /// A tree node row as read from the database, with its dates as SmartDate.
    /// </summary>
    public interface ISqlTreeNode : IChildTreeNode
    {
        new SmartDate CreatedAt { get; }

        new SmartDate LastChangedAt { get; }

        bool PartialUpload { get; }
    }
}
