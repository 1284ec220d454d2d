/*
 * Enumerates eight insert parameters with the values 0 to 7, starting with ArticleId; Sortnumber
 * is 4 and NewTimestamp is 7.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkArticleSubArticle_InsertParameter
    {
        ArticleId,
        SubArticleId,
        Quantity,
        Absolute,
        Sortnumber,
        LacsId,
        NewLinkArticleSubArticleId,
        NewTimestamp
    }
}
