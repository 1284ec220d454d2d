/*
 * Declares eight constants numbered 0 to 7; because IndentId is 1, PaymentModeId is 2 here.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum IndentPaymentModeColumns
    {
        IndentPaymentModeId,
        IndentId,
        PaymentModeId,
        PaymentTarget,
        Skonto,
        Show,
        Description,
        TIMESTAMP,
    }
}
