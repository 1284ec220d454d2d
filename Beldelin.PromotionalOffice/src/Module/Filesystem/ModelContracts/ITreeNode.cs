/*
 * Base element of the file tree. It carries an identity, creator, creation and change times, node
 * type, system-folder and attachment flags, and a byte-array timestamp.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    /// <summary>
    /// basiselement der FileTreeNodeStructur
    /// </summary>
    public interface ITreeNode
    {
        Guid TreeNodeId { get; }
        /// <summary>
        /// Name and Description are the only members that can be set.
        /// </summary>
        string Name { get; set; }
        string Description { get; set; }
        long CreatorId { get; }
        DateTime CreatedAt { get; }
        DateTime LastChangedAt { get; }
        TreeNodeType NodeType { get; }
        bool IsSystemFolder { get; }
        byte[] Timestamp { get; }
        bool IsAttachement { get; }
    }
}
