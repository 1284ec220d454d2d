/*
 * Exposes a read-only IOwner for types that have an owner.
 */
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    public interface IHasOwner
    {
        IOwner Owner { get; }
    }
}
