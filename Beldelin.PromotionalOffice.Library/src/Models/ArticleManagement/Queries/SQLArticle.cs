/*
 * Collects the command descriptions used to insert, update, copy and delete articles and to read
 * one article's details. Each field hands SQLParams.Create a stored procedure name, taken from a
 * TableEnums member's name through ToString, together with CommandType.StoredProcedure.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal class SQLArticle
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_Update.ToString(), System.Data.CommandType.StoredProcedure);

        /// <summary>
        /// Copy runs its own stored procedure, separate from CreateNew.
        /// </summary>
        internal static SQLParams Copy = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_Copy.ToString(), System.Data.CommandType.StoredProcedure);
        
        internal static SQLParams Delete = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_Delete.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams GetDetailsById = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_GetDetailsByArticleId.ToString(), System.Data.CommandType.StoredProcedure);



    }

}
