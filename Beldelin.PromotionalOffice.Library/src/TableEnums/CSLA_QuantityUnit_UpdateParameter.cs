/*
 * Enumerates five update parameters; Show is 2 here but 0 in the insert enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_QuantityUnit_UpdateParameter
    {
        QuantityUnitId,
        Timestamp,
        Show,
        NewQuantityUnitId,
        NewTIMESTAMP
    }
}
