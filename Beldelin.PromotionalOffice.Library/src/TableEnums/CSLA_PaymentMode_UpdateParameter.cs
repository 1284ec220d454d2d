/*
 * Enumerates nine update parameters; PaymentModeId is 0 here, Show is 7, and ToString returns
 * NewTimeStamp with a capital S.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PaymentMode_UpdateParameter
    {
        PaymentModeId,
        Timestamp,
        PaymentTarget,
        Skonto,
        Description,
        NewPaymentModeId,
        NewTimeStamp,
        Show,
        UseOwnShowValue
    }
}
