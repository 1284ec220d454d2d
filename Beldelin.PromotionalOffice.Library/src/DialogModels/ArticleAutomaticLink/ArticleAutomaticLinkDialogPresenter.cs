/*
 * Connects the automatic-link dialog to its data. Initialize loads the link list for the view's
 * ArticleId into the view and subscribes to that list's ChildChanged event. From then on the OK
 * button is enabled only while the list is savable. Saving passes a given list straight to
 * ArticleAutomaticLinkService.
 */
using Csla.Core;
using Beldelin.PromotionalOffice.Library.Factories;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink
{
  public class ArticleAutomaticLinkDialogPresenter
  {
    IArticleAutomaticLinkDialog view;
    IArticleAutomaticLinkData data;

    public ArticleAutomaticLinkDialogPresenter() { }

    public ArticleAutomaticLinkDialogPresenter(IArticleAutomaticLinkDialog view, IArticleAutomaticLinkData data)
    {
      this.view = view;
      this.data = data;
    }

    /// <summary>
    /// Needs the two-argument constructor, because it dereferences view.
    /// </summary>
    public void Initialize()
    {
      view.LookupEditArticleColorSizesItems = ArticleAutomaticLinkService.GetArticleAutomaticLinkDataList(view.ArticleId);
      view.LookupEditArticleColorSizesItems.ChildChanged += LookupEditArticleColorSizesItemsOnChildChanged;
    }

    void LookupEditArticleColorSizesItemsOnChildChanged(object sender, ChildChangedEventArgs childChangedEventArgs)
    {
      view.OkButtonEnabled = view.LookupEditArticleColorSizesItems.IsSavable;
    }

    public void SaveArticleAutomaticLinkDataList(ArticleAutomaticLinkDataList list)
    {
      ArticleAutomaticLinkService.Save(list);
    }
  }
}
