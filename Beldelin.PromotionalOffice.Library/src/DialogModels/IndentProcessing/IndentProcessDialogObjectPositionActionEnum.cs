/*
 * Outcome chosen for a position: failed, order, reserve, order and reserve, or nothing.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    public enum IndentProcessDialogObjectPositionActionEnum
    {
        Failed,
        Order,
        Reservate,
        OrderAndReserve,
        Nothing

    }
}
