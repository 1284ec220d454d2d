/*
 * Runs an article search as one static call that passes the parameter list to
 * ProductSearcherCommand.Execute and returns its result list.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    using Beldelin.PromotionalOffice.DataLayer;

    public static class ProductSearcher
    {
        public static ArticleSearchResultList DoSearch(ProductSearcherParameterList customerSearchParameters)
        {
            return ProductSearcherCommand.Execute(customerSearchParameters);
        }
    }
}
