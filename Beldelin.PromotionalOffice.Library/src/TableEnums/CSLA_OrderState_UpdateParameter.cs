/*
 * Enumerates five update parameters; OrderStateId is 0 here but 3 in the insert enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_OrderState_UpdateParameter
    {
        OrderStateId,
        OrderStateText,
        OrderStateColor,
        Timestamp,
        NewTimestamp
    }
}
