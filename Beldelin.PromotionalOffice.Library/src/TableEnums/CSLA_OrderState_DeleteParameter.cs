/*
 * Declares a single member, OrderStateId, whose value 0 also makes it the default.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_OrderState_DeleteParameter
    {
        OrderStateId
    }
}
