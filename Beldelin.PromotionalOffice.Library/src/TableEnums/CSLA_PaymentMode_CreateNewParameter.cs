/*
 * Enumerates eight create parameters starting with PaymentTarget at 0; PaymentModeId is 4 and
 * UseOwnShowValue is 7.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PaymentMode_CreateNewParameter
    {
        PaymentTarget,
        Skonto,
        Description,
        PrimaryReferenceTypeId,
        PaymentModeId,
        Timestamp,
        Show,
        UseOwnShowValue
    }
}
