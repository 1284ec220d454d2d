/*
 * Holds the quantity unit commands; QuantityUnitList.DataPortal_Fetch runs GetList, insert and
 * update are stored procedures, and delete is inline SQL matching @QuantityUnitId.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal static class SQLQuantityUnit
    {
        /// <summary>
        /// Reads all rows with no filter and no ordering, so the list shows units in whatever order
        /// the database returns them.
        /// </summary>
        internal static SQLParams GetList = SQLParams.Create("SELECT * FROM QuantityUnit", System.Data.CommandType.Text);

        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_QuantityUnit_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_QuantityUnit_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(@"DELETE FROM [QuantityUnit] WHERE [QuantityUnitId] = @QuantityUnitId", System.Data.CommandType.Text);
    }
}
