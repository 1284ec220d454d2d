/*
 * Names thirteen members, numbered by position from LinkArticleSubArticleId at 0 to SaleTax at 12;
 * moving one renumbers all those after it.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum SubArticleViewColumns
    {
        LinkArticleSubArticleId,

        ArticleId,

        SubArticleId,

        Quantity,

        Absolute,

        Sortnumber,

        LacsId,

        TIMESTAMP,

        HasSubArticle,

        ArticleNumber,

        SupplierName,

        ArticleText,

        SaleTax,
    }
}
