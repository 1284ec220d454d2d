/*
 * Calls CSLA_Stock_ToReserve once with a storage location, an area, an article/color/size link id
 * and a handle value. It takes the same four inputs as StockToClearCommand, but this class is
 * public and derives directly from CSLA's CommandBase. DataPortal_Execute binds the fields by
 * names from CSLA_Stock_ToReserveParameter and returns no value. The class also overrides the data
 * portal's exception hook.
 */
namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using System;
    using System.Data;
    using System.IO;
    using Csla;
    using Csla.Data;
    using Devart.Data.SqlServer;

    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.TableEnums;

    [Serializable]
    public class StockToReserveCommand : CommandBase<StockToReserveCommand>
    {
        private readonly int locationId;
        private readonly int areaId;
        private readonly long linkArticleColorSizeId;
        private readonly long handleLacs;

        /// <summary>
        /// linkArticleColorSizeId and handleLacs are adjacent long parameters, so swapping them
        /// compiles silently and sends each value under the other's name.
        /// </summary>
        public StockToReserveCommand(int locationId, int areaId, long linkArticleColorSizeId, long handleLacs)
        {
            this.locationId = locationId;
            this.areaId = areaId;
            this.linkArticleColorSizeId = linkArticleColorSizeId;
            this.handleLacs = handleLacs;
        }

        protected override void DataPortal_OnDataPortalException(DataPortalEventArgs e, Exception ex)
        {
            using (var sw = File.CreateText(@".\test.txt"))
            {
                sw.Write(e.ToString());
                sw.WriteLine(ex);
            }
            
            throw ex;
        }

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand dbCommand = cm.CreateCommand())
                {
                    dbCommand.CommandText = "CSLA_Stock_ToReserve";
                    dbCommand.CommandType = CommandType.StoredProcedure;
                    // Each name comes from SQLParams.CreateParamString with a
                    // CSLA_Stock_ToReserveParameter member and must match the procedure's declared
                    // parameters.
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ToReserveParameter.locationId), this.locationId);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ToReserveParameter.areaId), this.areaId);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ToReserveParameter.lacsId), this.linkArticleColorSizeId);
                    // In this enum the handle member is spelled HandleLACS, which differs from the
                    // handleLACS member used by the clear and switching parameter enums.
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_ToReserveParameter.HandleLACS), this.handleLacs);

                    try
                    {
                        // The affected-row count is not used; success is signalled only by the
                        // call returning without an exception.
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (Csla.Server.DataPortalException ex)
                    {
                        throw ex.GetBaseException();
                    }
                }
            }
        }
    }
}
