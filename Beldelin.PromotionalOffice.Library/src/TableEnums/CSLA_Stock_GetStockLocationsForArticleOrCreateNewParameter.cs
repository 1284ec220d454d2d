/*
 * Declares three constants: LinkArticleColorSizeId 0, HandleLACS 1 and StorageLocationId 2.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Stock_GetStockLocationsForArticleOrCreateNewParameter
    {
        LinkArticleColorSizeId,
        HandleLACS,
        StorageLocationId,
    }
}
