/*
 * A directory info that also states which kind of business entity it belongs to.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    public interface IBusinessEntityFolderInfo : IDirectoryInfo
    {
        PrimaryReferenceType BusinessEntityType { get; }
    }


}
