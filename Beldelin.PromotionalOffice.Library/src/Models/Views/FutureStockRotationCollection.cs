/*
 * Loads, for one article color/size link id, the open quantities that will still change stock:
 * order positions not yet fully delivered and customer indent positions that still need goods, or,
 * in the reservation variant, only indent positions holding a reservation. A nested criteria
 * object carries the id and a flag, and the two static getters hand it to the CSLA data portal,
 * which calls DataPortal_Fetch. That method picks one of two SQL batches by the flag and turns
 * each row into an item through either CreateFromOrder or CreateFromIndent.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.Views {
    /// <summary>
    /// Serializable so the CSLA data portal can move the finished list between client and server.
    /// </summary>
    [Serializable]
    public class FutureStockRotationCollection : ReadOnlyListBase<FutureStockRotationCollection, FutureStockRotationItem> {
        /// <summary>
        /// Criteria object for DataPortal_Fetch; the two factories are the only way to set its
        /// properties, so the flag always matches the getter that was called.
        /// </summary>
        [Serializable]
        protected class FutureStockRotationCollectionGetListParameter {
            public static FutureStockRotationCollectionGetListParameter Create(long linkArticleColorSizeId) {
                return new FutureStockRotationCollectionGetListParameter { LinkArticleColorSizeId = linkArticleColorSizeId, OnyReservationData = false };
            }

            public static FutureStockRotationCollectionGetListParameter CreateForReservation(long linkArticleColorSizeId) {
                return new FutureStockRotationCollectionGetListParameter { LinkArticleColorSizeId = linkArticleColorSizeId, OnyReservationData = true };
            }

            /// <summary>
            /// True selects the single reservation query; false selects the two-result batch of
            /// order and indent positions.
            /// </summary>
            public bool OnyReservationData { get; private set; }

            public long LinkArticleColorSizeId { get; private set; }
        }

        #region Constructor
        /// <summary>
        /// Private so that instances come only from the static getters through the data portal.
        /// </summary>
        private FutureStockRotationCollection() { }
        #endregion

        #region CSLA-Datenportalmethoden
        /// <summary>
        /// Chosen by the data portal because its argument type matches the criteria object; it
        /// opens a connection, runs the query, and fills the list while holding that connection.
        /// </summary>
        protected void DataPortal_Fetch(FutureStockRotationCollectionGetListParameter parameter) {
            using (var connectionManager = Database.GetConnectionManager()) {
                SafeDataReader safeDataReader;
                using(var command = connectionManager.CreateCommand()) {
                    // Reservation query: only indent positions of open indents with a non-zero
                    // reserved amount. Because the WHERE clause tests columns of left-joined
                    // tables, rows without an Indent or without IndentManagerPositionData drop
                    // out, since NULL never equals 0 or passes != 0.
                    if (parameter.OnyReservationData) {
                        command.CommandText = @"
-- Auslesen der Auftragspositionen mit Reservierungen
SELECT 
    [IndentManagerPositionData].[ArticleQuantityReservatedAmount] AS OpenQuantityAmount,
    [IndentManagerPositionData].[ArticleQuantityReservatedUnit] AS OpenQuantityUnit,
    [Indent].[IndentNumber],
    [Indent].[CustomerName],
    [Indent].[DebitorNumber],
    [IndentPosition].[EarlyDeliveryDate],
    [IndentPosition].[SellingPricePosition],
    [IndentPosition].[SellingPriceBaseQuantityAmount],
    [IndentPosition].[SellingPriceBaseQuantityUnit],
    [IndentAssignedCustomEvent].[Name] AS AssignedEventName,
    [IndentPosition].[HaveBetterment],
    [IndentCategories].[Show] AS IndentCategorie,
    [IndentPosition].[StockType],
    [Indent].[StorageLocationId],
    [Indent].[IndentId]
FROM 
    [IndentPosition]
        LEFT OUTER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
            LEFT OUTER JOIN [IndentAssignedCustomEvent]
                ON
                        [Indent].[IndentId] = [IndentAssignedCustomEvent].[IndentId]
                    AND
                        [IndentAssignedCustomEvent].[IsCurrent] = 1
                    AND
                        [IndentAssignedCustomEvent].[IsComplete] = 0
            LEFT OUTER JOIN [IndentCategories] ON [Indent].[IndentCategoriesId] = [IndentCategories].[IndentCategoriesId]
    LEFT OUTER JOIN [IndentManagerPositionData] ON [IndentPosition].[IndentPositionId] = [IndentManagerPositionData].[IndentPositionId]
WHERE
        [IndentPosition].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [Indent].[IsClosed] = 0
    AND
		[IndentManagerPositionData].[ArticleQuantityReservatedAmount] != 0";
                    } else {
                        // Batch of two SELECTs read in order further down. The first returns open
                        // order quantities, for example ordered 100 and delivered 60 gives 40 and
                        // is kept, while 100 delivered gives 0 and is dropped; positions flagged
                        // with betterment are left out. The second returns indent positions whose
                        // missing plus ordered amount is not zero.
                        command.CommandText = @"
-- Auslesen der Bestellpositionen, die noch reinkommen
SELECT 
    [OrderPosition].[OrderedQuantityAmount] - [OrderPosition].[DeliveredQuantityAmount] AS OpenQuantityAmount,
    [OrderPosition].[OrderedQuantityUnit] AS OpenQuantityUnit,
    [Order].[OrderNumber],
    [OrderDeliveryNoteAddress].[PostAddressCompanyName],
    [Order].[SupplierCreditorNumber],
    [OrderPosition].[LatestDeliveryDate],
    [OrderPosition].[BuyingPriceTotal],
    [OrderPosition].[BuyingPriceBaseQuantityAmount],
    [OrderPosition].[BuyingPriceBaseQuantityUnit],
    [OrderState].[OrderStateText],
    [OrderState].[OrderStateColor],
    [OrderPosition].[ContainsBetterment],
    [Order].[OwnOrderNumber],
    [Order].[IsStockOrder],
    [Order].[StorageLocationId],
    [Order].[OrderId]
FROM 
    [OrderPosition] 
        LEFT OUTER JOIN [Order] ON [OrderPosition].[OrderId] = [Order].[OrderId]
            LEFT OUTER JOIN [OrderDeliveryNoteAddress] ON [Order].[OrderId] = [OrderDeliveryNoteAddress].[OwnerId] AND [OrderDeliveryNoteAddress].[OwnerType] = 7
            LEFT OUTER JOIN [LinkOrderOrderState] ON [Order].[OrderId] = [LinkOrderOrderState].[OrderId]
                LEFT OUTER JOIN [OrderState] ON [LinkOrderOrderState].[OrderStateId] = [OrderState].[OrderStateId]
WHERE 
        [OrderPosition].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [Order].[IsComplete] = 0
    AND
        [OrderPosition].[OrderedQuantityAmount] - [OrderPosition].[DeliveredQuantityAmount] > 0
    AND
        [OrderPosition].[ContainsBetterment] = 0

-- Auslesen der Auftragspositionen
SELECT 
    [IndentManagerPositionData].[ArticleQuantityMissingAmount] + [IndentManagerPositionData].[ArticleQuantityOrderedAmount] AS OpenQuantityAmount,
    [IndentManagerPositionData].[ArticleQuantityMissingUnit] AS OpenQuantityUnit,
    [Indent].[IndentNumber],
    [Indent].[CustomerName],
    [Indent].[DebitorNumber],
    [IndentPosition].[EarlyDeliveryDate],
    [IndentPosition].[SellingPricePosition],
    [IndentPosition].[SellingPriceBaseQuantityAmount],
    [IndentPosition].[SellingPriceBaseQuantityUnit],
    [IndentAssignedCustomEvent].[Name] AS AssignedEventName,
    [IndentPosition].[HaveBetterment],
    [IndentCategories].[Show] AS IndentCategorie,
    [IndentPosition].[StockType],
    [Indent].[StorageLocationId],
    [Indent].[IndentId]
FROM 
    [IndentPosition]
        LEFT OUTER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
            LEFT OUTER JOIN [IndentAssignedCustomEvent]
                ON
                        [Indent].[IndentId] = [IndentAssignedCustomEvent].[IndentId]
                    AND
                        [IndentAssignedCustomEvent].[IsCurrent] = 1
                    AND
                        [IndentAssignedCustomEvent].[IsComplete] = 0
            LEFT OUTER JOIN [IndentCategories] ON [Indent].[IndentCategoriesId] = [IndentCategories].[IndentCategoriesId]
    LEFT OUTER JOIN [IndentManagerPositionData] ON [IndentPosition].[IndentPositionId] = [IndentManagerPositionData].[IndentPositionId]
WHERE
        [IndentPosition].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [Indent].[IsClosed] = 0
    AND
		[IndentManagerPositionData].[ArticleQuantityMissingAmount] + [IndentManagerPositionData].[ArticleQuantityOrderedAmount] != 0";
                    }
                    // The one id value feeds the @LinkArticleColorSizeId placeholder in every
                    // SELECT of the chosen batch.
                    command.Parameters.Add("linkArticleColorSizeId", SqlType.BigInt).Value = parameter.LinkArticleColorSizeId;

                    safeDataReader = command.ExecuteSafeReader();
                }
                // ReadOnlyListBase rejects Add while IsReadOnly is true, so the flag is lifted
                // only for loading and set back at the end.
                IsReadOnly = false;
                if (parameter.OnyReservationData) {
                    while (safeDataReader.Read()) {
                        Add(FutureStockRotationItem.CreateFromIndent(safeDataReader));
                    }
                } else {
                    // Order rows come first in the list, then indent rows, following the order of
                    // the SELECTs.
                    while (safeDataReader.Read()) {
                        Add(FutureStockRotationItem.CreateFromOrder(safeDataReader));
                    }
                    // wechsel result
                    safeDataReader.NextResult();
                    while (safeDataReader.Read()) {
                        Add(FutureStockRotationItem.CreateFromIndent(safeDataReader));
                    }
                }
                IsReadOnly = true;
            }
        }
        #endregion

        /// <summary>
        /// Returns incoming order positions followed by indent positions still lacking goods for
        /// the given id; an id with no matches yields an empty list.
        /// </summary>
        public static FutureStockRotationCollection GetListByLacsId(long linkArticleColorSizeId) {
            return DataPortal.Fetch<FutureStockRotationCollection>(FutureStockRotationCollectionGetListParameter.Create(linkArticleColorSizeId));
        }

        /// <summary>
        /// Returns only indent positions with a reserved quantity for the given id, each built
        /// through CreateFromIndent.
        /// </summary>
        public static FutureStockRotationCollection GetReservationListByLacsId(long linkArticleColorSizeId) {
            return DataPortal.Fetch<FutureStockRotationCollection>(FutureStockRotationCollectionGetListParameter.CreateForReservation(linkArticleColorSizeId));
        }
    }
}
