/*
 * Declares six constants numbered 0 to 5, running from ReminderId through NewTimestamp.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Reminder_UpdateParameter
    {
        ReminderId,
        TargetId,
        PrimaryReferenceTypeId,
        ReminderTime,
        Timestamp,
        NewTimestamp,
    }
}
