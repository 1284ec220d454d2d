/*
 * Holds one stored procedure command that reads the sub-articles of an article, the same procedure
 * SQLLinkArticleSubArticle uses.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal class SQLSubArticle
    {
        internal static SQLParams GetByArticleId = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_GetSubArticleByArticleId.ToString(), System.Data.CommandType.StoredProcedure);
      
    }

}
