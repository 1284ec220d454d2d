/*
 * Gives code access to a dispatch type's identifier, which is read-only.
 */
namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public interface IDispatchType
    {
        long DispatchTypeId { get; }
    }
}
