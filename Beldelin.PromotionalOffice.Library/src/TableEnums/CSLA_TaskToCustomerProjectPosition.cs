namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    /// <summary>
    /// Columns of the start screen's due tender, indent and customer tasks; only the tender and
    /// indent sets carry the TaskState column.
    /// </summary>
    public enum CSLA_TaskToCustomerProjectPosition
    {
        ID,
        OwnerNumber,
        CustomerName,
        TaskName,
        TaskEndDate,
        TaskState
    }
}
