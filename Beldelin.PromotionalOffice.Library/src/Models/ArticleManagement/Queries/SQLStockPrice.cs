/*
 * Holds the commands to insert a stock price through a stored procedure and to read the stock
 * prices for one LacsId.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal static class SQLStockPrice
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_StockPrice_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams GetByLacsId = SQLParams.Create("SELECT * FROM [StockPrice]WHERE [LacsId] = @LacsId", System.Data.CommandType.Text);
    }
}
