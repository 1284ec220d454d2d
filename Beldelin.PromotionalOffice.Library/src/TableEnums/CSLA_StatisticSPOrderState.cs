namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    /// <summary>
    /// Columns of the start screen's indent position states of the current week.
    /// </summary>
    public enum CSLA_StatisticSPOrderState
    {
        IndentDeliveredPositionStateId,
        IndentCalculatedPositionStateId,
        Count
    }
}
