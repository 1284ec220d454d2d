/*
 * Five members valued by position, from WeightUnitId at 0 to TIMESTAMP at 4.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum WeightUnitColumns
    {
        WeightUnitId,

        Show,

        Factor,

        UpdateTime,

        TIMESTAMP,
    }
}
