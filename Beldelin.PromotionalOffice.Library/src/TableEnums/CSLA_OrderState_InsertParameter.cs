/*
 * Enumerates four insert parameters, from OrderStateText at 0 to OrderStateId at 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_OrderState_InsertParameter
    {
        OrderStateText,
        OrderStateColor,
        Timestamp,
        OrderStateId
    }
}
