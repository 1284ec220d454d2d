/*
 * Enumerates the update parameters for an invoice payment mode, from InvoicePaymentModeId at 0 to
 * UseOwnShowValue at 8, so default(T) is InvoicePaymentModeId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_InvoicePaymentMode_UpdateParameter
    {
        InvoicePaymentModeId,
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
