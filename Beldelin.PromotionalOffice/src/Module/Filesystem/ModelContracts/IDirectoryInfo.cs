/*
 * Child node info for a directory, stating whether files may be uploaded into it.
 */
namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    public interface IDirectoryInfo:IChildTreeNodeInfo
    {
        bool CanUploadFiles { get; }
    }
}
