/*
 * Gets a storage area for an article colour size, handle lacs and storage location by calling a
 * stored procedure whose name says it reads stock locations for the article or creates a new one.
 * DataPortal_Execute passes the three values as parameters and reads StorageAreaId from the first
 * row returned. The static Execute is the entry point: on the client it runs the command through
 * the data portal and uses the returned instance, elsewhere it runs the command in place, and in
 * both cases it returns the area id.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    internal class GetAreaOrCreateAutoAreaCommand : POCommandBase<GetAreaOrCreateAutoAreaCommand>
    {
        /// <summary>
        /// Filled by DataPortal_Execute and read by Execute after the command has run.
        /// </summary>
        private int storageAreaId;
        private readonly long linkArticleColorSizeId;
        private readonly long handleLacs;
        private readonly int storageLocationId;

        /// <summary>
        /// Private, so the command is only created and run through Execute.
        /// </summary>
        private GetAreaOrCreateAutoAreaCommand(long linkArticleColorSizeId, long handleLacs, int storageLocationId)
        {
            this.linkArticleColorSizeId = linkArticleColorSizeId;
            this.handleLacs = handleLacs;
            this.storageLocationId = storageLocationId;
        }
        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cmgr = Database.GetConnectionManager())
            {
                using (var cmd = cmgr.CreateCommand())
                {

                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    // The stored procedure name and its parameter names are built from enums, so
                    // the call depends on those names matching the database.
                    cmd.CommandText = StoredProcedures.CSLA_Stock_GetStockLocationsForArticleOrCreateNew.ToString();

                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_GetStockLocationsForArticleOrCreateNewParameter.LinkArticleColorSizeId), linkArticleColorSizeId);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_GetStockLocationsForArticleOrCreateNewParameter.HandleLACS), handleLacs);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Stock_GetStockLocationsForArticleOrCreateNewParameter.StorageLocationId), storageLocationId);

                    using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        // Only the first row is read; any further rows are ignored.
                        dr.Read();

                        StorageAreaId = dr.GetInt32(StockColumns.StorageAreaId.ToString());
                    }
                }
            }
        }

        internal int StorageAreaId
        {
            get
            {
                return storageAreaId;
            }

            set
            {
                storageAreaId = value;
            }
        }

        /// <summary>
        /// Returns the storage area id for the three inputs; the value is only available after the
        /// command has run.
        /// </summary>
        internal static int Execute(long linkArticleColorSizeId, long handleLacs, int storageLocationId)
        {
            var cmd = new GetAreaOrCreateAutoAreaCommand(linkArticleColorSizeId, handleLacs, storageLocationId);
            if (Csla.ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                // The data portal returns the command after execution, so the variable is replaced
                // to read the id from the executed instance.
                cmd = DataPortal.Execute(cmd);
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            return cmd.storageAreaId;
        }
    }
}
