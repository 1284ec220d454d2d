/*
 * Declares nine constants numbered 0 to 8; PaymentModeId through Description take 1 to 5, the same
 * values as in the insert enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_TenderPaymentMode_UpdateParameter
    {
        TenderPaymentModeId,
        PaymentModeId,
        PaymentTarget,
        Skonto,
        Show,
        Description,
        TIMESTAMP,
        NewTIMESTAMP,
        UseOwnShowValue,
    }
}
