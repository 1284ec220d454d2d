/*
 * Contract for one article row: settable name, number, colour-size text and LacsID, plus a
 * read-only sub-list of link entries.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink
{
    public interface IArticleAutomaticLinkData
    {
        string ArticleName { get; set; }
        string ArticleNumber { get; set; }
        string ColorSizeName { get; set; }
        long LacsID { get; set; }
        ArticleAutomaticLinkSubDataList SubList { get; }
    }
}
