/*
 * Wraps a single settable Guid key.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IAssignEditGuidLookUpControlKey
    {
        Guid Key { get; set; }
    }
}
