/*
 * A child tree node that points at another node through that node's GUID, which can be reassigned.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts
{
    public interface ILinkNode : IChildTreeNode
    {
        Guid LinkedNode { get; set; }
    }
}
