/*
 * Read-only tree node info extended with the GUID of its parent node.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    public interface IChildTreeNodeInfo : ITreeNodeInfo
    {
        Guid ParentTreeNodeId { get; }
    }
}
