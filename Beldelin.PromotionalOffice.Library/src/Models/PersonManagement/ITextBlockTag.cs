/*
 * Gives access to the read-only identifier of the text block that a tag refers to.
 */
namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public interface ITextBlockTag
    {
        long TextBlockId { get; }
    }
}
