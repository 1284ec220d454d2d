/*
 * Like the show-and-description dialog, but exposes only a description.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IEditShowDescriptionGuidDialog
    {
        string Description { get; }
    }  
}
