/*
 * Holds the commands for ideas: link, unlink, insert and update as stored procedures, and delete
 * and list as inline SQL.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;
    
    internal class SQLIdea
    {
        internal static SQLParams Unlink = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Idea_UnLink.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Link = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Idea_Link.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Idea_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Idea_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(@"DELETE [Idea] WHERE [Idea].[IdeaId] = @IdeaId", System.Data.CommandType.Text);

        /// <summary>
        /// Lists only base rows (IsBase = 1), ordered by Description like the article group list.
        /// </summary>
        internal static SQLParams GetList = SQLParams.Create("SELECT * FROM Idea WHERE IsBase = 1 ORDER BY [Description]", System.Data.CommandType.Text);

    }


}
