/*
 * Holds the commands for sales taxes: link, unlink, insert and update as stored procedures, and
 * delete and list as inline SQL.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;
    
    internal class SQLSaleTax
    {
        internal static SQLParams Unlink = SQLParams.Create(TableEnums.StoredProcedures.CSLA_SaleTax_UnLink.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Link = SQLParams.Create(TableEnums.StoredProcedures.CSLA_SaleTax_Link.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_SaleTax_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_SaleTax_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(@"DELETE [SaleTax] WHERE SaleTaxId = @SaleTaxId", System.Data.CommandType.Text);

        /// <summary>
        /// Lists base taxes with an extra UsageCount column, a correlated count of LinkSaleTax rows
        /// whose SourceId equals the tax id. A tax referenced by three link rows gets 3, and an
        /// unreferenced one gets 0.
        /// </summary>
        internal static SQLParams GetList = SQLParams.Create(@"SELECT *, (SELECT COUNT(*) FROM [LinkSaleTax] WHERE [LinkSaleTax].[SourceId] = [SaleTax].[SaleTaxId]) AS UsageCount FROM [SaleTax] where IsBase = 1", System.Data.CommandType.Text);


    }

}
