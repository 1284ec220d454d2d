/*
 * Builds read-only lists of article search results in three ways: from the rows of an executed SQL
 * command, from imported article infos, or by cutting an existing result down to its first 300
 * items. Each factory lifts the read-only lock and silences list-change events while it adds
 * items, then restores both before it returns the list. Search passes the argument to
 * ArticleSearchCommand and returns the list it produces.
 */
using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;
using Beldelin.PromotionalOffice.Library.Models.Views;
using Csla;
using Csla.Data;
using System;
using System.Collections.Generic;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
  /// <summary>
  /// Enthält die Erfassungsklasse
  /// ArticleSearchResultList (read only list).
  /// </summary>
  [Serializable]
  public class ArticleSearchResultList : DisposableReadOnlyListBase<ArticleSearchResultList, ArticleSearchResultItem>
  {
    
    #region Business Methods
    private ArticleSearchResultList()
    { /* require use of factory method */ }

    /// <summary>
    /// Set only by CreateSmallList, to the size of the full result; lists from the other factories
    /// keep 0.
    /// </summary>
    public int OrignalRowCount { get; private set; }

    internal static ArticleSearchResultList CreateFromSearch(SqlCommand cm)
    {
      ArticleSearchResultList retval = new ArticleSearchResultList();
      // Add is refused while the list is read-only, and with events off no ListChanged fires for
      // each added row; both settings are restored before the list is returned.
      retval.IsReadOnly = false;
      retval.RaiseListChangedEvents = false;
      using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
      {
        while (dr.Read())
        {
          retval.Add(ArticleSearchResultItem.GetObject(dr));

        }
      }

      retval.RaiseListChangedEvents = true;
      retval.IsReadOnly = true;
      return retval;
    }

    internal static ArticleSearchResultList CreateFromPromotionalContentSearch(IEnumerable<ImportArticleInfoItem> importArticles, ArticleOverviewItemSource articleOverviewItemSource)
    {
      ArticleSearchResultList retval = new ArticleSearchResultList();
      retval.IsReadOnly = false;
      retval.RaiseListChangedEvents = false;
      foreach (var importArticle in importArticles)
      {
        retval.Add(ArticleSearchResultItem.CreateFromPromotionalContent(articleOverviewItemSource, importArticle));
      }
      retval.RaiseListChangedEvents = true;
      retval.IsReadOnly = true;
      return retval;
    }

    public static ArticleSearchResultList Search(ArticleSearchArgument myArgument)
    {
      return ArticleSearchCommand.Execute(myArgument);
    }

    /// <summary>
    /// Creates a new read only list holding at most the first 300 items of the given search result
    /// and remembers the item count of the original result.
    /// </summary>
    internal static ArticleSearchResultList CreateSmallList(ArticleSearchResultList searchResult)
    {
      ArticleSearchResultList retval=new ArticleSearchResultList();
      // Counted before trimming, so a 1250-item result gives a 300-item list with OrignalRowCount
      // 1250.
      retval.OrignalRowCount = searchResult.Count;
      retval.IsReadOnly = false;
      retval.RaiseListChangedEvents = false;
      foreach (ArticleSearchResultItem item in searchResult)
      {
        retval.Add(item);

        //Max article count that should be transformed into
        //an ArticleList.
        if (retval.Count==300)
          break;
      }
      retval.RaiseListChangedEvents = true;
      retval.IsReadOnly = true;
      return retval;
    }
    #endregion
    public static ArticleSearchResultList CreateNew()
    {
     return new ArticleSearchResultList();
    }
  }
}
