/*
 * Read-only long id with a short show text and a description.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IAssignEditLookUpControlData
    {
        long Id { get; }
        string Show { get; }
        string Description { get; }
    }  
}
