/*
 * Calls CSLA_Stock_ToClear once for a storage location, an area, an article/color/size link id and
 * a handle value, with no quantity and no result. DataPortal_Execute binds the four fields under
 * names built from CSLA_Stock_ToClearParameter, and any database exception passes out unchanged.
 */
namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using System;
    using System.Data;
    using Csla;
    using Csla.Data;

    using Devart.Data.SqlServer;

    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.TableEnums;

    [Serializable]
    internal class StockToClearCommand : POCommandBase<StockToClearCommand>
    {
        private readonly int locationId;
        private readonly int areaId;
        private readonly long linkArticleColorSizeId;
        private readonly long handleLacs;

        /// <summary>
        /// linkArticleColorSizeId and handleLacs are adjacent long parameters, so swapped arguments
        /// compile without warning and reach the procedure under the wrong names.
        /// </summary>
        public StockToClearCommand(int locationId, int areaId, long linkArticleColorSizeId, long handleLacs)
        {
            this.locationId = locationId;
            this.areaId = areaId;
            this.linkArticleColorSizeId = linkArticleColorSizeId;
            this.handleLacs = handleLacs;
        }

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand dbCommand = cm.CreateCommand())
                {
                    dbCommand.CommandText = "CSLA_Stock_ToClear";
                    dbCommand.CommandType = CommandType.StoredProcedure;

                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ToClearParameter.locationId), this.locationId);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ToClearParameter.areaId), this.areaId);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ToClearParameter.lacsId), this.linkArticleColorSizeId);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ToClearParameter.handleLACS), this.handleLacs);

                    // The affected-row count is discarded, so the caller learns only whether the
                    // call completed or threw.
                    dbCommand.ExecuteNonQuery();
                }
            }
        }
    }
}
