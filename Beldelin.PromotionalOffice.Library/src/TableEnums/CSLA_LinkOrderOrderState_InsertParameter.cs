/*
 * Enumerates four insert parameters, from OrderId at 0 to LinkOrderOrderStateId at 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkOrderOrderState_InsertParameter
    {
        OrderId,
        OrderStateId,
        Timestamp,
        LinkOrderOrderStateId
    }
}
