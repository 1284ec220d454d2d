/*
 * A child tree node for a stored file, giving its type, size, extension and location in the data
 * store.
 */
namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    public interface IFile : IChildTreeNode
    {
        FileType FileType { get; }
        long FileSize { get; }
        string DatastoreFileLocation { get; }
        string FileExtension { get; }
    }
}
