/*
 * Insert parameters for a duty, including its DutyNumber.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Duty_InsertParameter
    {
        Show,
        Description, 
        DutyNumber,
        NewDutyId, 
        NewTIMESTAMP
    }
}
