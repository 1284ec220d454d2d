/*
 * Calls the stored procedure CSLA_Stock_ArticleSwitching once with a storage location, an old and
 * a new area id, an article/color/size link id, a quantity and a handle value. The constructor
 * stores these values, and DataPortal_Execute binds them on a connection from
 * Database.GetConnectionManager; the command returns nothing. There is no try block, so any
 * database exception leaves DataPortal_Execute unchanged.
 */
namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using System;
    using System.Data;
    using Csla;
    using Csla.Data;

    using Devart.Data.SqlServer;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.TableEnums;

    [Serializable]
    internal class StockArticleSwitchingCommand : POCommandBase<StockArticleSwitchingCommand>
    {
        private readonly int locationId;
        private readonly int oldAreaId;
        private readonly int newAreaId;
        private readonly Quantity amount;
        private readonly long linkArticleColorSizeId;
        private readonly long handleLacs;

        /// <summary>
        /// Watch the argument order: linkArticleColorSizeId comes before amount, and handleLacs
        /// comes last. Both ids are long, so passing them in swapped order compiles silently and
        /// the procedure receives them under the wrong names.
        /// </summary>
        public StockArticleSwitchingCommand(int locationId, int oldAreaId, int newAreaId, long linkArticleColorSizeId, Quantity amount, long handleLacs)
        {
            this.locationId = locationId;
            this.oldAreaId = oldAreaId;
            this.newAreaId = newAreaId;
            this.linkArticleColorSizeId = linkArticleColorSizeId;
            this.amount = amount;
            this.handleLacs = handleLacs;
        }

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand dbCommand = cm.CreateCommand())
                {
                    dbCommand.CommandText = "CSLA_Stock_ArticleSwitching";
                    dbCommand.CommandType = CommandType.StoredProcedure;

                    // Names come from CSLA_Stock_ArticleSwitchingParameter through
                    // SQLParams.CreateParamString and must match the procedure's parameters. The
                    // link id is bound under the enum member lacsId.
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ArticleSwitchingParameter.locationId), this.locationId);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ArticleSwitchingParameter.oldAreaId), this.oldAreaId);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ArticleSwitchingParameter.newAreaId), this.newAreaId);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ArticleSwitchingParameter.lacsId), this.linkArticleColorSizeId);
                    // Here the quantity is bound by QuantitySqlConverter under the literal base
                    // name quantity, not through an enum member.
                    QuantitySqlConverter.FillCommand(dbCommand, "quantity", this.amount);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ArticleSwitchingParameter.handleLACS), this.handleLacs);

                    dbCommand.ExecuteNonQuery();
                }
            }
        }
    }
}
