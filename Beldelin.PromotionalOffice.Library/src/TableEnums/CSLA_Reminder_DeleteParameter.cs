/*
 * Declares two constants, ReminderId valued 0 and Timestamp valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Reminder_DeleteParameter
    {
        ReminderId,
        Timestamp,
    }
}
