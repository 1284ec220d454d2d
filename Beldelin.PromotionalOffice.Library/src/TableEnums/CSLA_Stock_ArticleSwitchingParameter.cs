/*
 * Declares six lower-camel-case constants numbered 0 to 5, from locationId to handleLACS.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Stock_ArticleSwitchingParameter
    {
        locationId,
        oldAreaId,
        newAreaId,
        lacsId,
        amount,
        handleLACS,
    }
}
