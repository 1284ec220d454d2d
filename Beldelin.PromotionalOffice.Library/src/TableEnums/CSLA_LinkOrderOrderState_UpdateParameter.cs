/*
 * Enumerates five update parameters; ToString returns TIMESTAMP (3) in uppercase but NewTimestamp
 * (4) in mixed case.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkOrderOrderState_UpdateParameter
    {
        LinkOrderOrderStateId,
        OrderId,
        OrderStateId,
        TIMESTAMP,
        NewTimestamp
    }
}
