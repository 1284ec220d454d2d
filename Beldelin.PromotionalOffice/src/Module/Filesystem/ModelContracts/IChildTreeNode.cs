/*
 * A tree node that also records the GUID of its parent node.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    public interface IChildTreeNode : ITreeNode
    {
        Guid ParentTreeNodeId { get; }
    }

}
