/*
 * Holds the commands for positions as static fields: stored procedures for listing, inserting and
 * deleting, plus an inline text statement for updates.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries
{
    class SQLBettermentPosition
    {
        public SQLBettermentPosition()
        {
        }
        internal static SQLParams GetList = SQLParams.Create(StoredProcedures.CSLA_Position_GetList.ToString(),CommandType.StoredProcedure);

        internal static SQLParams CreateNew = SQLParams.Create((StoredProcedures.CSLA_Position_Insert).ToString(), CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create((StoredProcedures.CSLA_Position_Delete).ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// This update writes only IsActive for one PositionId, so no other column of a position is
        /// changed by this command.
        /// </summary>
        internal static SQLParams Update = SQLParams.Create(@"UPDATE [Position] SET [IsActive] = @IsActive WHERE [PositionId] = @PositionId", CommandType.Text);
    }
}
