/*
 * Declares four constants numbered 0 to 3, from Show to NewTimestamp.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_WeightUnit_InsertParameter
    {
        Show,
        Factor,
        NewWeightUnitId,
        NewTimestamp,
    }
}
