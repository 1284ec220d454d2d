/*
 * Declares four constants numbered 0 to 3, ending with lower-case handleLACS.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Stock_ToClearParameter
    {
        locationId,
        areaId,
        lacsId,
        handleLACS,
    }
}
