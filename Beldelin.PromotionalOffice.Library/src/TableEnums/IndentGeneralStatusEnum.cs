namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    /// <summary>
    /// Ids of the IndentGeneralStatus rows the code sets.
    /// </summary>
    public enum IndentGeneralStatusEnum
    {
        Open = 1,
        Beldelin_Closed = 2,
        Beldelin_Deleted = 3
    }

    /// <summary>
    /// Ids of the PositionState rows the code compares with (order states 1-5, delivery 6-8,
    /// delivered 9-11, calculated 12-14).
    /// </summary>
    public enum PositionStatusEnum
    {
        /// <summary>
        /// Calculated state of an indent whose positions are fully invoiced.
        /// </summary>
        Order = 14
    }
}
