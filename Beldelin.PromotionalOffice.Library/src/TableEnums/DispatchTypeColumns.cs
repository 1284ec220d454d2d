/*
 * Declares five constants numbered 0 to 4, from DispatchTypeId to TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum DispatchTypeColumns
    {
        DispatchTypeId,
        Show,
        Description,
        UpdateTime,
        TIMESTAMP,
    }
}
