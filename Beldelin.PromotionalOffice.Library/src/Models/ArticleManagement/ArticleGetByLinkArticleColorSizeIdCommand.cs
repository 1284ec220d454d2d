/*
 * Finds the article behind one LinkArticleColorSize row and loads it. DataPortal_Execute reads the
 * row by its id with a text query and takes its ArticleId. After the connection is closed, it
 * loads the full Article in the current user's language. Result stays null until
 * DataPortal_Execute has run.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Database = Beldelin.PromotionalOffice.DataLayer.Database;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    internal class ArticleGetByLinkArticleColorSizeIdCommand : POCommandBase<ArticleGetByLinkArticleColorSizeIdCommand>
    {
        private readonly long linkArticleColorSizeId;
        private Article result;

        internal Article Result
        {
            get { return result; }
        }

        protected override void DataPortal_Execute()
        {
            long articleId;
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "SELECT * FROM [LinkArticleColorSize] WHERE [LinkArticleColorSizeId] = @param";
                    cmd.Parameters.AddWithValue("@param", linkArticleColorSizeId);
                    using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        // The return value of Read is not checked. The next line therefore assumes
                        // a matching row exists; with no row, reading the column fails instead of
                        // producing a null result.
                        dr.Read();
                        articleId = dr.GetInt64("ArticleId");
                    }
                }
            }
            // The article is loaded after both using blocks have ended, so this load does not
            // reuse the connection that ran the query. The user's culture, for example "de", is
            // converted to Language through the explicit cast.
            result = Article.GetArticle(
                articleId,
                (Language)PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName);
        }

        internal ArticleGetByLinkArticleColorSizeIdCommand(long linkArticleColorSizeId)
        {
            this.linkArticleColorSizeId = linkArticleColorSizeId;
        }
    }
}
