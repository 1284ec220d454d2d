/*
 * Lists two search parameters: SearchFilter is 0 and SearchText is 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Order_SearchParameter
    {
        SearchFilter,
        SearchText
    }
}
