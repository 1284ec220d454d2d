/*
 * Holds the insert and update stored procedure commands for article language rows; it defines no
 * read or delete command.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;
    
    internal class SQLArticleLanguage
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_ArticleLanguage_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_ArticleLanguage_Update.ToString(), System.Data.CommandType.StoredProcedure);
        
    }

}
