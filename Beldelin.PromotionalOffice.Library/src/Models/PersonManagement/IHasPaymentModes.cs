/*
 * Public contract that identifies a payment-mode owner by OwnerId paired with
 * PrimaryReferenceType.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public interface IHasPaymentModes
    {
        long OwnerId { get; }
        PrimaryReferenceType PrimaryReferenceType { get; }
    }
}
