/*
 * Declares nine constants numbered 0 to 8; UseOwnShowValue comes last, after
 * NewTenderPaymentModeId and NewTIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_TenderPaymentMode_InsertParameter
    {
        TenderId,
        PaymentModeId,
        PaymentTarget,
        Skonto,
        Show,
        Description,
        NewTenderPaymentModeId,
        NewTIMESTAMP,
        UseOwnShowValue,
    }
}
