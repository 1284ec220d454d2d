/*
 * Enumerates eight update parameters with the values 0 to 7; Quantity through NewTimestamp have
 * the same values as the same-named members of CSLA_LinkArticleSubArticle_InsertParameter.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkArticleSubArticle_UpdateParameter
    {
        LinkArticleSubArticleId,
        Timestamp,
        Quantity,
        Absolute,
        Sortnumber,
        LacsId,
        NewLinkArticleSubArticleId,
        NewTimestamp
    }
}
