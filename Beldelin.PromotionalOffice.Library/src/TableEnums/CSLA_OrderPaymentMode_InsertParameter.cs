/*
 * Enumerates nine insert parameters from OrderId at 0 to UseOwnShowValue at 8, which follows
 * NewOrderPaymentModeId (6) and NewTIMESTAMP (7).
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_OrderPaymentMode_InsertParameter
    {
        OrderId,
        PaymentModeId,
        PaymentTarget,
        Skonto,
        Show,
        Description,
        NewOrderPaymentModeId,
        NewTIMESTAMP,
        UseOwnShowValue
    }
}
