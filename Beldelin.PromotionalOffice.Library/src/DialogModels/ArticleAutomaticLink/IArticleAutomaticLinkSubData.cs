/*
 * Contract for one link entry pairing a source ("From") and a target ("To"), each given by name,
 * number, colour-size name and LacsID, plus a quantity. Only Id is read-only.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink
{
    public interface IArticleAutomaticLinkSubData
    {
        long Id { get; }
        Quantity Quantity { get; set; }
        string FromArticleName { get; set; }
        string FromArticleNumber { get; set; }
        string FromColorSizeName { get; set; }
        long FromLacsID { get; set; }
        string ToArticleName { get; set; }
        string ToArticleNumber { get; set; }
        string ToColorSizeName { get; set; }
        long ToLacsID { get; set; }
    }
}
