/*
 * Minimal contract that exposes only a read-only customer id.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface ICustomerCRM
    {
        long CustomerId { get; }
    }
}
