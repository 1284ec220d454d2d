/*
 * Describes the stored procedure for inserting a link between an indent position and an order
 * position. CreateNew is built once, when the class is first used.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using System.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement.Queries
{
    class SQLLinkIndentPositionOrderPosition
    {
        #region CreateNew

        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_LinkIndentPositionOrderPosition_Insert.ToString(), CommandType.StoredProcedure);

        #endregion
    }
}
