/*
 * Editable child list of automatic-link rows for one article, keyed by ArticleId. MarkAsOld and
 * CheckValidationRules only forward to each row. Save passes the whole list to
 * ArticleAutomaticLinkService and then returns a newly fetched list for the same ArticleId.
 */
using Csla;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink
{
  [Serializable]
  public class ArticleAutomaticLinkDataList : DisposableBusinessListBase<ArticleAutomaticLinkDataList, ArticleAutomaticLinkData>
  {
    long articleId;

    public long ArticleId
    {
      get { return articleId; }
      set { articleId = value; }
    }

    public ArticleAutomaticLinkDataList()
    {
      MarkAsChild();
    }

    internal static ArticleAutomaticLinkDataList GetNewList()
    {
      return new ArticleAutomaticLinkDataList();
    }

    public void MarkAsOld()
    {
      foreach (ArticleAutomaticLinkData data in this)
      {
        data.MarkAsOld();
      }

    }

    public ArticleAutomaticLinkDataList Save()
    {
      ArticleAutomaticLinkService.Save(this);
      // The returned list comes from a new fetch keyed by ArticleId, so ArticleId must be set
      // before saving.
      return ArticleAutomaticLinkService.GetArticleAutomaticLinkDataList(ArticleId);
    }

    public void CheckValidationRules()
    {
      foreach (ArticleAutomaticLinkData data in this)
      {
        data.CheckValidationRules();
      }
    }
  }
}
