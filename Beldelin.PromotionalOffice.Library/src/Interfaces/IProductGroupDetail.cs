/*
 * Adds a show text, a description and a premium rate to IProductGroup.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IProductGroupDetail : IProductGroup
    {
        string Show { get; }
        string Description { get; }
        decimal PremiumRate { get; }
    }
}
