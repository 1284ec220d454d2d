/*
 * Connects indent manager positions to order positions. For each order position with a nonzero
 * quantity to use, a link row is inserted, or an existing row for the same pair has its ordered
 * amount increased. The indent manager position data then gets its ordered and missing quantities
 * updated and is saved, and finally all states of the indent are refreshed. Execute sends the
 * command through the data portal on the client and runs DataPortal_Execute directly otherwise.
 */
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [System.Serializable]
    class ConnectPositionsCommand: POCommandBase<ConnectPositionsCommand>
    {
        private readonly ConnectablePositionList _positions;

        private ConnectPositionsCommand(ConnectablePositionList positions)
        {
            _positions = positions;
        }

        protected override void DataPortal_Execute()
        {
            using (var connectionManager = Database.GetConnectionManager())
            {
                using (var command = connectionManager.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // An upsert keyed by the pair of IndentManagerPositionDataId and
                    // OrderPositionId. A new row starts with received and extra amounts of 0,
                    // every unit set to the ordered unit, and no betterment id. An existing row
                    // gets the amount added and its unit overwritten. Example: an existing ordered
                    // amount of 5 plus 3 becomes 8.
                    command.CommandText = @"
IF NOT EXISTS (
    SELECT * FROM [LinkOrderPositionIndentManagementData] 
    WHERE 
            [LinkOrderPositionIndentManagementData].[IndentManagerPositionDataId] = @IndentManagerPositionDataId 
        AND
            [LinkOrderPositionIndentManagementData].[OrderPositionId] = @OrderPositionId
   )
BEGIN
    INSERT INTO [LinkOrderPositionIndentManagementData]
            (
             [LinkOrderPositionIndentManagementDataId],
             [IndentManagerPositionDataId],
             [IndentManagerBettermentDataItemId],
             [OrderPositionId],
             [OrderedQuantityAmount],
             [OrderedQuantityUnit],
             [ReceivedQuantityAmount],
             [ReceivedQuantityUnit],
             [OrderedQuantityExtraAmount],
             [OrderedQuantityExtraUnit]
            )
    VALUES
            (
             @LinkOrderPositionIndentManagementDataId, -- LinkOrderPositionIndentManagementDataId - uniqueidentifier
             @IndentManagerPositionDataId, -- IndentManagerPositionDataId - uniqueidentifier
             null, -- IndentManagerBettermentDataItemId - uniqueidentifier
             @OrderPositionId, -- OrderPositionId - bigint
             @OrderedQuantityAmount, -- OrderedQuantityAmount - bigint
             @OrderedQuantityUnit, -- OrderedQuantityUnit
             0, -- ReceivedQuantityAmount - bigint 
             @OrderedQuantityUnit, -- ReceivedQuantityUnit
             0,
             @OrderedQuantityUnit
            )
END
ELSE
BEGIN
    -- Updaten
    UPDATE [LinkOrderPositionIndentManagementData]
    SET
        [OrderedQuantityAmount] = [OrderedQuantityAmount] + @OrderedQuantityAmount,
        [OrderedQuantityUnit] = @OrderedQuantityUnit
    WHERE
            [LinkOrderPositionIndentManagementData].[IndentManagerPositionDataId] = @IndentManagerPositionDataId 
        AND
            [LinkOrderPositionIndentManagementData].[OrderPositionId] = @OrderPositionId
END";
                    foreach (var connectablePosition in _positions)
                    {
                        foreach (var orderPosition in connectablePosition.OrderPositions)
                        {
                            // An order position with nothing to use produces no link row.
                            if (orderPosition.QuantityToUse.Amount == 0)
                                continue;

                            // The same command object is reused for every row, so the previous
                            // row's parameters are cleared first.
                            command.Parameters.Clear();

                            command.Parameters.Add(
                                "IndentManagerPositionDataId",
                                Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = connectablePosition.IndentManagerPositionDataId;
                            command.Parameters.Add(
                                "OrderPositionId",
                                Devart.Data.SqlServer.SqlType.BigInt).Value = orderPosition.OrderPositionId;

                            // A fresh id is generated for each row, but it is only used when the
                            // INSERT branch runs.
                            command.Parameters.Add(
                                "LinkOrderPositionIndentManagementDataId",
                                Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = System.Guid.NewGuid();

                            // The SQL text reads @OrderedQuantityAmount and @OrderedQuantityUnit,
                            // which are expected from this call with the "OrderedQuantity" prefix;
                            // no other line here adds them.
                            QuantitySqlConverter.FillCommand(command, "OrderedQuantity", orderPosition.QuantityToUse);


                            command.ExecuteNonQuery();
                        }
                    }

                }

                // Runs after all link rows are written. Zero-quantity order positions are included
                // here but change nothing. Example: 3 used raises ordered by 3 and lowers missing
                // by 3.
                foreach (var position in _positions)
                {
                    var indentManagerPositionDataItem = IndentManagerPositionDataItem.GetById(
                        position.IndentManagerPositionDataId);
                    foreach (var connectablePositionChild in position.OrderPositions)
                    {
                        indentManagerPositionDataItem.ArticleQuantityOrdered += connectablePositionChild.QuantityToUse;
                        indentManagerPositionDataItem.ArticleQuantityMissing -= connectablePositionChild.QuantityToUse;
                    }

                    indentManagerPositionDataItem.Save();

                }
            }
            // Called once for the list's IndentId, after the connection manager's using block has
            // ended.
            Indent.RefreshAllStatesFromIndent(_positions.IndentId);
        }

        /// <summary>
        /// On the client, a DataPortalException is unwrapped and only its business exception is
        /// rethrown; elsewhere DataPortal_Execute runs in-process.
        /// </summary>
        public static void Execute(ConnectablePositionList positions)
        {
            var cmd = new ConnectPositionsCommand(positions);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }
        }
    }
}
