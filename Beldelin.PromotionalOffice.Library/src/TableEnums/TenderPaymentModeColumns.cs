/*
 * Eight members numbered by position, from TenderPaymentModeId at 0 to TIMESTAMP at 7.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum TenderPaymentModeColumns
    {
        TenderPaymentModeId,

        TenderId,

        PaymentModeId,

        PaymentTarget,

        Skonto,

        Show,

        Description,

        TIMESTAMP,
    }
}
