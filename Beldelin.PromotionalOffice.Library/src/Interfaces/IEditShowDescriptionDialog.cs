/*
 * Read-only show text and description read back from a dialog.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IEditShowDescriptionDialog
    {
        string Show { get; }
        string Description { get; }
    }  
}
