/*
 * Collects, for one indent, the indent positions that still need goods, together with the open
 * supplier order positions they could be connected to. DataPortal_Execute loads the indent and
 * walks its positions. For each qualifying position it queries, by article colour/size, for open
 * order positions that are not direct dispatch and still have unlinked quantity. Each row becomes
 * a ConnectablePositionChild under a ConnectablePosition in the result list. Execute creates the
 * command, runs it in-process on the logical server or through the CSLA data portal from a client,
 * and returns the filled list.
 */
using System;
using System.Data;
using System.IO;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using TableEnums = Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    internal class GetConnectablePositionsCommand : CommandBase<GetConnectablePositionsCommand>
    {
        /// <summary>
        /// The indent whose positions are examined. It is set only by the private constructor, so
        /// instances come from Execute.
        /// </summary>
        private readonly long _indentId;
        /// <summary>
        /// Filled by DataPortal_Execute. Execute reads it from the command object that
        /// DataPortal.Execute returns, not from the instance it built.
        /// </summary>
        private ConnectablePositionList _result;

        private GetConnectablePositionsCommand(long indentId)
        {
            _indentId = indentId;
        }

        protected override void DataPortal_Execute()
        {

            _result = new ConnectablePositionList();
            _result.IndentId = _indentId;
            var indent = Indent.GetByPrimaryIdOnServer(_indentId);

            // An indent that has a successor aborts the whole run with this message key before any
            // position is added.
            if (indent.HasSuccessor)
            {
                throw new InvalidDataException("CanNotCreateOrderForNonActualIndent");
            }

            foreach (var openPosition in indent.IndentPositions)
            {
                // Expense, direct-dispatch and production-article positions are never offered for
                // connection.
                if (!(openPosition.IsExpense || openPosition.DirectDispatch || openPosition.IsProductionArticle))
                {

                    var data = indent.Manager.GetPostionData(openPosition.IndentPositionId);
                    var missing = data.ArticleQuantityMissing;
                    // A position qualifies if its missing quantity is positive, or if a customer
                    // still has to be appointed and the position is not held out for a customer.
                    // For example, missing 0 with CustomerToAppoint true and ToHoldOutForCustomer
                    // false still qualifies.
                    if (missing.Amount > 0 || (openPosition.CustomerToAppoint && !openPosition.ToHoldOutForCustomer))
                    {

                        // Rows for this position are gathered first, so a ConnectablePosition is
                        // created only when at least one order position matches.
                        var sqlResult = new ConnectablePositionChildList();

                        using (var cm = Database.GetConnectionManager())
                        using (var cmd = cm.CreateCommand())
                        {
                            cmd.CommandType = CommandType.Text;
                            // Free quantity is ordered minus delivered minus all quantities
                            // already linked to indents, both normal and extra, with COALESCE
                            // turning no links into 0. For example, ordered 100, delivered 20, and
                            // linked 30 plus 5 extra gives 45. The LEFT JOIN with GROUP BY yields
                            // one row per order position. HAVING keeps rows whose ordered quantity
                            // minus the linked quantities is positive, without subtracting the
                            // delivered quantity.
                            cmd.CommandText = 
						        @"
SELECT 
    [Order].[OrderNumber],
    [OrderPosition].[OrderPositionId],
    [OrderPosition].[OrderedQuantityAmount],
    [OrderPosition].[OrderedQuantityUnit],
    [OrderPosition].[OrderedQuantityAmount] - [OrderPosition].[DeliveredQuantityAmount] - COALESCE(SUM([LinkOrderPositionIndentManagementData].[OrderedQuantityAmount]), 0) - COALESCE(SUM([LinkOrderPositionIndentManagementData].[OrderedQuantityExtraAmount]), 0) AS FreeQuantityAmount,
    [OrderPosition].[OrderedQuantityUnit] AS FreeQuantityUnit,
    [Order].[SupplierDate],
    [Order].[WishDeliveryDate],
    [Order].[ClosingDate],
    [Order].[SendingOutDate],
    [Order].[IncomingDate]
FROM 
    [OrderPosition] INNER JOIN [Order] ON [OrderPosition].[OrderId] = [Order].[OrderId]
    LEFT OUTER JOIN
        [LinkOrderPositionIndentManagementData]
            ON 
                [OrderPosition].[OrderPositionId] = [LinkOrderPositionIndentManagementData].[OrderPositionId]
WHERE
        [OrderPosition].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [Order].[IsComplete] = 0
    AND
        [Order].[isChanceled] = 0
    AND
        [OrderPosition].[OrderedQuantityAmount] > [OrderPosition].[DeliveredQuantityAmount]
    AND
        [Order].[isDirectDispatch] = 0
GROUP BY
    [Order].[OrderNumber],
    [OrderPosition].[OrderedQuantityAmount],
    [OrderPosition].[OrderedQuantityUnit],
    [OrderPosition].[OrderPositionId],
    [OrderPosition].[DeliveredQuantityAmount],
    [Order].[ClosingDate],
    [Order].[IncomingDate],
    [Order].[SendingOutDate],
    [Order].[SupplierDate],
    [Order].[WishDeliveryDate]
HAVING
    [OrderPosition].[OrderedQuantityAmount] - COALESCE(SUM([LinkOrderPositionIndentManagementData].[OrderedQuantityAmount]), 0) - COALESCE(SUM([LinkOrderPositionIndentManagementData].[OrderedQuantityExtraAmount]), 0) > 0";

                            // The only parameter: it matches order positions for the same article
                            // colour/size as the indent position.
                            cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.OrderPositionColumns.LinkArticleColorSizeId), openPosition.LinkArticleColorSizeId);

                            using (var reader = new SafeDataReader(cmd.ExecuteReader()))
                            {
                                // The column indexes below follow the order of the SELECT list, so
                                // reordering the query's columns means changing these reads.
                                while (reader.Read())
                                {
                                    var child = new ConnectablePositionChild();
                                    child.OrderNumber = reader.GetString(0);
                                    child.OrderPositionId = reader.GetInt64(1);
                                    child.OrderedAmount = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 2, 3);
                                    child.FreeAmount = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 4, 5);
                                    // Both usage quantities start as zero values created from the
                                    // ordered amount.
                                    child.QuantityToUse = child.OrderedAmount.CreateZero();
                                    child.QuantityToUseInAllConnections = child.OrderedAmount.CreateZero();

                                    child.SupplierDate = reader.GetSmartDate(6);
                                    child.WishDeliveryDate = reader.GetSmartDate(7);
                                    child.ClosingDate = reader.GetSmartDate(8);
                                    child.SendingOutDate = reader.GetSmartDate(9);
                                    child.IncomingDate = reader.GetSmartDate(10);

                                    child.MarkAsOld();
                                    sqlResult.Add(child);
                                }
                            }
                        }

                        if (sqlResult.Count > 0)
                        {
                            var connectablePosition = ConnectablePosition.Create();
                            connectablePosition.ArticleName = openPosition.ArticleName;
                            connectablePosition.ArticleNumber = openPosition.ArticleNumber;
                            connectablePosition.IndentManagerPositionDataId = data.IndentManagerPositionDataId;
                            // NeededQuantity takes the missing quantity even when it is zero. That
                            // happens for positions that qualified only through customer
                            // appointment.
                            connectablePosition.NeededQuantity = missing;
                            connectablePosition.QuantityUsedForThisPosition = missing.CreateZero();

                            // Determine the QuantityFreeOnStorage
                            var articleDialogObject = ArticleInfoDialogItem.GetByArticleId(openPosition.ArticleId, false);
                            var colorSie = articleDialogObject.ColorSizeList.GetItem(openPosition.LinkArticleColorSizeId);
                            // Free storage quantity comes from the indent's own storage location.
                            // When that location has no entry, QuantityFreeOnStorage keeps its
                            // default.
                            var storageLocation = colorSie.StorageLocationList.GetItem(indent.StorageLocationId);
                            if (storageLocation != null)
                            {
                                connectablePosition.QuantityFreeOnStorage = storageLocation.AmountFreeToUse;
                            }
                            

                            connectablePosition.MarkAsOld();

                            foreach (var child in sqlResult)
	                        {
		                        connectablePosition.OrderPositions.Add(child);
	                        }

                            _result.Add(connectablePosition);
                        }

                    }
                }

            }
            
        }


        /// <summary>
        /// Calls DataPortal_Execute directly when already on the logical server, otherwise sends
        /// the command through the data portal. A DataPortalException from the portal is unwrapped,
        /// so callers receive the business exception, such as the InvalidDataException for an
        /// indent with a successor.
        /// </summary>
        public static ConnectablePositionList Execute(long indentId)
        {
            var command = new GetConnectablePositionsCommand(indentId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Server)
            {
                command.DataPortal_Execute();
            }
            else
            {
                try
                {
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException e)
                {
                    throw e.BusinessException;
                }
            }
            return command._result;
        }


    }
}
