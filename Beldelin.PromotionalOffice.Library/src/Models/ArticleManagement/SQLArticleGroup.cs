/*
 * Holds the commands to list, create, update and delete article groups; create and update are
 * stored procedures, list and delete are inline SQL.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal static class SQLArticleGroup
    {
        /// <summary>
        /// Lists only rows with IsBase = 1, sorted by Description, so rows with any other IsBase
        /// value never appear.
        /// </summary>
        internal static SQLParams GetList = SQLParams.Create("SELECT * FROM ArticleGroup WHERE IsBase = 1 ORDER BY [Description]", System.Data.CommandType.Text);

        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_ArticleGroup_CreateNew.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_ArticleGroup_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(@"DELETE [ArticleGroup] WHERE [ArticleGroup].[ArticleGroupId] = @ArticleGroupId", System.Data.CommandType.Text);
    }
}
