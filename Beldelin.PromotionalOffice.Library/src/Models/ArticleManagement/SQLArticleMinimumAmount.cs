/*
 * Holds the insert, update and delete commands for article minimum amounts, all three as stored
 * procedures named after TableEnums members.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;
    
    internal class SQLArticleMinimumAmount
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_ArticleMinimumAmount_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_ArticleMinimumAmount_Update.ToString(), System.Data.CommandType.StoredProcedure);

        /// <summary>
        /// Delete is a stored procedure here, unlike the inline DELETE statements used for groups,
        /// duties or quantity units.
        /// </summary>
        internal static SQLParams Delete = SQLParams.Create(TableEnums.StoredProcedures.CSLA_ArticleMinimumAmount_delete.ToString(), System.Data.CommandType.StoredProcedure);

        
    }

}
