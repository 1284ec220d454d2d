/*
 * Read-only view of a tree node. Unlike ITreeNode, it has no LastChangedAt or byte-array
 * Timestamp, and its name and description cannot be set.
 */
using System;
using System.ComponentModel;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    public interface ITreeNodeInfo
    {
        Guid TreeNodeId { get; }
        string Name { get; }
        string Description { get; }
        DateTime CreatedAt { get; }
        long CreatorId { get; }
        bool IsSystemFolder { get; }
        TreeNodeType NodeType { get; }
        bool IsAttachement { get; }
    }
}
