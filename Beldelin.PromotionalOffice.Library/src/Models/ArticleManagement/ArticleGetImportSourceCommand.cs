/*
 * Reads the import source id and external id of one article and wraps them in
 * ArticleImportDetails. Execute always sends the command through the data portal and returns
 * Result from the command instance that comes back. Result stays null when no matching row is
 * found.
 */
using System;

using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;


namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    internal class ArticleGetImportSourceCommand : POCommandBase<ArticleGetImportSourceCommand>
    {
        private readonly long articleId;
        private ArticleImportDetails result;


        private ArticleGetImportSourceCommand(long articleId)
        {
            this.articleId = articleId;
        }


        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    // An article with an empty ExternId is filtered out. A NULL ExternId is
                    // filtered out too, because the comparison with NULL is not true. In both
                    // cases Result stays null.
                    cmd.CommandText =
                        "SELECT [ImportSourceId],[ExternId] FROM [Article] WHERE [ArticleId] = @ArticleId AND ExternId != ''";

                    cmd.Parameters.Add("ArticleId", SqlType.BigInt).Value = articleId;
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            // The ordinals follow the select list: 0 is ImportSourceId, read as
                            // Int32, and 1 is ExternId, read as a string.
                            result = new ArticleImportDetails(dr.GetInt32(0), dr.GetString(1));
                        }
                    }
                }
            }
        }

        public static ArticleImportDetails Execute(long articleId)
        {
            ArticleGetImportSourceCommand cmd = DataPortal.Execute(new ArticleGetImportSourceCommand(articleId));
            return cmd.Result;
        }

        protected ArticleImportDetails Result
        {
            get { return result; }
        }
    }
}
