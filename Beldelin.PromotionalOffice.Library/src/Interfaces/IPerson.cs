/*
 * Owner id with its PrimaryReferenceType; ILinkedTable takes this as its parent when linking and
 * unlinking.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IPerson
    {
        long OwnerId { get; }
        PrimaryReferenceType PrimaryReferenceType { get; }
    }
}
