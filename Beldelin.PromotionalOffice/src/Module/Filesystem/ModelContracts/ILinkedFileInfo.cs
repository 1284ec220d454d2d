/*
 * File info for a link that redeclares type, size and extension with new and adds the target
 * node's GUID. Calls made through IFileInfo reach the base members, which an implementation may
 * map separately.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    public interface ILinkedFileInfo : IFileInfo
    {
        new FileType FileType { get; }
        new long FileSize { get; }
        new string Extension { get; }
        Guid TargetNodeId { get; }
    }
}
