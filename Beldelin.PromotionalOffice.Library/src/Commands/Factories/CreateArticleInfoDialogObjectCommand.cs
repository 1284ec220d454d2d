/*
 * Builds the full ArticleInfoDialogItem for one article. It holds the article's texts, prices and
 * quantities, its colour-size combinations without betterment, and, under each combination, the
 * storage locations with stock, reservations and optionally open order positions.
 * DataPortal_Execute fills the header fields and ColorSizeList first. ParseStock,
 * ParseReservations and ParseOrders then each open their own connection and attach rows to those
 * entries by LinkArticleColorSizeId. ParseStock must run first because it returns the storage
 * location selection list that the other two use for location names. Each step creates a location
 * entry under a combination only when GetItem finds none there yet.
 */
using System;
using System.Collections.Generic;
using Devart.Data.SqlServer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.SelectionLists;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Defines the <see cref="CreateArticleInfoDialogObjectCommand" />
    /// </summary>
    [Serializable]
    internal class CreateArticleInfoDialogObjectCommand : POCommandBase<CreateArticleInfoDialogObjectCommand>
    {
        private readonly long _articleId;
        /// <summary>
        /// When false, ParseOrders is skipped and no storage location gets order entries.
        /// </summary>
        private readonly bool _withOrderData;
        private ArticleInfoDialogItem _result;

        private CreateArticleInfoDialogObjectCommand(long articleId, bool withOrderData)
        {
            this._articleId = articleId;
            this._withOrderData = withOrderData;
        }

        /// <summary>
        /// The article load, its text lookups and both selection lists all use the current user's
        /// language, so names come back localized.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            this._result = new ArticleInfoDialogItem();
            var lan = Common.Security.PromotionalOfficePrincipalBase.User.Language;
            var article = Article.GetArticleOnServer(this._articleId, lan);
            var colorList = ColorSelectionList.GetList(lan);
            var sizeList = SizeSelectionList.GetList(lan);

            // ArticleNumber takes the article's MyArticleNumber, while ArticleOrderNumber takes
            // the article's ArticleNumber.
            this._result.ArticleId = article.ArticleId;
            this._result.ArticleName =
                article.ArticleTexts.GetArticleText(ArticleTextType.ArticleName, lan);
            this._result.ArticlDescription =
                article.ArticleTexts.GetArticleText(ArticleTextType.ArticleDescription, lan);
            this._result.SupplierName = article.SupplierName;
            this._result.ArticleNumber = article.MyArticleNumber;
            this._result.ArticleOrderNumber = article.ArticleNumber;

            this._result.BuyingPriceBaseQuantity = article.BuyingPriceBaseQuantity;
            this._result.SellingPriceBaseQuantity = article.SellingPriceBaseQuantity;

            this._result.Notice = article.Notice;

            this._result.PurchaseOrderBaseQuantity = article.PurchaseOrderBaseQuantity;
            this._result.MinimumPurchaseOrderQuantity = article.MinimumPurchaseOrderQuantity;

            this._result.ArticleType = article.ColorSizeOwnerType;

            // Combinations flagged HasBetterment are left out. ParseStock's query applies the same
            // HasBetterment = 0 filter, so its stock rows map to entries created here.
            foreach (var linkArticleColorSize in article.ArticleColorSizes)
            {
                if (!linkArticleColorSize.HasBetterment)
                {
                    var colorSizeItem = this._result.ColorSizeList.AddNew();
                    colorSizeItem.LinkArticleColorSizeId = linkArticleColorSize.LinkArticleColorSizeId;
                    colorSizeItem.ColorId = linkArticleColorSize.ColorId;
                    colorSizeItem.SizeId = linkArticleColorSize.SizeId;
                    colorSizeItem.Enabled = linkArticleColorSize.Enabled;

                    // An id missing from a selection list leaves that name unset and does not stop
                    // the loop.
                    var colorRecord = colorList.GetItem(linkArticleColorSize.ColorId);
                    if (colorRecord != null)
                    {
                        colorSizeItem.ColorName = colorRecord.Text;
                    }
                    
                    var sizeRecord = sizeList.GetItem(linkArticleColorSize.SizeId);
                    if (sizeRecord != null)
                    {
                        colorSizeItem.SizeName = sizeRecord.Text;
                    }
                }
            }

            // The selection list is fetched once inside ParseStock and passed on, so reservations
            // and orders name their locations from the same list.
            var storageLocationSelectionList = this.ParseStock();

            this.ParseReservations(storageLocationSelectionList);

            if (this._withOrderData)
            {
                this.ParseOrders(storageLocationSelectionList);
            }
        }

        /// <summary>
        /// The ParseOrders
        /// </summary>
        /// <param name="storageLocationSelectionList">The storageLocationSelectionList <see cref="StorageLocationSelectionList"/></param>
        private void ParseOrders(StorageLocationSelectionList storageLocationSelectionList)
        {
            // ermitteln der offenen Bestellpositionen für alle Farb-Größenkombinationen
            // es wird nicht unterschieden, ob eine Planbestellung oder eine Bestellung vorliegt
            using (var manager = Database.GetConnectionManager())
            {
                // Each combination gets its own query for open order ids, followed by a full load
                // of every order found.
                foreach (var colorSizeItem in this._result.ColorSizeList)
                {
                    var orderIds = new List<long>();
                    // zunächst wird ermittelt, für die Farb-Größenkombination welche Aufträge (die auch teilgeliefert sein können) offen sind
                    using (var comm = manager.CreateCommand())
                    {
                        comm.CommandType = System.Data.CommandType.Text;
                        // DISTINCT returns each order once even when it has several positions for
                        // this combination. Completed orders, cancelled orders and positions with
                        // HandleLacs set are excluded.
                        comm.CommandText =
                            "SELECT DISTINCT [Order].[OrderId] FROM [OrderPosition] INNER JOIN [Order] ON [OrderPosition].[OrderId] = [Order].[OrderId] WHERE [LinkArticleColorSizeId] = @LinkArticleColorSizeId AND [HandleLacs] = 0 AND [Order].[IsComplete] = 0 AND [Order].[isChanceled] = 0";
                        comm.Parameters.AddWithValue("@LinkArticleColorSizeId",
                            colorSizeItem.LinkArticleColorSizeId);

                        using (var reader = new SafeDataReader(comm.ExecuteReader()))
                        {
                            while (reader.Read())
                            {
                                orderIds.Add(
                                    reader.GetInt64(OrderColumns.OrderId.ToString()));
                            }
                        }
                    }

                    // anschließend wird zu jedem Auftrag geladen, welche Positionen offen sind und mit dieser farb-Größenkombination belegt sind
                    foreach (var orderId in orderIds)
                    {
                        // The whole order is loaded, so its positions are filtered again below by
                        // combination and by outstanding amount.
                        var order = Order.GetByPrimaryId(orderId);

                        // um ein bindingmanagerexception bei der Verwaltung der einlagernden Items zu verhindern, muss dies hier abgebildet werden
                        foreach (var orderPosition in order.OrderPositions)
                        {
                            // Only positions still outstanding count. For example, ordered 100
                            // with 60 delivered is added, while ordered 100 with 100 delivered is
                            // skipped.
                            if (orderPosition.LinkArticleColorSizeId ==
                                colorSizeItem.LinkArticleColorSizeId &&
                                !(orderPosition.OrderedAmount <= orderPosition.DeliveredAmount))
                            {
                                // The location comes from the order, not from the position, so
                                // every matching position of one order falls under the same
                                // location.
                                var storageLocationItem =
                                    colorSizeItem.StorageLocationList.GetItem(
                                        order.StorageLocationId);
                                if (storageLocationItem == null)
                                {
                                    // A storage location missing from the selection list gets the
                                    // same placeholder name as in ParseStock.
                                    var storageLocationTemplate =
                                        storageLocationSelectionList.GetItem(order.StorageLocationId);

                                    storageLocationItem =
                                        colorSizeItem.StorageLocationList.AddNew();
                                    storageLocationItem.StorageLocationName =
                                        storageLocationTemplate != null
                                            ? storageLocationTemplate.StorageLocationName
                                            : "Deactivated";
                                    storageLocationItem.StorageLocationId =
                                        order.StorageLocationId;
                                }

                                // Each qualifying position adds its own order item, so an order
                                // with two open positions for this combination appears twice.
                                var orderItem = storageLocationItem.OrderList.AddNew();
                                orderItem.OrderId = order.PrimaryId;
                                orderItem.OrderDate = order.OrderDate;
                                orderItem.WishDeliveryDate = order.WishDeliveryDate;
                                orderItem.OrderNumber = order.OrderNumber;
                                orderItem.OrderedAmount = orderPosition.OrderedAmount;
                                orderItem.DeliveredAmount = orderPosition.DeliveredAmount;
                                foreach (var reservationRecord in orderPosition
                                    .OrderPositionReservations)
                                {
                                    // Reservation quantities are summed with Quantity.SaveSum,
                                    // starting from the value the new order item holds. This gives
                                    // ordered and received totals for the reservations on this
                                    // position.
                                    orderItem.OrderedAmountReservatet = Quantity.SaveSum(orderItem.OrderedAmountReservatet, reservationRecord.OrderedQuantity);
                                    orderItem.DeliveredAmountReservatet = Quantity.SaveSum(orderItem.DeliveredAmountReservatet, reservationRecord.ReceivedQuantity);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The ParseReservations
        /// </summary>
        /// <param name="storageLocationSelectionList">The storageLocationSelectionList <see cref="StorageLocationSelectionList"/></param>
        private void ParseReservations(StorageLocationSelectionList storageLocationSelectionList)
        {
            // ermitteln der Reservierungen für alle Farb-Größenkombinationen
            using (var manager = Database.GetConnectionManager())
            {
                // One connection manager is shared by the per-combination reservation queries.
                foreach (var colorSizeItem in this._result.ColorSizeList)
                {
                    this.ParseReservationForColorSize(storageLocationSelectionList, colorSizeItem,
                        manager);
                }
            }
        }

        /// <summary>
        /// The ParseReservationForColorSize
        /// </summary>
        /// <param name="storageLocationSelectionList">The storageLocationSelectionList <see cref="StorageLocationSelectionList"/></param>
        /// <param name="colorSizeItem">The colorSizeItem <see cref="ArticleInfoDialogColorSizeItem"/></param>
        /// <param name="manager">The manager <see cref="DataLayer.ConnectionManager{SqlConnection}"/></param>
        private void ParseReservationForColorSize(StorageLocationSelectionList storageLocationSelectionList, ArticleInfoDialogColorSizeItem colorSizeItem, Csla.Data.ConnectionManager<SqlConnection> manager)
        {
            using (var comm = manager.CreateCommand())
            {
                comm.CommandType = System.Data.CommandType.Text;
                // Only open reservation rows with a non-zero reserved amount are read, and the
                // storage location is taken from the indent.
                comm.CommandText =
@" -- auslesen der Reservierungen
SELECT 
    [Indent].[StorageLocationId],
    [IndentManagerPositionData].[ArticleQuantityReservatedAmount],
    [IndentManagerPositionData].[ArticleQuantityReservatedUnit],
    [Indent].[CustomerName],
    [Indent].[IndentNumberPrefix],
    [Indent].[IndentNumber],
    [Indent].[IndentNumberSuffix]
FROM 
    [IndentManagerPositionData] 
        INNER JOIN [IndentPosition] ON [IndentManagerPositionData].[IndentPositionId] = [IndentPosition].[IndentPositionId]
        INNER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
WHERE 
        [IndentManagerPositionData].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [IndentManagerPositionData].[IsClosed] = 0
    AND
        [IndentManagerPositionData].[ArticleQuantityReservatedAmount] != 0";
                comm.Parameters.AddWithValue("@LinkArticleColorSizeId",
                    colorSizeItem.LinkArticleColorSizeId);

                using (var reader = new SafeDataReader(comm.ExecuteReader()))
                {
                    while (reader.Read())
                    {
                        // The storage location id is read as Int32, as in ParseStock.
                        var resStorLocId = reader.GetInt32(0);
                        var storageLocationItem =
                            colorSizeItem.StorageLocationList.GetItem(resStorLocId);
                        if (storageLocationItem == null)
                        {
                            // A storage location known only from a reservation is added here.
                            // As in ParseStock, a location missing from the selection list gets
                            // a fixed placeholder name.
                            var templateItem =
                                storageLocationSelectionList.GetItem(resStorLocId);
                            storageLocationItem =
                                colorSizeItem.StorageLocationList.AddNew();
                            storageLocationItem.StorageLocationName =
                                templateItem != null
                                    ? templateItem.StorageLocationName
                                    : "Deactivated";
                            storageLocationItem.StorageLocationId = resStorLocId;
                        }

                        // Each row becomes a separate reservation entry, and amounts are not
                        // merged per indent.
                        var reservationItem = storageLocationItem.ReservationList.AddNew();
                        reservationItem.ReservatedAmount =
                            QuantitySqlConverter.CreateQuantityFromDataReader(reader, 1, 2);
                        reservationItem.ReservationTargetName = reader.GetString(3);
                        // The target number joins prefix, number and suffix with no separator. For
                        // example, "A", 123 and "-2" give "A123-2".
                        reservationItem.ReservationTargetNumber =
                            reader.GetString(4) + reader.GetInt64(5) + reader.GetString(6);
                    }
                }
            }
        }

        /// <summary>
        /// The ParseStock
        /// </summary>
        /// <returns>The <see cref="StorageLocationSelectionList"/></returns>
        private StorageLocationSelectionList ParseStock()
        {
            // ermitteln aller verfügbaren Lagerorte
            var storageLocationSelectionList = StorageLocationSelectionList.GetList();
            // The selection list is fetched before the connection opens and is returned even when
            // the query yields no rows.
            using (var manager = Database.GetConnectionManager())
            {
                // Lageranzahl für Farb-Größenkombinationen 
                using (var comm = manager.CreateCommand())
                {
                    comm.CommandType = System.Data.CommandType.Text;
                    // Returns one row per storage area holding stock for a non-betterment
                    // combination of this article with HandleLACS = 0. AmountInUseUnit reuses
                    // QuantityTotalUnit, so the amount from
                    // CalculateUsedAmountInProductionAndPackingList is read in the stock's total
                    // unit.
                    comm.CommandText = @"
SELECT
    [Stock].[LinkArticleColorSizeId],
    [LinkStorageAreaStorageLocation].[StorageLocationId],
    [StorageArea].[StorageAreaId],
    [StorageArea].[Name],
    [Stock].[QuantityTotalAmount],
    [Stock].[QuantityTotalUnit],
    [dbo].[CalculateUsedAmountInProductionAndPackingList]([Stock].[StorageLocationId],[Stock].[StorageAreaId]) AS AmountInUseAmount,
    [Stock].[QuantityTotalUnit] AS AmountInUseUnit,
    [LinkStorageAreaStorageLocation].[Notice]
FROM
    dbo.LinkStorageAreaStorageLocation
        INNER JOIN StorageArea
            ON 
                LinkStorageAreaStorageLocation.StorageAreaId = StorageArea.StorageAreaId
        LEFT OUTER JOIN [Stock]
            ON
                [Stock].[StorageAreaId] = StorageArea.[StorageAreaId]

WHERE
		[Stock].[LinkArticleColorSizeId] IN (SELECT [LinkArticleColorSize].[LinkArticleColorSizeId] FROM [LinkArticleColorSize] WHERE [LinkArticleColorSize].[HasBetterment] = 0 AND [LinkArticleColorSize].[ArticleId] = @ArticleId)
	AND 
		[Stock].[HandleLACS] = 0";
                    comm.Parameters.AddWithValue("@ArticleId", this._articleId);
                    using (var reader = new SafeDataReader(comm.ExecuteReader()))
                    {
                        while (reader.Read())
                        {
                            var colorSizeId = reader.GetInt64(0);
                            var storageLocationId = reader.GetInt32(1);

                            // Each stock row's combination was added to ColorSizeList in
                            // DataPortal_Execute, since both filter on this article and on
                            // HasBetterment = 0.
                            var colorSizeItem =
                                this._result.ColorSizeList.GetItem(colorSizeId);
                            var storageLocationItem =
                                colorSizeItem.StorageLocationList.GetItem(storageLocationId);
                            // The first row for a location creates its entry, and later rows for
                            // the same location only add storage areas to it.
                            if (storageLocationItem == null)
                            {
                                storageLocationItem = colorSizeItem.StorageLocationList.AddNew();
                                storageLocationItem.StorageLocationId = storageLocationId;
                                var storLocItem =
                                    storageLocationSelectionList.GetItem(storageLocationId);
                                if (storLocItem != null)
                                {
                                    storageLocationItem.StorageLocationName =
                                        storLocItem.StorageLocationName;
                                }
                                else
                                {
                                    // A location id absent from the selection list is named
                                    // "Deactivated", and reservations and orders use the same
                                    // fallback.
                                    storageLocationItem.StorageLocationName = "Deactivated";
                                }
                            }

                            // Each row adds one storage area entry with its total amount, its
                            // in-use amount and the notice from the area-to-location link.
                            var storageAreaItem =
                                storageLocationItem.StorageAreaList.AddNew();
                            storageAreaItem.StorageAreaId = reader.GetInt32(2);
                            storageAreaItem.StorageAreaName = reader.GetString(3);
                            storageAreaItem.TotalAmount =
                                QuantitySqlConverter.CreateQuantityFromDataReader(reader, 4, 5);
                            storageAreaItem.AmountInUse =
                                QuantitySqlConverter.CreateQuantityFromDataReader(reader, 6,7);
                            storageAreaItem.StorageAreaNotice = reader.GetString(8);
                        }
                    }
                }
            }
            return storageLocationSelectionList;
        }

        /// <summary>
        /// The Execute
        /// </summary>
        /// <param name="articleId">The articleId <see cref="long"/></param>
        /// <param name="withOrderData">The withOrderData <see cref="bool"/></param>
        /// <returns>The <see cref="ArticleInfoDialogItem"/></returns>
        public static ArticleInfoDialogItem Execute(long articleId, bool withOrderData)
        {
            // On the logical client the command travels through DataPortal.Execute, and the result
            // is read from the returned instance. A DataPortalException is rethrown as its
            // business exception. Elsewhere the body runs directly without the portal.
            var cmd = new CreateArticleInfoDialogObjectCommand(articleId, withOrderData);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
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
            return cmd._result;
        }
    }
}
