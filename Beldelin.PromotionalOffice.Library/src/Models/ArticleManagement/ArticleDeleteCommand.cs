/*
 * Deletes articles one by one through a prepared delete command and skips every article whose
 * IsInUse flag is set. Both Execute overloads build the command from the given items. On the
 * client they pass it through the data portal; elsewhere they call DataPortal_Execute directly.
 * All deletes share one connection manager. An error whose message contains a particular code is
 * ignored and the loop continues. Any other error is thrown again and stops the remaining deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    internal class ArticleDeleteCommand : POCommandBase<ArticleDeleteCommand>
    {
        /// <summary>
        /// The sequence is kept as given and is only enumerated inside DataPortal_Execute, so a
        /// lazy query is evaluated at that point.
        /// </summary>
        private readonly IEnumerable<ArticleSearchResultItem> _articleViewInfoList;

        private ArticleDeleteCommand(IEnumerable<ArticleSearchResultItem> articleIds)
        {
            // Only a null sequence is rejected. An empty one is accepted and causes no database
            // calls.
            if (articleIds == null)
            {
                throw new ArgumentNullException("articleIds", "ArtikelInfoList darf nicht null sein");
            }
            _articleViewInfoList = articleIds;
        }

        public static void Execute(ArticleSearchResultItem item)
        {
            // The single item is wrapped in a one-element list. A null item passes the constructor
            // check but fails later, when IsInUse is read in the loop.
            var cmd = new ArticleDeleteCommand(new List<ArticleSearchResultItem> { item });
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                DataPortal.Execute(cmd);
            else
                cmd.DataPortal_Execute();
        }

        public static void Execute(IEnumerable<ArticleSearchResultItem> list)
        {
            var cmd = new ArticleDeleteCommand(list);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                DataPortal.Execute(cmd);
            else
                cmd.DataPortal_Execute();
        }

        protected override void DataPortal_Execute()
        {

            using (var ctx = Database.GetConnectionManager())
            {
                foreach (var article in _articleViewInfoList)
                {
                    // In-use articles are skipped without any error or report, so the caller
                    // cannot tell which items were left in place.
                    if (!article.IsInUse)
                    {
                        using (var cmd = ctx.CreateCommand())
                        {
                            Queries.SQLArticle.Delete.PrepareSqlCommand(cmd);
                            cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Article_DeleteParameter.ArticleId), article.ArticleId);
                            try
                            {
                                cmd.ExecuteNonQuery();
                            }
                            catch (Exception exc)
                            {
                                // Matching is done on the message text. An error containing this
                                // code is ignored and the next article is processed. Any other
                                // error is rethrown as its innermost exception.
                                if (!exc.Message.Contains("60003"))
                                {
                                    throw exc.GetBaseException();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
