/*
 * Declares a single member, IndentPositionList, whose value 0 also makes it the default.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_OrderIds_GetByIndentPositionIdsParameter
    {
        IndentPositionList
    }
}
