/*
 * Declares three constants: StorageLocationId 0, LacsId 1 and HandleLacs 2.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StorageAreaList_GetListWithArticleParameter
    {
        StorageLocationId,
        LacsId,
        HandleLacs,
    }
}
