/*
 * Declares a single member, OrderId, whose value 0 also makes it the default.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Order_GetByIdParameter
    {
        OrderId
    }
}
