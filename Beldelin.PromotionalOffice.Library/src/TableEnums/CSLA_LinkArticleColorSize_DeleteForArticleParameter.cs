/*
 * Lists two delete parameters: LinkArticleColorSizeId is 0 and Timestamp is 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkArticleColorSize_DeleteForArticleParameter
    {
        LinkArticleColorSizeId,
        Timestamp
    }
}
