/*
 * Declares five constants numbered 0 to 4, with ReminderId and Timestamp last.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Reminder_InsertParameter
    {
        TargetId,
        PrimaryReferenceTypeId,
        ReminderTime,
        ReminderId,
        Timestamp,
    }
}
