/*
 * Projects the future stock of one article color/size as a running balance over dates, optionally
 * limited to one storage location. One SQL batch returns four result sets, read in fixed order:
 * incoming open order quantities by latest delivery date, demand of open indents by early delivery
 * date, current stock, and reserved quantities. Incoming and demand amounts are netted per
 * calendar day in a sorted dictionary, and the opening balance is stock minus reservations. A loop
 * then adds each day's net to produce the balance per date and the lowest balance reached.
 */
using System;
using System.Collections.Generic;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement {
	[Serializable]
	internal class GetFutureStockRotationInfoCollectionCommand : CommandBase<GetFutureStockRotationInfoCollectionCommand> {
		private readonly long _articleId;
		private readonly long _linkArticleColorSizeId;
		private readonly int? _storageLocationId;
		/// <summary>
		/// Indent whose positions are left out of the demand result set.
		/// </summary>
		private readonly long _indentIdToIgnore;

		private FutureStockRotationInfoCollection _result;


		private GetFutureStockRotationInfoCollectionCommand(long articleId, long linkArticleColorSizeId, int? storageLocationId, long indentIdToIgnore) {
			_articleId = articleId;
			_linkArticleColorSizeId = linkArticleColorSizeId;
			_storageLocationId = storageLocationId;
			_indentIdToIgnore = indentIdToIgnore;
		}

		protected override void DataPortal_Execute() {
			_result = new FutureStockRotationInfoCollection();
			// The article id is only stored on the result; every query filters by the color/size
			// link id.
			_result.ArticleId = _articleId;

			// Keys are calendar days, and SortedDictionary yields them in ascending order, which
			// the running balance loop depends on.
			var entries = new SortedDictionary<DateTime, Quantity>();

			Quantity stock = null;
			using (var connection = Database.GetConnectionManager()) {
				Quantity stockValueRemoval = null;
				using (var command = connection.CreateCommand()) {
					// The two SQL texts differ only in the StorageLocationId filters on Order,
					// Indent and Stock; without a location, quantities are summed over all
					// locations.
					if (_storageLocationId != null) {
						command.CommandText = @"
-- Auslesen der Bestellpositionen, die noch reinkommen
SELECT 
    [OrderPosition].[LatestDeliveryDate],
    SUM([OrderPosition].[OrderedQuantityAmount] - [OrderPosition].[DeliveredQuantityAmount]) AS OpenQuantityAmount,
    MAX([OrderPosition].[OrderedQuantityUnit]) AS OpenQuantityUnit    
FROM 
    [OrderPosition] 
    LEFT OUTER JOIN [Order] ON [OrderPosition].[OrderId] = [Order].[OrderId]
WHERE 
        [OrderPosition].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [Order].[IsComplete] = 0
    AND
        [OrderPosition].[OrderedQuantityAmount] - [OrderPosition].[DeliveredQuantityAmount] > 0
    AND
        [OrderPosition].[ContainsBetterment] = 0
    AND
        [Order].[StorageLocationId] = @StorageLocationId
GROUP BY 
    [OrderPosition].[LatestDeliveryDate]

-- Auslesen der Auftragspositionen
SELECT 
    [IndentPosition].[EarlyDeliveryDate],
    SUM([IndentManagerPositionData].[ArticleQuantityMissingAmount] + [IndentManagerPositionData].[ArticleQuantityOrderedAmount]) AS OpenQuantityAmount,
    MAX([IndentManagerPositionData].[ArticleQuantityMissingUnit]) AS OpenQuantityUnit
FROM 
    [IndentPosition]
    LEFT OUTER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
    LEFT OUTER JOIN [IndentManagerPositionData] ON [IndentPosition].[IndentPositionId] = [IndentManagerPositionData].[IndentPositionId]
WHERE
        [IndentPosition].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [Indent].[IsClosed] = 0
    AND
        [IndentManagerPositionData].[ArticleQuantityMissingAmount] + [IndentManagerPositionData].[ArticleQuantityOrderedAmount] != 0
    AND
        [Indent].[IndentId] != @IndentId
    AND
        [Indent].[StorageLocationId] = @StorageLocationId
GROUP BY
    [IndentPosition].[EarlyDeliveryDate]

-- BaseUnit Auslesen, falls kein Lagerbestand vorhanden ist
DECLARE @ArticleBaseUnit VARCHAR(20)
SELECT @ArticleBaseUnit = [Article].[ArticleBaseUnit] FROM [Article] INNER JOIN [LinkArticleColorSize] ON [Article].[ArticleId] = [LinkArticleColorSize].[ArticleId]
WHERE [LinkArticleColorSize].[LinkArticleColorSizeId] = @LinkArticleColorSizeId

SELECT COALESCE(SUM([Stock].[QuantityTotalAmount]), 0), COALESCE(MAX([Stock].[QuantityTotalUnit]), @ArticleBaseUnit) 
FROM [Stock] WHERE [Stock].[LinkArticleColorSizeId] = @LinkArticleColorSizeId AND [Stock].[StorageLocationId] = @StorageLocationId

-- Auslesen der Reservierten Mengen
SELECT 
    SUM([IndentManagerPositionData].[ArticleQuantityReservatedAmount]) AS OpenQuantityAmount,
    MAX([IndentManagerPositionData].[ArticleQuantityReservatedUnit]) AS OpenQuantityUnit
FROM 
    [IndentPosition]
    LEFT OUTER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
    LEFT OUTER JOIN [IndentManagerPositionData] ON [IndentPosition].[IndentPositionId] = [IndentManagerPositionData].[IndentPositionId]
WHERE
        [IndentPosition].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [Indent].[IsClosed] = 0
    AND
        [IndentManagerPositionData].[ArticleQuantityReservatedAmount] != 0
    AND
        [Indent].[StorageLocationId] = @StorageLocationId";
						// The int? location is passed as a BigInt parameter.
						command.Parameters.Add("StorageLocationId", SqlType.BigInt).Value = _storageLocationId.Value;
					}
					else {
						command.CommandText = @"
-- Auslesen der Bestellpositionen, die noch reinkommen
SELECT 
    [OrderPosition].[LatestDeliveryDate],
    SUM([OrderPosition].[OrderedQuantityAmount] - [OrderPosition].[DeliveredQuantityAmount]) AS OpenQuantityAmount,
    MAX([OrderPosition].[OrderedQuantityUnit]) AS OpenQuantityUnit    
FROM 
    [OrderPosition] 
    LEFT OUTER JOIN [Order] ON [OrderPosition].[OrderId] = [Order].[OrderId]
WHERE 
        [OrderPosition].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [Order].[IsComplete] = 0
    AND
        [OrderPosition].[OrderedQuantityAmount] - [OrderPosition].[DeliveredQuantityAmount] > 0
    AND
        [OrderPosition].[ContainsBetterment] = 0
GROUP BY 
    [OrderPosition].[LatestDeliveryDate]

-- Auslesen der Auftragspositionen
SELECT 
    [IndentPosition].[EarlyDeliveryDate],
    SUM([IndentManagerPositionData].[ArticleQuantityMissingAmount] + [IndentManagerPositionData].[ArticleQuantityOrderedAmount]) AS OpenQuantityAmount,
    MAX([IndentManagerPositionData].[ArticleQuantityMissingUnit]) AS OpenQuantityUnit
FROM 
    [IndentPosition]
    LEFT OUTER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
    LEFT OUTER JOIN [IndentManagerPositionData] ON [IndentPosition].[IndentPositionId] = [IndentManagerPositionData].[IndentPositionId]
WHERE
        [IndentPosition].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [Indent].[IsClosed] = 0
    AND
        [IndentManagerPositionData].[ArticleQuantityMissingAmount] + [IndentManagerPositionData].[ArticleQuantityOrderedAmount] != 0
    AND
        [Indent].[IndentId] != @IndentId
GROUP BY
    [IndentPosition].[EarlyDeliveryDate]

-- BaseUnit Auslesen, falls kein Lagerbestand vorhanden ist
DECLARE @ArticleBaseUnit VARCHAR(20)
SELECT @ArticleBaseUnit = [Article].[ArticleBaseUnit] FROM [Article] INNER JOIN [LinkArticleColorSize] ON [Article].[ArticleId] = [LinkArticleColorSize].[ArticleId]
WHERE [LinkArticleColorSize].[LinkArticleColorSizeId] = @LinkArticleColorSizeId

SELECT COALESCE(SUM([Stock].[QuantityTotalAmount]), 0), COALESCE(MAX([Stock].[QuantityTotalUnit]), @ArticleBaseUnit) 
FROM [Stock] WHERE [Stock].[LinkArticleColorSizeId] = @LinkArticleColorSizeId

-- Auslesen der Reservierten Mengen
SELECT 
    SUM([IndentManagerPositionData].[ArticleQuantityReservatedAmount]) AS OpenQuantityAmount,
    MAX([IndentManagerPositionData].[ArticleQuantityReservatedUnit]) AS OpenQuantityUnit
FROM 
    [IndentPosition]
    LEFT OUTER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
    LEFT OUTER JOIN [IndentManagerPositionData] ON [IndentPosition].[IndentPositionId] = [IndentManagerPositionData].[IndentPositionId]
WHERE
        [IndentPosition].[LinkArticleColorSizeId] = @LinkArticleColorSizeId
    AND
        [Indent].[IsClosed] = 0
    AND
        [IndentManagerPositionData].[ArticleQuantityReservatedAmount] != 0";
					}
					// Both parameters are set in either branch; @IndentId is used by the demand
					// query in both SQL texts.
					command.Parameters.Add("LinkArticleColorSizeId", SqlType.BigInt).Value = _linkArticleColorSizeId;
					command.Parameters.Add("IndentId", SqlType.BigInt).Value = _indentIdToIgnore;

					// The result sets must be consumed in batch order: orders, then demand, then
					// stock, then reservations, with NextResult between them.
					using (var reader = command.ExecuteSafeReader()) {
						while (reader.Read()) {
							var date = reader.GetSmartDate(0);
							var quant = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 1, 2);

							// The time part is dropped, so rows on the same day merge. Incoming
							// order quantities are added as positive amounts.
							if (entries.ContainsKey(date.Date)) {
								entries[date.Date] = entries[date.Date] + quant;
							}
							else {
								entries.Add(date.Date, quant);
							}
						}
						reader.NextResult();

						while (reader.Read()) {
							var date = reader.GetSmartDate(0);
							var quant = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 1, 2);

							// Demand is subtracted: an existing day is reduced, and a new day
							// starts at the negated quantity. For example, demand of 30 on a day
							// with no incoming order gives -30. Null quantities are skipped.
							if (quant != null) {

								if (entries.ContainsKey(date.Date)) {
									entries[date.Date] = entries[date.Date] - quant;
								}
								else {
									entries.Add(date.Date, quant.Negate());
								}
							}
						}

						// The stock query aggregates without GROUP BY, so it returns exactly one
						// row. When no stock row exists, COALESCE supplies 0 and the article base
						// unit, so the quantity still has a unit.
						reader.NextResult();
						reader.Read();

						stock = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 0, 1);

						// The reservation query also returns one row when nothing matches, with
						// NULL aggregates; the null check below handles a null quantity from the
						// converter.
						reader.NextResult();
						reader.Read();

						stockValueRemoval = QuantitySqlConverter.CreateQuantityFromDataReader(reader, 0, 1);

						if (stockValueRemoval != null) {
							// Reserved quantities are not available. For example, a stock of 50
							// with 10 reserved gives an opening balance of 40.
							stock = stock - stockValueRemoval;
						}
					}
				}
			}

			// The opening balance is stored under DateTime.MinValue, which is earlier than any
			// real date; a zero balance is not stored.
			if (stock != null && stock.Amount != 0) {
				_result.Add(DateTime.MinValue, stock);
			}

			// For example, an opening balance of 40, then +20 on day A gives 60, then -70 on day B
			// gives -10; the stored entries are 60 and -10, and the minimum is -10. The minimum
			// starts at the opening balance, so it is never above it, even when that balance was
			// not stored.
			var currentAmount = stock;
			var minimumQuantityAmount = stock;

			foreach (var entry in entries) {
				currentAmount += entry.Value;
				_result.Add(entry.Key, currentAmount);

				if (currentAmount < minimumQuantityAmount) {
					minimumQuantityAmount = currentAmount;
				}
			}

			_result.MinimumQuantiy = minimumQuantityAmount;
		}

		public static FutureStockRotationInfoCollection Execute(long articleId, long linkArticleColorSizeId, int? storageLocationId, long indentIdToIgnore) {
			var cmd = new GetFutureStockRotationInfoCollectionCommand(articleId, linkArticleColorSizeId, storageLocationId, indentIdToIgnore);

			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client) {
				try {
					cmd = DataPortal.Execute(cmd);
				}
				catch (DataPortalException ex) {
					// Same dispatch as the other commands: on the client, business exceptions are
					// unwrapped from DataPortalException.
					throw ex.BusinessException;
				}
			}
			else {
				cmd.DataPortal_Execute();
			}
			return cmd._result;
		}
	}
}
