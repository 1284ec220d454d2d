/*
 * Declares two constants, TargetId valued 0 and TargetType valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Reminder_GetByOwnerParameter
    {
        TargetId,
        TargetType,
    }
}
