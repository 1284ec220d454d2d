/*
 * Holds the commands for duties: listing base rows, inserting, updating and deleting, and linking
 * or unlinking a duty through stored procedures of their own. Delete is inline SQL that matches
 * @DutyId.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal static class SQLDuty
    {
        /// <summary>
        /// Only rows with IsBase = 1 are listed, and with no ORDER BY the row order is left to the
        /// database.
        /// </summary>
        internal static SQLParams GetList = SQLParams.Create("SELECT * FROM Duty WHERE IsBase = 1", System.Data.CommandType.Text);

        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Duty_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Duty_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Unlink = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Duty_UnLink.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Link = SQLParams.Create(TableEnums.StoredProcedures.CSLA_Duty_Link.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(@"DELETE [Duty] WHERE [Duty].[DutyId] = @DutyId", System.Data.CommandType.Text);
    }
}
