/*
 * Ways of deriving a wished delivery date from positions: the latest or smallest date, taken over
 * all positions or only over those not completely delivered.
 */
namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    public enum WishDeliveryDateCalculationWayEnum
    {
        LatestDeliveryDateOfAllPositions,
        SmallestDeliveryDateOfAllPositions,
        SmallestDeliveryDateOfNotCompleteDeliveredPositions,
        LatestDeliveryDateOfNotCompleteDeliveredPositions,
    }
}
