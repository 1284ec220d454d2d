/*
 * Validates the betterments attached to a tender's or indent's positions against per-article
 * restriction records, and collects a translated error message for each betterment, or betterment
 * position, that the restrictions do not allow. Each Check call clears the previous errors and
 * stops there unless the current user's company has the PositionsForBettermentAvailable right. It
 * then loads the restrictions for all articles involved in one batch and walks every position and
 * its betterments. Restriction items stay cached in the instance across Check calls. Dispose
 * releases that cache, and Check must not be called afterwards because the cache field is then
 * null.
 */
using System;
using System.Text;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Module.Translator;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Helpers
{
    [Serializable]
    public class CheckBettermentAndBettermentPositionValidation : IDisposable
    {
        /// <summary>
        /// Holds every restriction item loaded so far, for all articles together; GetListFromCache
        /// filters it by article id. Dispose sets it to null.
        /// </summary>
        private LinkForBettermentRestrictionList restrictionCache = PORootListBase<LinkForBettermentRestrictionList, LinkForBettermentRestrictionItem>.NewList();
        /// <summary>
        /// Article ids whose restrictions have already been requested, including ids that returned
        /// no items, so an article without restrictions is not queried again on later Check calls.
        /// </summary>
        private readonly List<long> cachedArticleIds = new List<long>();
        
        /// <summary>
        /// Messages from the most recent Check only, because each Check clears the list first.
        /// </summary>
        private readonly List<string> errorList = new List<string>();

        public string ErrorString
        {
            get
            {
                // Each message is followed by a line break; with no errors the result is an empty
                // string.
                StringBuilder sb = new StringBuilder();
                foreach (string error in errorList)
                {
                    sb.AppendLine(error);
                }
                return sb.ToString();
            }
        }

        public void Check(Tender tender)
        {
            // The list is cleared before the rights test, so a company without the right gets an
            // empty ErrorString rather than the previous run's messages.
            errorList.Clear();
            if (!PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(Common.RightsManagement.CompanyRight.PositionsForBettermentAvailable))
            {
                return;
            }
            // Loads restrictions for every article that has betterments in one query, so the
            // per-position lookups below normally come from the cache.
            PrepareCache(tender);
            foreach (TenderPosition tenderPosition in tender.TenderPositions)
            {
                // Positions without betterments need no check.
                if (tenderPosition.TenderBetterments.Count == 0)
                {
                    continue;
                }
                var linkForBettermentRestrictionItems = GetListFromCache(tenderPosition.ArticleId);
                // An article with no restriction items places no limits, so all of its betterments
                // are accepted.
                if (linkForBettermentRestrictionItems.Count == 0)
                {
                    continue;
                }
                foreach (TenderBetterment tenderBetterment in tenderPosition.TenderBetterments)
                {
                    // The betterment's own article id must appear among the article's restriction
                    // items; if it does not, the betterment is not allowed on this article at all
                    // and its position is not checked.
                    var linkForBettermentRestrictionItem = linkForBettermentRestrictionItems.GetItemByBettermentId(tenderBetterment.ArticleId);
                    if (linkForBettermentRestrictionItem == null)
                    {
                        AddErrorBetterment(tenderPosition.MyArticleNumber, tenderBetterment.MyArticleNumber);
                        continue;
                    }
                    // A permitted betterment whose position restriction list is empty may be used
                    // at any position.
                    if (linkForBettermentRestrictionItem.PositionRestrictionList.Count == 0)
                    {
                        continue;
                    }
                    // Otherwise the betterment's LinkArticleColorSizeId and BettermentPositionId
                    // together must match a position restriction; e.g. with restrictions for
                    // positions 3 and 4 only, a betterment at position 5 yields a position error.
                    var linkForPositionRestrictionItem = linkForBettermentRestrictionItem.PositionRestrictionList.GetItem(tenderBetterment.LinkArticleColorSizeId, tenderBetterment.BettermentPositionId);
                    if (linkForPositionRestrictionItem == null)
                    {
                        AddErrorPosition(tenderPosition.MyArticleNumber, tenderBetterment.MyArticleNumber, tenderBetterment.PositionName);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same checks as the tender overload, applied to an indent's positions and
        /// betterments.
        /// </summary>
        public void Check(Indent indent)
        {
            errorList.Clear();
            if (!PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(Common.RightsManagement.CompanyRight.PositionsForBettermentAvailable))
            {
                return;
            }
            PrepareCache(indent);
            foreach (IndentPosition indentPosition in indent.IndentPositions)
            {
                if (indentPosition.IndentBetterments.Count == 0)
                {
                    continue;
                }
                var linkForBettermentRestrictionItems = GetListFromCache(indentPosition.ArticleId);
                if (linkForBettermentRestrictionItems.Count == 0)
                {
                    continue;
                }
                foreach (IndentBetterment indentBetterment in indentPosition.IndentBetterments)
                {
                    var linkForBettermentRestrictionItem = linkForBettermentRestrictionItems.GetItemByBettermentId(indentBetterment.ArticleId);
                    if (linkForBettermentRestrictionItem == null)
                    {
                        AddErrorBetterment(indentPosition.MyArticleNumber, indentBetterment.MyArticleNumber);
                        continue;
                    }
                    if (linkForBettermentRestrictionItem.PositionRestrictionList.Count == 0)
                    {
                        continue;
                    }
                    var linkForPositionRestrictionItem = linkForBettermentRestrictionItem.PositionRestrictionList.GetItem(indentBetterment.LinkArticleColorSizeId, indentBetterment.BettermentPositionId);
                    if (linkForPositionRestrictionItem == null)
                    {
                        AddErrorPosition(indentPosition.MyArticleNumber, indentBetterment.MyArticleNumber, indentBetterment.PositionName);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the distinct article ids of indent positions that have at least one betterment;
        /// e.g. positions for articles 5, 5 and 7, where only the two article-5 positions have
        /// betterments, give [5].
        /// </summary>
        private void PrepareCache(Indent indent)
        {
            var articleIdList = new List<long>();
            foreach (var indentPosition in indent.IndentPositions)
            {
                if (indentPosition.IndentBetterments.Count == 0)
                {
                    continue;
                }
                if (articleIdList.Contains(indentPosition.ArticleId) == false)
                {
                    articleIdList.Add(indentPosition.ArticleId);
                }
            }

            PrepareCache(articleIdList);
        }

        /// <summary>
        /// Collects the distinct article ids of tender positions that have betterments, in the same
        /// way as the indent overload.
        /// </summary>
        private void PrepareCache(Tender tender)
        {
            var articleIdList = new List<long>();
            foreach (var tenderPosition in tender.TenderPositions)
            {
                if (tenderPosition.TenderBetterments.Count == 0)
                {
                    continue;
                }
                if (articleIdList.Contains(tenderPosition.ArticleId)==false)
                {
                    articleIdList.Add(tenderPosition.ArticleId);
                }
            }
            PrepareCache(articleIdList);
        }

        /// <summary>
        /// Queries only the ids that are not yet cached, records them as cached and appends the
        /// returned items; when nothing is new, no query is made.
        /// </summary>
        private void PrepareCache(List<long> articleIdList)
        {
            var restrictionItemsToCache =
                GetCachedClearedArticleIdList(articleIdList);
            if (restrictionItemsToCache.Count != 0)
            {
                cachedArticleIds.AddRange(restrictionItemsToCache);
                var list = LinkForBettermentRestrictionList.GetListByArticleId(restrictionItemsToCache);
                restrictionCache.AddRange(list);
            }
        }

        /// <summary>
        /// Returns the source ids missing from cachedArticleIds, in source order; e.g. source [5,
        /// 7] with 5 already cached gives [7].
        /// </summary>
        private List<long> GetCachedClearedArticleIdList(List<long> sourceArticleIdList)
        {
            var clearedArticleIdList = new List<long>();
            foreach (var articleId in sourceArticleIdList)
            {
                if (cachedArticleIds.Contains(articleId) == false)
                {
                    clearedArticleIdList.Add(articleId);
                }
            }
            return clearedArticleIdList;
        }


        /// <summary>
        /// Resolves the translator on every call and fills the localized format with {0} as the
        /// position name, {1} as the betterment number and {2} as the article number.
        /// </summary>
        private void AddErrorPosition(string articleNumber, string bettermentNumber, string positionName)
        {
            var translations = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
            string format = translations.GetLanguageString("PositionNotAllowedFormatString");
            string s = string.Format(format, positionName, bettermentNumber, articleNumber);
            errorList.Add(s);
        }

        /// <summary>
        /// The localized format receives {0} as the betterment number and {1} as the article
        /// number.
        /// </summary>
        private void AddErrorBetterment(string articleNumber, string bettermentNumber)
        {
            var translations = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
            string format = translations.GetLanguageString("BettermentNotAllowedFormatString");
            string s = string.Format(format,  bettermentNumber, articleNumber);
            errorList.Add(s);
        }


        /// <summary>
        /// Loads one article's restrictions on its own when PrepareCache did not cover it. It then
        /// returns a new list of the cached items whose ArticleId matches, scanning the whole cache
        /// on each call.
        /// </summary>
        private LinkForBettermentRestrictionList GetListFromCache(long articleId)
        {
            if (cachedArticleIds.Contains(articleId) == false)
            {
                cachedArticleIds.Add(articleId);
                var newLoadedList = LinkForBettermentRestrictionList.GetListByArticleId(articleId);
                foreach (var newLoadedItem in newLoadedList)
                {
                    restrictionCache.Add(newLoadedItem);
                }
            }
            var linkForBettermentRestrictionList = PORootListBase<LinkForBettermentRestrictionList, LinkForBettermentRestrictionItem>.NewList();
            foreach (var linkForBettermentRestrictionItem in restrictionCache)
            {
                if (linkForBettermentRestrictionItem.ArticleId != articleId)
                {
                    continue;
                }
                linkForBettermentRestrictionList.Add(linkForBettermentRestrictionItem);
            }
            
            return linkForBettermentRestrictionList;
        }

        /// <summary>
        /// Calls Dispose(false), which returns at once, so finalization itself releases nothing.
        /// </summary>
        ~CheckBettermentAndBettermentPositionValidation() 
        {
            Dispose(false);
        }

        public void Dispose() 
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the explicit Dispose path disposes the cache; a second call finds the cache null
        /// and skips it.
        /// </summary>
        private void Dispose(bool disposing) 
        {
            if (!disposing) 
            {
                return;
            }

            if (restrictionCache != null) 
            {
                restrictionCache.Dispose();
                restrictionCache = null;
            }

            // The finalizer is suppressed only after an explicit Dispose.
            GC.SuppressFinalize(this);
        }   
    }
}
