/*
 * Two owner contracts: a public one typed by PrimaryReferenceType, and an internal one that uses a
 * raw int reference type instead.
 */
using Beldelin.PromotionalOffice.Common;


namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IOwner
    {
        PrimaryReferenceType OwnerType { get; }
        long OwnerId { get; }
    }

    internal interface IOwnerReference
    {
        int OwnerReferenceType { get; }
        long OwnerId { get; }
    }
}
