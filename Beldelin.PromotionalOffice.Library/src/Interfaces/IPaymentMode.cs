/*
 * Minimal contract that exposes only a read-only payment mode id.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IPaymentMode
    {
        long  PaymentModeId { get; }
    }
}
