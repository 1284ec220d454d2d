/*
 * Holds the commands for relays: insert, update and read by owner, an inline delete, and stored
 * procedures that compute an article price and recalculate an article's relays.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal static class SQLRelay
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Relay_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        /// <summary>
        /// CalculatePrice runs an article price procedure, not a relay one, even though it sits
        /// with the relay commands.
        /// </summary>
        internal static SQLParams CalculatePrice = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_PriceToCalculate.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Relay_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(@"DELETE FROM [Relay] WHERE [RelayId] = @RelayId", System.Data.CommandType.Text);

        /// <summary>
        /// The owner lookup takes its procedure name from a TableEnums member that starts with an
        /// underscore rather than CSLA_.
        /// </summary>
        internal static SQLParams GetByOwner = SQLParams.Create(TableEnums.StoredProcedures._Relay_GetByOwner.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams ChangeRelays = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_CalculateRelaysOnByArticleIdChangeValueIsPercentageIsSellingRelay.ToString(), System.Data.CommandType.StoredProcedure);

        /// <summary>
        /// CalculateBuyingRelays and CalculateSellingRelays name two distinct procedures, so a
        /// caller picks the direction by choosing the field.
        /// </summary>
        internal static SQLParams CalculateBuyingRelays = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_CalculateBuyingRelaysOnSellingRelaysByArticleIdPercentage.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams CalculateSellingRelays = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Article_CalculateSellingRelaysOnBuyingRelaysByArticleIdPercentage.ToString(), System.Data.CommandType.StoredProcedure);


    }

}
