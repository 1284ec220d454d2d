/*
 * Lists SearchFilter at 0 and SearchText at 1, the same values as in the order search enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PackingListListView_SearchParameter
    {
        SearchFilter,
        SearchText
    }
}
