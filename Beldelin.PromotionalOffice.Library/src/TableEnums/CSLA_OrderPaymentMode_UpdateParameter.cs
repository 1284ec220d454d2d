/*
 * Holds nine update parameters in the same order as the invoice payment-mode update enum, so
 * OrderPaymentModeId and InvoicePaymentModeId are both 0 and UseOwnShowValue is 8 in both.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_OrderPaymentMode_UpdateParameter
    {
        OrderPaymentModeId,
        PaymentModeId,
        PaymentTarget,
        Skonto,
        Show,
        Description,
        TIMESTAMP,
        NewTIMESTAMP,
        UseOwnShowValue
    }
}
