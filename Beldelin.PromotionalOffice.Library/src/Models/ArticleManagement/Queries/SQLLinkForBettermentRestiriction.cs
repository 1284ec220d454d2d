/*
 * Holds the commands for betterment restriction links and the position restrictions attached to
 * them. Insert, update and the two list reads call stored procedures; both deletes are inline SQL
 * text.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;
    
    internal class SQLLinkForBettermentRestiriction
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkForBettermentRestriction_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkForBettermentRestriction_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(@"DELETE FROM [LinkForBettermentRestriction] WHERE [LinkForBettermentRestrictionId] = @LinkForBettermentRestrictionId;DELETE FROM [LinkForPositionRestriction] WHERE [LinkForBettermentRestrictionId] = @LinkForBettermentRestrictionId", System.Data.CommandType.Text);

        /// <summary>
        /// Removes a single position restriction by its own id and leaves its betterment
        /// restriction in place.
        /// </summary>
        internal static SQLParams DeletePositionRestriction = SQLParams.Create(@"DELETE FROM [LinkForPositionRestriction] WHERE [LinkForPositionRestrictionId] = @LinkForPositionRestrictionId", System.Data.CommandType.Text);
        internal static SQLParams GetListByArticleId = SQLParams.Create(TableEnums.StoredProcedures.CSLA_GetLinkForBettermentRestrictionByArticleId.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams GetListByArticleIdBettermendId = SQLParams.Create(TableEnums.StoredProcedures.CSLA_GetLinkForBettermentRestrictionByArticleIdAndBettermendId.ToString(), System.Data.CommandType.StoredProcedure);



    }

}
