/*
 * Declares five constants numbered 0 to 4, from DutyId to TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum DutyColumns
    {
        DutyId,
        Show,
        Description,
        DutyNumber,
        TIMESTAMP,
    }
}
