/*
 * Read-only Guid key and description pair for one lookup entry.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IAssignEditGuidLookUpControlData
    {
        Guid Key { get; }
        string Description { get; }
    }
}
