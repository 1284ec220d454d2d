/*
 * Runs an article search as a chain of optional advanced filters, each run as its own command only
 * when its option is set. Each filter's id list is intersected with the ids gathered so far, where
 * null means nothing has narrowed the set yet. Once the intersection is empty, an empty result is
 * returned and the later commands are skipped. The surviving id list, or null, goes with the
 * user's language to the default search command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common.Security;
using Language = Beldelin.PromotionalOffice.Common.Language;
using Beldelin.PromotionalOffice.Common;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Article
{
  internal class PromotionalOfficeArticleSearcher : IArticleSearcher
  {
    /// <summary>
    /// Intersects two id lists, with null meaning no restriction. If either list is null, the other
    /// is returned unchanged. Otherwise the result keeps the order and any duplicates of
    /// articleIds; for example, [3, 5, 7] with [7, 3] gives [3, 7].
    /// </summary>
    private static List<long> CreateCombinedList(List<long> articleIds, List<long> resultIds)
    {
      if (articleIds == null)
      {
        return resultIds;
      }
      if (resultIds == null)
      {
        return articleIds;
      }
      var result = new List<long>();
      foreach (var articleId in articleIds)
      {
        if (resultIds.Contains(articleId))
        {
          result.Add(articleId);
        }
      }
      return result;
    }

    public IArticleSearchResult Search(ArticleSearchArgument searchArgument)
    {
      // Stays null until a filter command returns a list; an empty list never reaches the default
      // command because each step returns early.
      List<long> idList = null;

      if (searchArgument.AdvancedSearchOption.ColorId != null ||
        searchArgument.AdvancedSearchOption.SizeId != null)
      {
        var colorSizeArticles = ArticleSearchColorSizeCommand.Execute(searchArgument);
        // Color/size is the first filter, so its list is taken as is rather than intersected; a
        // null return leaves the search unrestricted.
        idList = colorSizeArticles;
        if (idList != null && idList.Count == 0)
        {
          return new PromotionalOfficeArticleSearchResult();
        }
      }

      if (searchArgument.AdvancedSearchOption.DutyId != null)
      {
        var dutyArticles = ArticleSearchDutyCommand.Execute(searchArgument);
        idList = CreateCombinedList(idList, dutyArticles);
        if (idList != null && idList.Count == 0)
        {
          return new PromotionalOfficeArticleSearchResult();
        }
      }
    
      if (searchArgument.AdvancedSearchOption.ArticleGroupId != null)
      {
        var articleGroupArticles = ArticleSearchArticleGroupCommand.Execute(searchArgument);
        idList = CreateCombinedList(idList, articleGroupArticles);
        if (idList != null && idList.Count == 0)
        {
          return new PromotionalOfficeArticleSearchResult();
        }
      }

      if (searchArgument.AdvancedSearchOption.IdeaId != null)
      {
        var ideaArticles = ArticleSearchIdeaCommand.Execute(searchArgument);
        idList = CreateCombinedList(idList, ideaArticles);
        if (idList != null && idList.Count == 0)
        {
          return new PromotionalOfficeArticleSearchResult();
        }
      }

      if (searchArgument.AdvancedSearchOption.CatalogPage != null)
      {
        var catalogPageArticles = ArticleSearchCatalogPageCommand.Execute(searchArgument);
        idList = CreateCombinedList(idList, catalogPageArticles);
        if (idList != null && idList.Count == 0)
        {
          return new PromotionalOfficeArticleSearchResult();
        }
      }

      if (!string.IsNullOrEmpty(searchArgument.AdvancedSearchOption.Notice))
      {
        var noticeArticles = ArticleSearchNoticeCommand.Execute(searchArgument);
        idList = CreateCombinedList(idList, noticeArticles);
        if (idList != null && idList.Count == 0)
        {
          return new PromotionalOfficeArticleSearchResult();
        }
      }

      // The current user's two-letter ISO culture name is mapped to the Language handed to the
      // final command.
      var language = Language.GetLanguage(PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName);
      var resultList = ArticleSearchDefaultCommand.Execute(searchArgument, idList, language);
      return new PromotionalOfficeArticleSearchResult(resultList);
    }
  }
}
