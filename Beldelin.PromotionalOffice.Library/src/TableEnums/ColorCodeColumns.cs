/*
 * Declares five constants numbered 0 to 4, from ColorCodeId to TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum ColorCodeColumns
    {
        ColorCodeId,
        IsInTimeframe,
        ItsCriticalTimeframe,
        ExceededTimeframe,
        TIMESTAMP,
    }
}
