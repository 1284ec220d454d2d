/*
 * Declares six constants numbered 0 to 5, from WeightUnitId through NewTimestamp.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_WeightUnit_UpdateParameter
    {
        WeightUnitId,
        Timestamp,
        Show,
        Factor,
        NewWeightUnitId,
        NewTimestamp,
    }
}
