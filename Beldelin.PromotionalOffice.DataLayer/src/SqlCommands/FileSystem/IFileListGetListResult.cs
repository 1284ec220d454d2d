/*
 * Carries two separate sequences together: plain file information entries and linked file
 * information entries, kept apart.
 */
namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    using System.Collections.Generic;
    using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

    public interface IFileListGetListResult
    {
        IEnumerable<IFileInfo> FileInfos { get; }

        IEnumerable<ILinkedFileInfo> LinkedFileInfos { get; }
    }
}
