/*
 * Whether several signs in a search are combined with AND or with OR.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Supplier
{
    public enum SignSearchType
    {
        SignSearchTypeAnd,
        SignSearchTypeOr
    }
}
