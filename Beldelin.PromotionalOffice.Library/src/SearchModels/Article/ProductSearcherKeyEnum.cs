/*
 * Keys a product search can use: idea, own product number, or product group.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    public enum ProductSearcherKeyEnum
    {
        Idea,
        OwnProductNumber,
        ProductGroup
    }
}
