/*
 * Holds the stored procedure commands for linking sub-articles to an article: insert, update,
 * delete, and reading the sub-articles of one article.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;
    
    internal class SQLLinkArticleSubArticle
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkArticleSubArticle_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkArticleSubArticle_Update.ToString(), System.Data.CommandType.StoredProcedure);

        /// <summary>
        /// Delete calls the sub-article delete procedure, not one named for the link table.
        /// </summary>
        internal static SQLParams Delete = SQLParams.Create(TableEnums.StoredProcedures.CSLA_SubArticle_Delete.ToString(), System.Data.CommandType.StoredProcedure);

        /// <summary>
        /// Same procedure as SQLSubArticle.GetByArticleId.
        /// </summary>
        internal static SQLParams GetSubArticleByArticleId = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_GetSubArticleByArticleId.ToString(), System.Data.CommandType.StoredProcedure);


    }

}
