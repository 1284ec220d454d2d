/*
 * Exposes the directory info that serves as an owner's file system.
 */
namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    public interface ITreeNodeOwner
    {
        IDirectoryInfo FileSystem { get; }
    }
}
