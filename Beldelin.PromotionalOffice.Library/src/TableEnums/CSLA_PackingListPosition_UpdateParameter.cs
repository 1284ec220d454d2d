/*
 * Enumerates four update parameters; PackingAmountAbsolute is 2, between TIMESTAMP at 1 and
 * NewTIMESTAMP at 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PackingListPosition_UpdateParameter
    {
        PackingListPositionId,
        TIMESTAMP,
        PackingAmountAbsolute,
        NewTIMESTAMP
    }
}
