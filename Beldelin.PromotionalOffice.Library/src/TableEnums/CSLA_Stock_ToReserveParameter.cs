/*
 * Declares four constants numbered 0 to 3; unlike the clear enum, HandleLACS is capitalized.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Stock_ToReserveParameter
    {
        locationId,
        areaId,
        lacsId,
        HandleLACS,
    }
}
