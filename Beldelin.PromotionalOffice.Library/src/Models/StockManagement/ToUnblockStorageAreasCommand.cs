/*
 * Runs a SQL command set up by SQLToUnblockStorageAreas.ToUnblock through the CSLA data portal,
 * passing a single time parameter and returning no data. The time defaults to the moment the
 * command object is constructed. A constructor argument or the Time setter can replace it before
 * execution.
 */
namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using System;
    using Csla;
    using Csla.Data;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.Models.StockManagement;
    using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.TableEnums;
    using Beldelin.PromotionalOffice.DataLayer;

    [Serializable]
    internal class ToUnblockStorageAreasCommand : POCommandBase<ToUnblockStorageAreasCommand>
    {
        private DateTime time;

        public DateTime Time
        {
            get
            {
                return this.time;
            }

            set
            {
                this.time = value;
            }
        }

        internal ToUnblockStorageAreasCommand()
        {
            // DateTime.Now is local time, so the value sent depends on the time zone of the
            // machine that builds the command.
            this.time = DateTime.Now;
        }

        internal ToUnblockStorageAreasCommand(int storageLocationId)
        {
            this.time = DateTime.Now;
        }

        internal ToUnblockStorageAreasCommand(int storageLocationId, DateTime time)
        {
            this.time = time;
        }

        protected override void DataPortal_Execute()
        {
            using (var ctm = Database.GetConnectionManager())
            {
                using (var cmd = ctm.CreateCommand())
                {
                    SQLToUnblockStorageAreas.ToUnblock.PrepareSqlCommand(cmd);
                    // The parameter name comes from SQLParams for
                    // CSLA_StorageAreaToUnblockParameter.Time, so it must match the name used in
                    // the statement that ToUnblock prepares.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageAreaToUnblockParameter.Time), this.time);
                    try
                    {
                        // The affected-row count that ExecuteNonQuery returns is discarded.
                        cmd.ExecuteNonQuery();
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
