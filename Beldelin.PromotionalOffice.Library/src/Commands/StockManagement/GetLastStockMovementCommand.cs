/*
 * Returns the latest UpdateTime among StockRotation rows of one storage area and location that
 * have PrimaryReferenceTypeId 17 and a positive DifferenceAmount. Execute runs the command through
 * the CSLA data portal when off the server, unwrapping DataPortalException to its
 * BusinessException. On the server it calls DataPortal_Execute directly, and the value is then
 * read from _result.
 */
using System;
using Csla;
using Csla.Serialization;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Commands.StockManagement
{
    [Serializable]
    internal class GetLastStockMovementCommand : CommandBase<GetLastStockMovementCommand>
    {
        private readonly int _storageAreaId;
        private readonly int _storageLocationId;
        /// <summary>
        /// Stays null until DataPortal_Execute reads a row. Execute reads it from the command
        /// instance it holds after the call.
        /// </summary>
        private DateTime? _result;

        private GetLastStockMovementCommand(int storageAreaId, int storageLocationId)
        {
            _storageAreaId = storageAreaId;
            _storageLocationId = storageLocationId;
        }

        public static DateTime? Execute(int storageAreaId, int storageLocationId)
        {
            var command  = new GetLastStockMovementCommand(storageAreaId, storageLocationId);

            if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Server)
            {
                try
                {
                    // The returned command replaces the local one because _result is read from it.
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                command.DataPortal_Execute();
            }

            return command._result;
        }

        protected override void DataPortal_Execute()
        {
            using (var dbm = Database.GetConnectionManager())
            {
                using (var cmd = dbm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    // MAX over no matching rows still yields one row holding NULL, so the loop
                    // runs once and _result takes whatever GetSmartDate produces for a null date.
                    cmd.CommandText = @"
SELECT 
    MAX([StockRotation].[UpdateTime])
FROM 
    [StockRotation]
WHERE
    [StockRotation].[StorageAreaId] = @StorageAreaId
    AND
    [StockRotation].[StorageLocationId] = @StorageLocationId
    AND
    [StockRotation].[PrimaryReferenceTypeId]= 17
    AND
    [StockRotation].[DifferenceAmount] > 0";

                    cmd.Parameters.Add("StorageLocationId", Devart.Data.SqlServer.SqlType.Int).Value = _storageLocationId;
                    cmd.Parameters.Add("StorageAreaId", Devart.Data.SqlServer.SqlType.Int).Value = _storageAreaId;
                    
                    using (var reader = cmd.ExecuteSafeReader())
                    {
                        while (reader.Read())
                        {
                            _result = reader.GetSmartDate(0);
                        }
                    }
                }
            }
        }
    }
}
