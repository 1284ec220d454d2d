/*
 * Adds payment terms to IPaymentMode. PaymentTarget and Skonto are bytes, so each value stays
 * within 0 to 255.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IPaymentModeDetail : IPaymentMode
    {
        byte PaymentTarget { get; }
        byte Skonto { get; }
        string Show { get; }
        string Description { get; }
        bool UseOwnShowValue { get; }
        decimal Deposit { get; }
    }
}
