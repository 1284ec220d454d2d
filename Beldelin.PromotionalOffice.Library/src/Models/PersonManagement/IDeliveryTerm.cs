/*
 * Gives code access to a delivery term's identifier, which is read-only.
 */
namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public interface IDeliveryTerm
    {
        long DeliveryTermId { get; }
    }
}
