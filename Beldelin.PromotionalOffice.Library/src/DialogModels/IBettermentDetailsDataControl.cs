/*
 * Contract exposing two settable long ids: a position id and a details id.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    public interface IBettermentDetailsDataControl
    {
        long BettermentPositionId { get; set; }
        long BettermentDetailsId { get; set; }
    }
}
