/*
 * Read-only file description with type, extension and size that can create a link node to itself
 * inside a directory.
 */
namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    public interface IFileInfo : IChildTreeNodeInfo
    {
        FileType FileType { get; }
        string Extension { get; }
        long FileSize { get; }
        ILinkNode CreateLink(IDirectoryInfo directoryInfo);
    }
}
