/*
 * Declares one method that returns a string for the given file info.
 */
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts
{
    public interface IFileCacheManager
    {
        string GetFile(IFileInfo fileInfo);
    }
}
