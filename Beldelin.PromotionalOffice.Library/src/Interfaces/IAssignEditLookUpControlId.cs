/*
 * Wraps a single settable long id.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IAssignEditLookUpControlId
    {
        long Id { get; set; }
    }
}
