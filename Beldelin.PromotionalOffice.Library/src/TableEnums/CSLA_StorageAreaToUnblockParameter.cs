/*
 * Declares a single constant, Time, whose underlying value is 0.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StorageAreaToUnblockParameter
    {
        Time,
    }
}
