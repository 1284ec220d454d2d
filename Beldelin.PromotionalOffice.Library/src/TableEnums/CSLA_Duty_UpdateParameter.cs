/*
 * Duty update parameters, identified by DutyId and TIMESTAMP, with slots for the new id and
 * TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Duty_UpdateParameter
    {
        DutyId,
        TIMESTAMP, 
        Show,
        Description,
        DutyNumber,
        NewDutyId,
        NewTIMESTAMP
    }
}
