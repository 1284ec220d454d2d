/*
 * Internal article search providers: PromotionalOfficeDatabase (0) or PromotionalContent (1).
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
    internal enum ArticleSearchProviders
    {
        PromotionalOfficeDatabase,
        PromotionalContent        
    }
}
