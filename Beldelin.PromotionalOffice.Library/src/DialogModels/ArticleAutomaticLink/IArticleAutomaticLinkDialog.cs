/*
 * Contract a dialog implements so callers can pass in an Article, read back the entered name,
 * number and article id, replace the colour-size lookup list and enable or disable the OK button.
 */
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink
{
    public interface IArticleAutomaticLinkDialog
    {
        void SetArticle(Article article);

        string ArticelNameTextEditText { get; }
        string ArticelNumberTextEditText { get; }
        ArticleAutomaticLinkDataList LookupEditArticleColorSizesItems { get;set; }
        long ArticleId { get; }
        bool OkButtonEnabled { get; set; }
    }
}
